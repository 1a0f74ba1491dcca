/*
 * Plays the title sequence and decides where the game goes next. Activate builds every sprite anew
 * through a private ContentManager. On the first visit it starts the intro song at scene 0; on
 * later visits it jumps to scene 6 and the final layout. Update steps sceneIndex by elapsed time
 * through four villain flashes, emits smoke behind the girl, cycles the rotating backgrounds and
 * handles input. Deactivate unloads the content and clears the lists, so Activate must run again
 * before the screen is reused.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
 
namespace Rocketgirl
{
  internal class StartScreen : Sprite
  {
    private enum StartScreenModeType
    {
      Normal,
      ExitDialog,
    };
 
    public enum GameScreenType
    {
      GameLevel,
      Guitar,
      Exit,
    };
 
    /// <summary>
    /// Spot the girl flies toward during the intro, with a y of 720.
    /// </summary>
    private Vector2 GIRL_POSITION = new Vector2(450, 1440 - 720);
    private static float DEPTH_PUFFS = .6f;
    private static int NUM_PUFFS = 200;
    private const float DEPTH_TITLE_BACKGROUND = .9f;
    private const float DEPTH_TITLE_VILLAINS = .85f;
    private const float DEPTH_TITLE_FLOOR = .8f;
    private const float DEPTH_TITLE_GIRL = .7f;
    private const float DEPTH_TITLE_TEXT = .4f;
    private const float DEPTH_TITLE_DIALOG = .1f;
    /// <summary>
    /// The first villain appears at 7.9 s and each of the four is shown for 0.45 s, so the final
    /// layout arrives at 7.9 + 4 × 0.45 = 9.7 s.
    /// </summary>
    private const float VILLIAN_INIT_TIME = 7.9f;
    private const float VILLAIN_SHOW_TIME = .45f;
    private static float ROCKETGIRL_SMOKE_OFFSET_X = -156;
    private static float ROCKETGIRL_SMOKE_OFFSET_Y = 404 - 263;
    private static string STRING_PAUSEDIALOG_TITLE = "EXIT GAME?";
    private static string STRING_PAUSEDIALOG_BUTTON0 = "Yes";
    private static string STRING_PAUSEDIALOG_BUTTON1 = "No";
 
    private Sprite background;
    private List<Sprite> backgrounds = new List<Sprite>();
    private Sprite buyButton;
    private Sprite startButton;
    private ContentManager contentManager;
    private bool didPlayIntro;
    private Sprite girl;
    /// <summary>
    /// Zero means no target; once GotoFinalPositions sets it, Update steers the girl toward it
    /// every frame.
    /// </summary>
    private Vector2 girlTarget = Vector2.Zero;
    private InputManager inputManager;
    private Song introSong;
    private SoundEffect soundEffectPause;
    private Sprite pressStart;
    private List<Sprite> puffs = new List<Sprite>();
    /// <summary>
    /// Values 0 to 5 are the timed intro steps; 6 means the final layout is up and input starts the
    /// game instead of skipping.
    /// </summary>
    private int sceneIndex;
    private ScreenFader screenFader;
    /// <summary>
    /// Sum of game update time since Activate, not the media player's own playback position.
    /// </summary>
    private TimeSpan songPosition;
    private Sprite text;
    private TextHelper creditLabel;
    private Sprite title_villains;
    private StartScreenModeType mode;
    private PauseDialog pauseDialog;
    private List<Sprite> villains = new List<Sprite>();
 
    public GameScreenType NextGameScreen;
    /// <summary>
    /// When set, the next Update clears it and runs Buy.
    /// </summary>
    public bool ShouldUpgrade;
 
    public StartScreen(MyGame game) : base(game, null)
    {
      // A separate manager lets Deactivate unload every title asset at once without affecting
      // Game.Content.
      contentManager = new ContentManager(Game.Services, "Content");
      inputManager = game.InputManager;
      position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
    }
 
    public void Activate()
    {
      var myGame = (MyGame)Game;
      Enabled = true;
      mode = StartScreenModeType.Normal;
      Visible = true;
      Reset();
      inputManager.Reset();
      soundEffectPause = contentManager.Load<SoundEffect>("pause2");
      introSong = contentManager.Load<Song>("songs/AE_036AP-01_GARAGE_5");
      background = new Sprite(Game, "title_background");
      background.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
      background.Depth = DEPTH_TITLE_BACKGROUND;
      components.Add(background);
      // Four extra background copies whose rotations are Pi, 1.25 Pi, 1.5 Pi and 1.75 Pi, and
      // whose start scales are 2, 2.125, 2.25 and 2.375, so each one reaches the 2.5 wrap in
      // Update at a different moment.
      for (int i = 0; i < 4; i++)
      {
        Sprite b = new Sprite(Game, "title_background");
        b.Depth = DEPTH_TITLE_BACKGROUND-.01f;
        b.Position = new Vector2(400, ScreenDimensions.MidY);
        b.Rotation = MathHelper.Pi + MathHelper.Pi * i / 4;
        b.RotationVelocity = .01f;
        // Ratios of the Constants sizes to 2048 and 1024: 1304/2048 ≈ 0.64 and 740/1024 ≈ 0.72.
        b.ScaleX = Constants.TITLE_BACKGROUND_WIDTH/2048.0f;
        b.ScaleY = Constants.TITLE_BACKGROUND_HEIGHT/1024.0f;
        b.Scale = 2 + .5f*i/4;
        b.ScaleVelocity = .7f + .5f*(i/4);
        backgrounds.Add(b);
        components.Add(b);
      }
      girl = new Sprite(Game, "rocketgirl_title");
      girl.Depth = DEPTH_TITLE_GIRL;
      // The girl starts at (1280, -733) at double scale; her velocity is the gap to GIRL_POSITION
      // divided by 7, which is (-830, 1453)/7 ≈ (-118.6, 207.6).
      girl.Position = new Vector2(1280, -1440 + 720 - 13);
      girl.Scale = 2;
      girl.ScaleVelocity = -1f/14f;
      girl.Velocity = (GIRL_POSITION - girl.Position)/(10-3);
      components.Add(girl);
      text = new Sprite(Game, "title_text");
      // Trial builds swap in the preview version of the title art.
      if (PlatformSpecific.IsTrial) {
      	text = new Sprite(Game, "title_text_preview");
      }
      text.Depth = DEPTH_TITLE_TEXT;
      text.Position = new Vector2(895, 1440 - 889);
      text.Rotation = 0;
      text.SpriteBatch = myGame.spriteBatchOverlay;
      // Stays hidden until GotoFinalPositions sets Alpha to 1.
      text.Alpha = 0;
      components.Add(text);
      pressStart = new Sprite(Game, "title_pressstart");
      pressStart.Depth = DEPTH_TITLE_TEXT;
      pressStart.Position = new Vector2(1084, 1440 - 1108);
      pressStart.Rotation = -.12f;
      pressStart.SpriteBatch = myGame.spriteBatchOverlay;
      screenFader = new ScreenFader(Game);
      screenFader.Depth = DEPTH_TITLE_TEXT + .001f;
      screenFader.SpriteBatch = myGame.spriteBatchOverlay;
      screenFader.Color = Color.White;
      components.Add(screenFader);
      pauseDialog = new PauseDialog(myGame);
      pauseDialog.Depth = DEPTH_TITLE_DIALOG;
      // The exit dialog starts disabled; in ExitDialog mode, Update waits for it to become
      // disabled again before reading the choice.
      pauseDialog.Enabled = false;
      pauseDialog.Visible = false;
      pauseDialog.SpriteBatch = myGame.spriteBatchOverlay;
      components.Add(pauseDialog);
      buyButton = new Sprite(Game, "buy_button");
      buyButton.Depth = DEPTH_TITLE_TEXT;
      buyButton.Position = new Vector2(270, 640);
      components.Add(buyButton);
      startButton = new Sprite(Game, "start_button");
      startButton.Depth = DEPTH_TITLE_TEXT;
      startButton.Position = new Vector2(442, 640);
      startButton.IsActive = true;
      components.Add(startButton);
      // A black strip scaled to 600 by 64, placed just behind the buy and start buttons.
      Sprite s = new Sprite(Game, "pixel_black");
      s.Depth = DEPTH_TITLE_TEXT + .0001f;
      s.Position = new Vector2(300, 640);
      s.ScaleX = 600;
      s.ScaleY = 64;
      components.Add(s);
      // Pool of 200 hidden smoke sprites that Update draws from each frame; a tiny random depth
      // offset gives each puff its own depth.
      for (int i = 0; i < NUM_PUFFS; i++)
      {
        Sprite puff = new Sprite(Game, "smoke");
        puff.Depth = DEPTH_PUFFS + (float)Randomizer.Instance.NextDouble()*.001f;
        puff.Enabled = false;
        puff.Visible = false;
        puffs.Add(puff);
        components.Add(puff);
      }
      // Four villains, indexed 0 to 3 for the timed scene steps and for GotoFinalPositions.
      for (int i = 0; i < 4; i++)
      {
        Sprite villain = null;
        switch (i)
        {
        case 0:
          villain = new Sprite(Game, "title_f14_girl");
          villain.Depth = DEPTH_TITLE_VILLAINS + .0001f;
          villain.FlipHorizontally = true;
          villain.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
          villain.Scale = 1;
          break;
        case 1:
          villain = new Sprite(Game, "title_flygirl");
          villain.Depth = DEPTH_TITLE_VILLAINS + .0002f;
          villain.Position = new Vector2(ScreenDimensions.MidX + 200, ScreenDimensions.MidY + 200);
          villain.Scale = 1;
          break;
        case 2:
          villain = new Sprite(Game, "title_trex");
          villain.Depth = DEPTH_TITLE_VILLAINS + .0003f;
          villain.FlipHorizontally = true;
          villain.Position = new Vector2(ScreenDimensions.MidX + 100, ScreenDimensions.MidY + 200);
          villain.Scale = 1;
          break;
        case 3:
          villain = new Sprite(Game, "title_copgirl");
          villain.Depth = DEPTH_TITLE_VILLAINS;
          villain.FlipHorizontally = true;
          villain.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
          villain.Scale = 1.5f;
          villain.Velocity = new Vector2(0, -50);
          break;
        }
        // Odd indices shift by (+500, +100) and gain (-1000, -200) of velocity, while even ones
        // shift the other way and gain (+1000, +200), so the villains sweep in from both sides;
        // villain 3 ends with (0, -50) + (-1000, -200) = (-1000, -250).
        if (i % 2 != 0)
        {
          villain.Position += new Vector2(500, 100);
          villain.Velocity += new Vector2(-1000, -200);
        }
        else
        {
          villain.Position -= new Vector2(500, 100);
          villain.Velocity -= new Vector2(-1000, -200);
        }
        villain.ScaleVelocity = 1.0f;
        // All start inactive; the scene steps in Update switch them on one at a time.
        villain.IsActive = false;
        villains.Add(villain);
        components.Add(villain);
      }
      // These children are created after the screen exists, so each one is pointed at the private
      // manager and initialized here.
      foreach (Sprite component in components)
      {
        component.AlternateContentManager = contentManager;
        component.Initialize();
      }
 
      if (PlatformSpecific.IsTrial)
      {
        buyButton.Visible = true;
      }
      else
      {
        buyButton.Visible = false;
      }
      songPosition = TimeSpan.Zero;
      // The first visit gets a 4-second black fade and the intro from scene 0; later visits get a
      // short white fade and jump to scene 6 with the final layout.
      if (didPlayIntro == false)
      {
        screenFader.Color = Color.Black;
        screenFader.FadeOut(4);
        didPlayIntro = true;
        sceneIndex = 0;
        // Music starts only when the game has control of the media player, so it does not replace
        // music the user is playing.
        if (MediaPlayer.GameHasControl)
        {
          MediaPlayer.IsRepeating = false;
          MediaPlayer.Play(introSong);
        }
      }
      else
      {
        screenFader.Color = Color.White;
        screenFader.FadeOut(.5f);
        sceneIndex = 6;
        GotoFinalPositions();
      }
      MyGame.GlobalCamera2D.Jitter = new Vector2(2, 2);
      MyGame.GlobalCamera2D.JitterEnabled = false;
    }
 
    private void Deactivate()
    {
      // A song still playing when it is unloaded can break the next song's loading.
      MediaPlayer.Stop();
      // Unloading the private manager frees every title asset. Clearing the components and lists
      // means the next Activate rebuilds them from scratch.
      contentManager.Unload();
      components.Clear();
      villains.Clear();
      puffs.Clear();
      backgrounds.Clear();
      Enabled = false;
      Visible = false;
    }
 
    protected override void LoadContent()
    {
      SpriteFont creditsFont = Game.Content.Load<SpriteFont>("CreditsFont");
      // Built once in LoadContent with Game.Content, unlike the sprites made in each Activate, so
      // it survives Deactivate.
      creditLabel = new TextHelper(creditsFont, "copyright (c) 2011 Example Studio LLC\nbackground images: NASA/courtesy of nasaimages.org", new Vector2(1280, ScreenDimensions.MidY), TextAlignment.BottomLeft, 1, Color.LightGray);
      creditLabel.Depth = DEPTH_TITLE_TEXT;
      creditLabel.fontPosition = new Vector2(128, 648);
      creditLabel.Visible = false;
      base.LoadContent();
    }
 
    /// <summary>
    /// Opens the marketplace for gamer one and falls back to a sign-in prompt on a privilege error.
    /// The screen is then torn down and rebuilt, which reruns the IsTrial choices in Activate;
    /// since didPlayIntro is already true, the rebuild goes straight to scene 6.
    /// </summary>
    private void Buy()
    {
      try {
        Guide.ShowMarketplace(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
      }
      catch (GamerPrivilegeException) {
        Guide.ShowSignIn(1, true);
      }
      Deactivate();
      Activate();
    }
 
    public override void Draw(GameTime gameTime)
    {
      SpriteBatch spriteBatch = ((MyGame)Game).spriteBatch;
      pauseDialog.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
      pressStart.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
      text.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
      creditLabel.Draw(spriteBatch);
      base.Draw(gameTime);
    }
 
    /// <summary>
    /// Sets every actor to its final pose: the title text is shown, the villains stop at fixed
    /// spots, and the girl is placed off her mark so Update can glide her onto it.
    /// </summary>
    private void GotoFinalPositions()
    {
      villains[3].IsActive = false;
      girl.IsActive = true;
      text.Alpha = 1;
      girl.Position = new Vector2(440, 1440 - 720);
      // Adds a tiny random tilt, kept within ±π/40 radians.
      girl.Rotation = MathHelper.Clamp(
          girl.Rotation + Randomizer.NextFloat(-.0002f, .0002f),
          -MathHelper.PiOver4/10, 
          +MathHelper.PiOver4/10);
      // The clamp to the range 0.995 to 1 also snaps a girl still near her intro scale of 2 down
      // to 1.
      girl.Scale = MathHelper.Clamp(
          girl.Scale + Randomizer.NextFloat(-.001f, .001f),
          .995f,
          1f
          );
      girl.ScaleVelocity = .001f;
      girl.Velocity = Vector2.Zero;
      // Recorded before the offset is applied, so the target is (440, 720) and she restarts from
      // (40, 1320).
      girlTarget = girl.Position;
      girl.Position += new Vector2(-400, 600);
      SetZoomVelocity(girl);
      villains[0].Velocity = Vector2.Zero;
      villains[0].Scale = .8f;
      villains[0].ScaleVelocity = .002f;
      villains[0].Position = new Vector2(898, 1440 - 980);
      villains[0].FlipHorizontally = true;
      SetZoomVelocity(villains[0]);
      villains[1].Velocity = Vector2.Zero;
      villains[1].Scale = .8f;
      villains[1].ScaleVelocity = .002f;
      villains[1].Position = new Vector2(1138, 1440 - 1137);
      villains[1].FlipHorizontally = false;
      SetZoomVelocity(villains[1]);
      villains[2].Velocity = Vector2.Zero;
      villains[2].Scale = 1;
      villains[2].ScaleVelocity = .002f;
      villains[2].Position = new Vector2(231, 1440 - 992);
      villains[2].FlipHorizontally = true;
      SetZoomVelocity(villains[2]);
      villains[3].Velocity = Vector2.Zero;
      villains[3].Scale = .88f;
      villains[3].ScaleVelocity = .002f;
      villains[3].Position = new Vector2(1095, 1440 - 1078);
      villains[3].FlipHorizontally = false;
      SetZoomVelocity(villains[3]);
    }
 
    /// <summary>
    /// Only zeroes the sprite's velocity.
    /// </summary>
    private void SetZoomVelocity(Sprite sprite)
    {
      sprite.Velocity = Vector2.Zero;
    }
 
    public override void Update(GameTime gameTime)
    {
      // The intro timing follows game updates rather than the song's playback position.
      songPosition += gameTime.ElapsedGameTime;
      // Checked every frame, so a change in license status shows without reactivating the screen.
      if (PlatformSpecific.IsTrial)
      {
        buyButton.Visible = true;
      }
      else
      {
        buyButton.Visible = false;
      }
 
      switch (mode)
      {
        case StartScreenModeType.Normal:
          if (inputManager.DidClick() ||
              inputManager.DidPressKey(Keys.Enter)) {
            // Before scene 6, a click or Enter only skips to the final layout; after that, it
            // starts the game level with gamer one bound to pad one.
            if (sceneIndex > 5) {
                 LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, PlayerIndex.One); 
              NextGameScreen = GameScreenType.GameLevel;
              soundEffectPause.Play(.5f, 0, 0);
              Deactivate();
            } else {
              sceneIndex = 6;
              GotoFinalPositions();
            }
          }
          // Back opens the exit dialog with item 1, "No", preselected.
          if (inputManager.DidMoveBack(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
          {
            mode = StartScreenModeType.ExitDialog;
            soundEffectPause.Play(.5f, 0, 0);
            pauseDialog.Show(STRING_PAUSEDIALOG_TITLE, STRING_PAUSEDIALOG_BUTTON0, STRING_PAUSEDIALOG_BUTTON1);
            pauseDialog.SelectItem(1);
          }
          // Pad buttons count only once the screen's Alpha is 1. Start on any pad either skips the
          // intro or binds that pad as gamer one and starts the game.
          if (Alpha == 1) {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
              if (inputManager.DidPressButton(i, Buttons.Start))
              {
                if (sceneIndex > 5) {
                  LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, i);
                  NextGameScreen = GameScreenType.GameLevel;
                  Deactivate();
               } else {
                 sceneIndex = 6;
              GotoFinalPositions();
               }
              }
            }
          }
          // B on any pad opens the same exit dialog, but without preselecting an item.
          if (Alpha == 1) {
          for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
          {
            if (inputManager.DidPressButton(i, Buttons.B))
            {
              mode = StartScreenModeType.ExitDialog;
              soundEffectPause.Play(.5f, 0, 0);
              pauseDialog.Show(STRING_PAUSEDIALOG_TITLE, STRING_PAUSEDIALOG_BUTTON0, STRING_PAUSEDIALOG_BUTTON1);
            }
          }
          }
          // X binds the pressing pad as gamer one first, so the marketplace in Buy opens for that
          // pad.
          if (Alpha == 1) {
          for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
          {
              if (inputManager.DidPressButton(i, Buttons.X))
              {
                LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, i); 
                Buy();
              }
          }
          }
          break;
        case StartScreenModeType.ExitDialog:
          // The choice is read only after the dialog has become disabled; item 1 or a cancel
          // returns to the menu, and any other choice exits the game.
          if (pauseDialog.Enabled == false)
          {
            if (pauseDialog.SelectedIndex == 1 || pauseDialog.DidCancel)
            {
              mode = StartScreenModeType.Normal;
            }
            else
            {
              Game.Exit();
            }
          }
          break;
      }
 
      // Each step waits for songPosition to pass its time and then swaps which actor is active, so
      // at most one step advances per frame. Example: at 8.4 s the path is scene 1 at 7.9 s (girl
      // off, villain 0 on), then scene 2 at 8.35 s (villain 1 on), then scene 3 at 8.8 s.
      switch (sceneIndex) {
      case 0:
        // Scene 0 changes nothing but the index once 7 s have passed.
        if (songPosition.TotalSeconds > 7) { sceneIndex++; }
        break;
      case 1:
        if (songPosition.TotalSeconds > VILLIAN_INIT_TIME) {
          girl.IsActive = false;
          villains[0].IsActive = true;
          sceneIndex++;
        }
        break;
      case 2:
        if (songPosition.TotalSeconds > VILLIAN_INIT_TIME + VILLAIN_SHOW_TIME) {
          villains[0].IsActive = false;
          villains[1].IsActive = true;
          sceneIndex++;
        }
        break;
      case 3:
        if (songPosition.TotalSeconds > VILLIAN_INIT_TIME + VILLAIN_SHOW_TIME * 2) {
          villains[1].IsActive = false;
          villains[2].IsActive = true;
          sceneIndex++;
        }
        break;
      case 4:
        if (songPosition.TotalSeconds > VILLIAN_INIT_TIME + VILLAIN_SHOW_TIME * 3) {
          villains[2].IsActive = false;
          villains[3].IsActive = true;
          sceneIndex++;
        }
        break;
      case 5:
        if (songPosition.TotalSeconds > VILLIAN_INIT_TIME + VILLAIN_SHOW_TIME * 4) {
          GotoFinalPositions();
          sceneIndex++;
        }
        break;
      }
 
      // Running Buy here rebuilds the screen before the rest of this Update continues on the new
      // sprites.
      if (ShouldUpgrade)
      {
        ShouldUpgrade = false;
        Buy();
      }
  
      // One puff per frame; when the pool returns null, no puff is emitted that frame.
      for (int i = 0; i < 1; i++) {
        Sprite s = GameLevelScreen.nextSpriteFromArray(puffs);
        if (s != null) {
          s.Color = Color.White;
          // The smoke offset (-156, 141) is scaled by 2.8 and the girl's scale, so at scale 1 the
          // puff appears at (-436.8, 394.8) from her position.
          s.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y)*2.8f*girl.Scale;
          s.Acceleration = new Vector2(-100, 100);
          s.Velocity = new Vector2(-100, 100); 
                s.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(0, 200));
          // Lifetime runs from 3 to 5; with a lifetime of 4, alpha falls from 0.8 at 0.2 per unit
          // and scale grows 0.25 per unit, so the puff fades out over the same span in which it
          // grows.
          float decayTime = (float)Randomizer.Instance.NextDouble()*2.0f + 3.0f;
          s.Alpha = .8f;
          s.Rotation = (float)Randomizer.Instance.NextDouble()*MathHelper.Pi*2.0f;
          s.Scale = 1f*girl.Scale;
          // Velocity is scaled by half the puff's scale, then the girl's own velocity is added so
          // the smoke moves along with her.
          s.Velocity *= s.Scale/2;
          s.Velocity += girl.Velocity;
          s.AlphaVelocity = -s.Alpha/decayTime;
          s.ScaleVelocity = 1/decayTime;
          s.RotationVelocity = (float)(Randomizer.Instance.NextDouble()-.5)*MathHelper.Pi*2.0f;
        }
      }
      // Each layer grows until its scale reaches 2.5 and then wraps back to 2.
      foreach (Sprite s in backgrounds) {
        if (s.Scale >= 2.5f) {
          s.Enabled = true;
          s.Visible = true;
          s.Scale = 2;
        }
        // Alpha is 0 at scales 2 and 2.5 and peaks at 0.5 at 2.25, so every layer fades in and out
        // once per growth cycle and the wrap is never seen.
        s.Alpha = (float)(.25 - Math.Abs(s.Scale-2.25))*2;
      }
      // Velocity equals the whole remaining gap, so she moves fast when far away and slows as she
      // nears the target.
      if (girlTarget != Vector2.Zero)
      {
        girl.Velocity = (girlTarget - girl.Position);
      }
      base.Update(gameTime);
    }
  }
}
