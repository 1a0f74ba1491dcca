/*
 * Runs the screen where a second gamepad can join gamer one. Activate resets the screen to one
 * player and starts a half-second fade. Update first waits until gamer one's Start is seen
 * released. Once the screen's Alpha is 1, it scans the other pads for Start to bind gamer two, and
 * it closes the screen on gamer one's Start or Back. The result is left in LogicalGamer.NumPlayers
 * and DidPressCancel, with Enabled and Visible turned false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
 
namespace Rocketgirl
{
  public class PlayerSelectScreen : Sprite
  {
	/// <summary>
	/// Depth given to both labels; the screen itself is set to depth 1.0 in the constructor.
	/// </summary>
	private static float DEPTH_LABELS = .1f;
 
    /// <summary>
    /// Activate sets this to false, and it stays false until gamer one's Start is seen up, so a
    /// Start press still held from the previous screen cannot close this one at once.
    /// </summary>
    private bool buttonStartWasReleased;
    private TextHelper player1Label;
    private TextHelper player2Label;
    private ScreenFader screenFader;
    private const string STRING_PLAYER2READY = "Player 2\nReady";
    private const string STRING_PLAYER2PRESSSTART = "Player 2\nPress START to join";
 
    /// <summary>
    /// Set only when gamer one presses Back; Activate clears it again.
    /// </summary>
    public bool DidPressCancel;
 
    /// <summary>
    /// The labels are not built here but in LoadContent, so Draw and Activate depend on LoadContent
    /// having run first.
    /// </summary>
    public PlayerSelectScreen(Game game) : base(game, null)
    {
      position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
      Depth = 1.0f;
      screenFader = new ScreenFader(Game);
      components.Add(screenFader);
    }
 
    public void Activate()
    {
      Enabled = true;
      Visible = true;
      Reset();
      buttonStartWasReleased = false;
      DidPressCancel = false;
      // Every activation starts with a single player and the join prompt; Update raises the count
      // to 2 when another pad presses Start.
      LogicalGamer.NumPlayers = 1;
      player2Label.FontText = STRING_PLAYER2PRESSSTART;
      screenFader.FadeOut(.5f);
    }
 
    public override void Draw(GameTime gameTime)
    {
      SpriteBatch spriteBatch = ((MyGame)Game).spriteBatch;
      player1Label.Draw(spriteBatch);
      player2Label.Draw(spriteBatch);
      base.Draw(gameTime);
    }
 
    public override void Initialize()
    {
      base.Initialize();
    }
 
	protected override void LoadContent()
	{
	  SpriteFont mediumFont = Game.Content.Load<SpriteFont>("MediumFont");
      player1Label = new TextHelper(mediumFont, "Player 1\nReady", new Vector2(ScreenDimensions.MidX - 200, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1, Color.White);
      player1Label.Depth = DEPTH_LABELS;
      player2Label = new TextHelper(mediumFont, STRING_PLAYER2PRESSSTART, new Vector2(ScreenDimensions.MidX + 200, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1, Color.White);
      player2Label.Depth = DEPTH_LABELS;
	  base.LoadContent();
	}
 
    public override void Update(GameTime gameTime)
    {
      if (buttonStartWasReleased == false) {
        GamePadState gamePadState;
        GamePadButtons gamePadButton;
        gamePadState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
        gamePadButton = gamePadState.Buttons;
        if (gamePadButton.Start != ButtonState.Pressed) {
          buttonStartWasReleased = true;
        }
      }
      if (buttonStartWasReleased && Alpha == 1) {
        // Checks each pad slot except gamer one's; if several press Start in the same frame, the
        // last one checked is kept, since each overwrites gamer two.
        for (int i = 0; i < 4; i++) {
          if ((int)LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One) != i) {
            GamePadState gamePadState;
            GamePadButtons gamePadButton;
            gamePadState = GamePad.GetState((PlayerIndex)i);
            gamePadButton = gamePadState.Buttons;
            if (gamePadButton.Start == ButtonState.Pressed) {
              LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Two, (PlayerIndex)i);
              player2Label.FontText = STRING_PLAYER2READY;
              LogicalGamer.NumPlayers = 2;
            }
          }
        }
        GamePadState gamePadStateOne = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
        GamePadButtons gamePadButtonOne = gamePadStateOne.Buttons;
        // Start from gamer one closes the screen with whatever player count is set; Back is tested
        // afterwards, so pressing both in one frame still sets DidPressCancel.
        if (gamePadButtonOne.Start == ButtonState.Pressed) {
          Enabled = false;
          Visible = false;
        }
        GamePadState gamePadStateTwo = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
        GamePadButtons gamePadButtonTwo = gamePadStateTwo.Buttons;
        if (gamePadButtonTwo.Back == ButtonState.Pressed) {
          Enabled = false;
          Visible = false;
          DidPressCancel = true;
        }
        // Back on gamer two's pad returns to one player without closing the screen.
        if (LogicalGamer.NumPlayers == 2) {
          if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two)).Buttons.Back == ButtonState.Pressed)
          {
            player2Label.FontText = STRING_PLAYER2PRESSSTART; 
            LogicalGamer.NumPlayers = 1;
          }
        }
      }
      base.Update(gameTime);
    }
  }
}
