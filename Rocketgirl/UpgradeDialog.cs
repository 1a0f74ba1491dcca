/*
 * Shows a yes/no prompt on a translucent black panel and reports the outcome through SelectedIndex
 * and DidCancel. Show highlights the first choice and turns the dialog on. Each Update moves the
 * highlight with up and down, pulses the selected label's brightness, and closes the dialog on A
 * (accept) or B (cancel). Player one controls the dialog, and in trial mode player two can as
 * well. Index 0 is the upgrade choice and index 1 is "No".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GarbebexLib;
namespace Rocketgirl {
class UpgradeDialog : Sprite{
    public bool DidCancel {get {return didCancel;}}
    public int SelectedIndex {get {return selectedIndex;}}


    /// <summary>
    /// Set on each A or B press; read through DidCancel once the dialog has closed.
    /// </summary>
    bool didCancel = false;
    int selectedIndex = 0;
    Sprite icon;
    List<TextHelper> choiceLabels = new List<TextHelper>();
    TextHelper titleLabel;
    InputManager inputManager;

    /// <summary>
    /// The white pixel texture, tinted black at 75% alpha and stretched to 62.5% of the screen
    /// width and 400 high, forms the panel.
    /// </summary>
    public UpgradeDialog(MyGame game) : base(game, "pixel_white") 
    {
      Alpha = .75f;
      Color = Color.Black;
      Enabled = false;
      ScaleX = ScreenDimensions.Width * .625f;
      ScaleY = 400f;
      Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
      Visible = false;
      icon = new Sprite(Game, "upgrade");
      icon.Position = new Vector2(ScreenDimensions.MidX - 225, ScreenDimensions.MidY-25);
      components.Add(icon);
      inputManager = game.InputManager;
          
    }
    public override void Draw(GameTime gameTime) {
      if(!Visible) {
        return;
      }
      SpriteBatch spriteBatch = ((MyGame)Game).spriteBatch;
      // Both labels are created in LoadContent, so Draw and Update need it to have run first.
      titleLabel.Draw(spriteBatch);
      foreach(TextHelper label in choiceLabels) {
        label.Draw(spriteBatch);        
      }     
      base.Draw(gameTime);
    }
    public void Hide() {
      Enabled = false;
      Visible = false;
    }
    public override void Initialize() {        
      base.Initialize();

    }                               
    protected override void LoadContent() {
        SpriteFont mediumFont = Game.Content.Load<SpriteFont>("MediumFont");
        SpriteFont largeFont = Game.Content.Load<SpriteFont>("ScoreFont");
        titleLabel = new TextHelper(mediumFont, "JOIN IN THE ACTION?", new Vector2(ScreenDimensions.MidX - 50,ScreenDimensions.MidY-120), 1f, Color.White);
        choiceLabels.Add (new TextHelper(largeFont, "Yes. Upgrade to full version", new Vector2(ScreenDimensions.MidX +20, ScreenDimensions.MidY -20), 1f, Color.White));
        choiceLabels.Add (new TextHelper(largeFont, "No", new Vector2(ScreenDimensions.MidX +20, ScreenDimensions.MidY +30), 1f, Color.White));
        base.LoadContent();
    }

    public override void  Reset() {
      base.Reset();
      // Reset uses 0.9 alpha and a height of 62.5% of the screen, unlike the constructor's 0.75
      // alpha and 400.
      Alpha = .9f;    
      Color = Color.Black;
      Enabled = false;
      ScaleX = ScreenDimensions.Width * .625f;
      ScaleY = ScreenDimensions.Height * .625f;
      Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
      Visible = false;
        
    }
    /// <summary>
    /// Greys every label, then whitens the chosen one. The index must be 0 or 1, or the list
    /// indexer throws.
    /// </summary>
    public void SelectItem(int index) {
      selectedIndex = index;
      foreach(TextHelper label in choiceLabels) {
        label.fontColor = Color.Gray;        
      }     
      choiceLabels[index].fontColor = Color.White;
    }
    public void Show(){
      SelectItem(0);
      Enabled = true;
      Visible = true;      
    }

    public override void Update(GameTime gameTime) {
    // Keeps the labels 0.001 from the panel's depth so they sort consistently against it.
    titleLabel.Depth = Depth - .001f;
    foreach(TextHelper label in choiceLabels) {
      label.Depth = Depth - .001f;
    }

    if(inputManager.DidMoveUp(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One))) {
      // Wraps around, so moving up from the first choice selects the last.
      int tmpIndex = selectedIndex - 1;
      if(tmpIndex < 0) {
        tmpIndex = choiceLabels.Count - 1;
      }                                                               
      SelectItem(tmpIndex);
    }
    if(inputManager.DidMoveDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One))) {
      // Wraps around, so moving down from the last choice returns to the first.
      int tmpIndex = selectedIndex + 1;
      if(tmpIndex >= choiceLabels.Count) {
        tmpIndex = 0;
      }                                                               
      SelectItem(tmpIndex);
    }
    // if in trial mode, allow other player to select yes or no
    if(Guide.IsTrialMode) {                               
      if(inputManager.DidMoveUp(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two))) {
        int tmpIndex = selectedIndex - 1;
        if(tmpIndex < 0) {
          tmpIndex = choiceLabels.Count - 1;
        }                                                               
        SelectItem(tmpIndex);
      }
      if(inputManager.DidMoveDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two))) {
        int tmpIndex = selectedIndex + 1;
        if(tmpIndex >= choiceLabels.Count) {
          tmpIndex = 0;
        }                                                               
        SelectItem(tmpIndex);
      }  
    }                                                         
    // Pulses with the millisecond part of the game time: ms % 256 minus 128, made absolute, plus
    // 128 gives 128 to 256. 0 ms gives 256 and 128 ms gives 128. This overrides the white set by
    // SelectItem.
    int animColor = (Math.Abs(gameTime.TotalGameTime.Milliseconds % 256 - 128) + 128);
    choiceLabels[selectedIndex].fontColor = new Color(animColor, animColor, animColor);

    // check if A pressed
    if(inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)) {      
      // Each press records the result and hides the dialog. If A and B both register in one
      // update, the later B check leaves didCancel true.
      didCancel = false;
      Enabled = false;
      Visible = false;
    }
    // check if B pressed
    if(inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B)) {      
      didCancel = true;
      Enabled = false;
      Visible = false;
    }
    if(Guide.IsTrialMode) {
      // check if A pressed
      if(inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two), Buttons.A)) {      
        // Player two's presses have the same effect, but only in trial mode.
        didCancel = false;
        Enabled = false;
        Visible = false;
      }
      // check if B pressed
      if(inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two), Buttons.B)) {      
        didCancel = true;
        Enabled = false;
        Visible = false;
      }
    }
    // The base update runs after the input handling, including on the update that closes the
    // dialog.
    base.Update(gameTime);
    }
  }
}
