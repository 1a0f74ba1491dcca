/*
 * Lets a second gamepad join before play starts. Activate resets the screen to one player. Update
 * first waits for player one's Start to be released, so the press that opened the screen does not
 * confirm it at once. Then, while Alpha is exactly 1, any other pad's Start joins as player two,
 * player two's Back leaves, and player one's Start or Back closes the screen. Closing only clears
 * Enabled and Visible, so DidPressCancel and LogicalGamer.NumPlayers carry the result. LoadContent
 * must run before Activate, which writes player2Label.
 */
using Rocketgirl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RighteousRocket
{
  public class PlayerSelectScreen : Sprite
  {
    //
    // Text
    //
    const string STRING_PLAYER2READY = "Player 2\nReady";
    const string STRING_PLAYER2PRESSSTART = "Player 2\nPress START to join";

    //
    // Layers
    //
    private static float DEPTH_LABELS = 0.1f;

    //
    // Input
    //
    private bool buttonStartWasReleased = false;
    /// <summary>
    /// Set only when player one presses Back; Activate clears it, so it reports just the latest
    /// visit.
    /// </summary>
    public bool DidPressCancel = false;

    private TextHelper player1Label;
    private TextHelper player2Label;

    // Overlays
    private ScreenFader screenFader;
    
    public PlayerSelectScreen(Game game) : base(game, null)
    {
      position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
      Depth = 1.0f;

      // Fade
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

      // Every visit starts with one player and the join prompt, whatever the last visit chose.
      LogicalGamer.NumPlayers = 1;
      player2Label.FontText = STRING_PLAYER2PRESSSTART;

      screenFader.FadeOut(0.5f);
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

      player1Label = new TextHelper(mediumFont, "Player 1\nReady", new Vector2(ScreenDimensions.MidX - 200, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1f, Color.White);
      player1Label.Depth = DEPTH_LABELS;
      player2Label = new TextHelper(mediumFont, STRING_PLAYER2PRESSSTART, new Vector2(ScreenDimensions.MidX + 200, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1f, Color.White);
      player2Label.Depth = DEPTH_LABELS;

      base.LoadContent();
    }

    public override void Update(GameTime gameTime)
    {
      // Latches true on the first frame player one's Start is up; until then the screen ignores
      // joins and exits.
      if (buttonStartWasReleased == false)
      {
        GamePadState padState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));

        if (padState.Buttons.Start != ButtonState.Pressed)
        {
          buttonStartWasReleased = true;
        }
      }

      if ((buttonStartWasReleased) && (Alpha == 1.0f))
      {
        // Checks pad indices 0 to 3 except player one's; if two pads press Start in the same
        // frame, the higher index ends up as player two.
        for (int i = 0; i < 4; ++i)
        {
          if (i != (int)LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One))
          {
            GamePadState padState = GamePad.GetState((PlayerIndex)i);
            if (padState.Buttons.Start == ButtonState.Pressed)
            {
              LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Two, (PlayerIndex)i);
              player2Label.FontText = STRING_PLAYER2READY;
              LogicalGamer.NumPlayers = 2;
            }
          }
        }

        {
          // Runs after the join loop, so a join and player one's confirm in the same frame both
          // take effect.
          GamePadState padState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
          if (padState.Buttons.Start == ButtonState.Pressed)
          {
            Enabled = false;
            Visible = false;
          }
        }

        { 
          GamePadState padState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
          if (padState.Buttons.Back == ButtonState.Pressed)
          {
            Enabled = false;
            Visible = false;
            DidPressCancel = true;
          }
        }

        // Only player two's Back leaves; the label returns to the join prompt, while LogicalGamer
        // keeps its Two index until another pad joins.
        if (LogicalGamer.NumPlayers == 2)
        {
          GamePadState padState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two));
          if (padState.Buttons.Back == ButtonState.Pressed)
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
