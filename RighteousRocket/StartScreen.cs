/*
 * Runs the title screen: rotating, zooming backgrounds, a jittering girl, smoke puffs and title
 * text, with a Normal/ExitDialog mode switch for input. In Normal mode, a mouse click or Enter
 * starts the game on pad one. Once Alpha is 1, Start on any pad makes that pad player one. Both
 * paths set NextGameScreen and hide the screen. Back or B opens the exit dialog, and X opens the
 * marketplace. ExitDialog waits for the dialog to disable itself, then returns to Normal or exits
 * the game. All children load through one local ContentManager.
 */
using Rocketgirl;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace RighteousRocket
{
  class StartScreen : Sprite
  {
    /// <summary>
    /// NextGameScreen is only ever set to GameLevel in this class.
    /// </summary>
    public enum GameScreenType
    {
      GameLevel,
      Guitar,

      Exit
    }

    //
    // Modes
    // 
    private enum StartScreenModeType
    {
      Normal,
      ExitDialog
    }

    private static float DEPTH_PUFFS = 0.6f;
    private static int NUM_PUFFS = 50;

    private static float ROCKETGIRL_SMOKE_OFFSET_X = -156f;
    private static float ROCKETGIRL_SMOKE_OFFSET_Y = 141f;

    //
    // Layers
    //

    private const float DEPTH_TITLE_BACKGROUND = 0.9f;
    private const float DEPTH_TITLE_FLOOR = 0.8f;
    private const float DEPTH_TITLE_GIRL = 0.7f;
    private const float DEPTH_TITLE_TEXT = 0.4f;
    private const float DEPTH_TITLE_DIALOG = 0.1f;

    //
    // Sprites
    //
    private Vector2 GIRL_POSITION = new Vector2(830.0f, ScreenDimensions.MaxY - 256.0f) + new Vector2(2.0f, 5.0f);

    private Sprite background;
    private Sprite buyButton;
    private ContentManager contentManager;
    private Sprite girl;
    private Rocketgirl.InputManager inputManager;
    private SoundEffect soundEffectPause;
    private Sprite pressStart;
    private ScreenFader screenFader;
    private Sprite text;

    // Sprite Sub-components
    private TextHelper creditLabel;
    private PauseDialog pauseDialog;

    // Sprite sub-sets
    private List<Sprite> backgrounds = new List<Sprite>();
    private List<Sprite> puffs = new List<Sprite>();

    public GameScreenType NextGameScreen;
    /// <summary>
    /// One-shot request: the next Update clears it and calls Buy().
    /// </summary>
    public bool ShouldUpgrade;

    //
    // Mode
    //
    StartScreenModeType mode;

    //
    // Text
    //
    static string STRING_PAUSEDIALOG_TITLE = "EXIT GAME?";
    static string STRING_PAUSEDIALOG_BUTTON0 = "Yes";
    static string STRING_PAUSEDIALOG_BUTTON1 = "No";

    public StartScreen(MyGame game) : base(game, null)
    {
      contentManager = new ContentManager(Game.Services, "Content");
      inputManager = game.InputManager;
      position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);

      background = new Sprite(Game, "title_background");
      background.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
      background.Depth = DEPTH_TITLE_BACKGROUND;
      components.Add(background);

      // Four copies spread an eighth of a turn apart (π to 1.75π), at scales 2.0, 2.125, 2.25 and
      // 2.375; Update recycles each from 2.0 back to 2.5.
      for (int i = 0; i < 4; ++i)
      {
        Sprite new_background = new Sprite(Game, "title_background");
        new_background.Depth = DEPTH_TITLE_BACKGROUND - 0.01f;
        new_background.Position = new Vector2(400.0f, ScreenDimensions.MidY);
        new_background.Rotation = MathHelper.Pi + (MathHelper.Pi * i / 4.0f);
        new_background.RotationVelocity = 0.01f;
        new_background.ScaleX = Constants.TITLE_BACKGROUND_WIDTH / 2048.0f;
        new_background.ScaleY = Constants.TITLE_BACKGROUND_HEIGHT / 1024.0f;
        new_background.Scale = 2.0f + (0.5f * i / 4.0f);
        // i / 4 is integer division, 0 for every i here, so each copy shrinks at 0.7.
        new_background.ScaleVelocity = (0.7f + (0.5f * (i / 4))) * -1.0f;
        backgrounds.Add(new_background);
        components.Add(new_background);
      }

      girl = new Sprite(Game, "rocketgirl_title");
      girl.Depth = DEPTH_TITLE_GIRL;
      // GIRL_POSITION is (832, MaxY - 251); Update keeps the girl within 2 pixels of it and spawns
      // puffs at a fixed offset from it.
      girl.Position = GIRL_POSITION;
      components.Add(girl);

      text = new Sprite(Game, "title_text");
      text.Depth = DEPTH_TITLE_TEXT;
      text.Position = new Vector2(441, 294);
      text.Rotation = -0.07f;
      text.SpriteBatch = game.spriteBatchOverlay;
      components.Add(text);

      pressStart = new Sprite(Game, "title_pressstart");
      pressStart.Depth = DEPTH_TITLE_TEXT;
      pressStart.Position = new Vector2(1084, 332);
      pressStart.Rotation = -0.12f;
      pressStart.SpriteBatch = game.spriteBatchOverlay;
      components.Add(pressStart);

      screenFader = new ScreenFader(Game);
      // Sits just above the title text layer and draws through the overlay batch.
      screenFader.Depth = DEPTH_TITLE_TEXT + 0.001f;
      screenFader.SpriteBatch = game.spriteBatchOverlay;
      components.Add(screenFader);

      pauseDialog = new PauseDialog(game);
      pauseDialog.Depth = DEPTH_TITLE_DIALOG;
      pauseDialog.Enabled = false;
      pauseDialog.Visible = false;
      pauseDialog.SpriteBatch = game.spriteBatchOverlay;
      components.Add(pauseDialog);

      buyButton = new Sprite(Game, "buy_button_xbox");
      buyButton.Position = new Vector2(ScreenDimensions.MidX - 200.0f, ScreenDimensions.MaxY - 100.0f);
      components.Add(buyButton);

      // Pool of hidden puffs; Update hands out at most one per frame.
      for (int i = 0; i < NUM_PUFFS; ++i)
      {
        Sprite new_puff = new Sprite(Game, "puff");
        new_puff.Depth = DEPTH_PUFFS + ((float)Randomizer.Instance.NextDouble() * 0.001f);
        new_puff.Enabled = false;
        new_puff.Visible = false;
        puffs.Add(new_puff);
        components.Add(new_puff);
      }

      // Runs after every child is added, so all of them load through the local content manager.
      foreach (Sprite component in components)
      {
        component.AlternateContentManager = contentManager;
      }
    }

    public void Activate()
    {
      Enabled = true;
      // Mode returns to Normal, so an exit dialog left open by the last visit is dropped.
      mode = StartScreenModeType.Normal;
      Visible = true;
      Reset();
      inputManager.Reset();

      if (Guide.IsTrialMode)
      {
        buyButton.Visible = true;
      }
      else
      {
        buyButton.Visible = false;
      }
      
      screenFader.FadeOut(0.5f);

      // Camera jitter is switched on each time the title shows.
      MyGame.GlobalCamera2D.JitterEnabled = true;
    }

    private void Deactivate()
    {
      Enabled = false;
      Visible = false;
    }

    protected override void LoadContent()
    {
      soundEffectPause = Game.Content.Load<SoundEffect>("pause2");

      SpriteFont creditFont = Game.Content.Load<SpriteFont>("CreditsFont");
      creditLabel = new TextHelper(creditFont, "copyright (c) 2011 NorraRa LLC\nbackground images: NASA/courtesy of nasaimages.org",
        new Vector2(ScreenDimensions.MaxX, ScreenDimensions.MidY), TextAlignment.BottomLeft, 1f, Color.LightGray);
      creditLabel.Depth = DEPTH_TITLE_TEXT;
      // Overrides the position given to the constructor: 10% of the screen in from the left edge
      // and 10% up from the bottom.
      creditLabel.fontPosition = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.1f), ScreenDimensions.MaxY - (ScreenDimensions.Height * 0.1f));
      creditLabel.Visible = false;

      base.LoadContent();
    }

    /// <summary>
    /// Opens the marketplace for player one's pad; if that gamer lacks the privilege, the sign-in
    /// guide opens instead, with one pane and online profiles only. In both cases Activate then
    /// resets the screen, mode and input.
    /// </summary>
    private void Buy()
    {
      try
      {
        Guide.ShowMarketplace(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
      }
      catch (GamerPrivilegeException)
      {
        Guide.ShowSignIn(1, true);
      }
      Activate();
    }

    public override void Draw(GameTime gameTime)
    {
      SpriteBatch spriteBatch = ((MyGame)Game).spriteBatch;

      // The overlay batch is reassigned on every draw, so these sprites use whatever batch MyGame
      // holds at that moment.
      pauseDialog.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
      pressStart.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
      text.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;

      creditLabel.Draw(spriteBatch);

      base.Draw(gameTime);
    }

    public override void Update(GameTime gameTime)
    {
      // Checked every frame, so the buy button hides as soon as trial mode ends.
      if (Guide.IsTrialMode)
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
          {
            // Unlike the pad checks below, mouse and Enter are not gated on Alpha, and they always
            // choose pad one.
            if ((Mouse.GetState().LeftButton == ButtonState.Pressed) || (inputManager.DidPressKey(Keys.Enter)))
            {
              LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, PlayerIndex.One);
              NextGameScreen = GameScreenType.GameLevel;
              Enabled = false;
              Visible = false;

              soundEffectPause.Play(0.5f, 0f, 0f);
            }

            // Opens the dialog with item 1, No, preselected; the B path below opens it without a
            // preselection.
            if (inputManager.DidMoveBack(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
              mode = StartScreenModeType.ExitDialog;
              soundEffectPause.Play(0.5f, 0f, 0f);
              pauseDialog.Show(STRING_PAUSEDIALOG_TITLE, STRING_PAUSEDIALOG_BUTTON0, STRING_PAUSEDIALOG_BUTTON1);
              pauseDialog.SelectItem(1);
            }

            if (Alpha == 1.0f)
            {
              // Loops over all four pads; the last pad to press Start in a frame becomes player
              // one.
              for (PlayerIndex index = 0; index <= PlayerIndex.Four; ++index)
              {
                if (inputManager.DidPressButton(index, Buttons.Start))
                {
                  LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, index);
                  NextGameScreen = GameScreenType.GameLevel;
                  Deactivate();
                }
              }
            }

            if (Alpha == 1.0f)
            {
              for (PlayerIndex index = 0; index <= PlayerIndex.Four; ++index)
              {
                if (inputManager.DidPressButton(index, Buttons.B))
                {
                  mode = StartScreenModeType.ExitDialog;
                  soundEffectPause.Play(0.5f, 0f, 0f);
                  pauseDialog.Show(STRING_PAUSEDIALOG_TITLE, STRING_PAUSEDIALOG_BUTTON0, STRING_PAUSEDIALOG_BUTTON1);
                }
              }
            }

            if (Alpha == 1.0f)
            {
              for (PlayerIndex index = 0; index <= PlayerIndex.Four; ++index)
              {
                // X makes the pressing pad player one before Buy, since Buy uses player one's
                // index.
                if (inputManager.DidPressButton(index, Buttons.X))
                {
                  LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, index);
                  Buy();
                }
              }
            }
          }
          break;
        case StartScreenModeType.ExitDialog:
          {
            // The dialog disables itself when closed; index 1 (No) or a cancel returns to Normal,
            // and any other choice exits the game.
            if (pauseDialog.Enabled == false)
            {
              if ((pauseDialog.SelectedIndex == 1) || (pauseDialog.DidCancel))
              {
                mode = StartScreenModeType.Normal;
              }
              else
              {
                Game.Exit();
              }
            }
          }
          break;
      }
      
      // Random walk: each frame moves the girl up to 0.3 pixels per axis, clamped to ±2 of
      // GIRL_POSITION; rotation stays within ±π/40 and scale within 0.995-1.0.
      girl.Position = new Vector2(MathHelper.Clamp(girl.Position.X + Randomizer.NextFloat(-0.3f, 0.3f), GIRL_POSITION.X - 2f, GIRL_POSITION.X + 2f),
        MathHelper.Clamp(girl.Position.Y + Randomizer.NextFloat(-0.3f, 0.3f), GIRL_POSITION.Y - 2.0f, GIRL_POSITION.Y + 2f));
      girl.Rotation = MathHelper.Clamp(girl.Rotation + Randomizer.NextFloat(-0.0002f, 0.0002f), -MathHelper.Pi / 40.0f, MathHelper.Pi / 40.0f);
      girl.Scale = MathHelper.Clamp(girl.Scale + Randomizer.NextFloat(-0.001f, 0.001f), 0.995f, 1.0f);

      if (ShouldUpgrade)
      {
        ShouldUpgrade = false;
        Buy();
      }

      Sprite puff;
      // When the pool returns null, no puff starts this frame.
      puff = GameLevelScreen.nextSpriteFromArray(puffs);
      if (puff != null)
      {
        puff.Color = Color.White;
        puff.Position = GIRL_POSITION + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y);
        puff.Acceleration = new Vector2(-100f, 100f);
        puff.Velocity = new Vector2(-100f, 100f);
        puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
        // Lifetime runs from 1 to 3, and the alpha and scale velocities divide by it: lifetime 2
        // gives AlphaVelocity -0.4, taking alpha from 0.8 to 0 over 2 units, and ScaleVelocity
        // 1.7.
        float lifetime = (float)Randomizer.Instance.NextDouble() * 2.0f + 1.0f;
        puff.Alpha = 0.8f;
        puff.Rotation = (float)Randomizer.Instance.NextDouble() * MathHelper.Pi * 2.0f;
        puff.Scale = 2.0f;
        puff.AlphaVelocity = -puff.Alpha / lifetime;
        puff.ScaleAcceleration = 1.0f;
        puff.ScaleVelocity = 3.4f / lifetime;
        puff.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * MathHelper.Pi * 2.0f;
      }

      foreach (Sprite background in backgrounds)
      {
        if (background.Scale <= 2.0f)
        {
          background.Enabled = true;
          background.Visible = true;
          background.Scale = 2.5f;
        }
        // Alpha peaks at 0.5 when scale is 2.25 and is 0 at 2.0 and 2.5, so each copy fades in and
        // out over its shrink cycle; for example, scale 2.375 gives 0.25.
        background.Alpha = (float)(0.25 - Math.Abs(background.Scale - 2.25)) * 2.0f;
      }

      base.Update(gameTime);
    }
  }
}
