/*
 * Runs the end-of-game screen. It shows the final score and high score, scrolls credits up the
 * screen and drifts smoke puffs upward while music plays. Initialize creates the text labels, and
 * Activate must follow it, because Activate writes into those labels. Activate builds sprites,
 * sound, music and a fader, and initializes each new component against a private ContentManager.
 * It records them so Deactivate can remove them and unload that content. Update positions the
 * credits from an invisible moving proxy sprite. It ends the screen on a click or Enter, or once a
 * timed black fade-in reaches full opacity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Rocketgirl
{
    public class EndingScreen : Sprite
    {

        public EndingScreen(Game game)
            : base(game, "pixel_blank")
        {
            // A separate ContentManager holds content loaded for this screen only, so Deactivate
            // can unload the music and sprite textures without touching the game's shared content.
            this.levelContentManager = new ContentManager(Game.Services);
            this.levelContentManager.RootDirectory = "Content";
            this.inputManager = ((MyGame)game).InputManager;
        }


        /// <summary>
        /// Score and HighScore must be set before this call, since their values are copied into the
        /// labels here.
        /// </summary>
        public void Activate()
        {
            this.IsActive = true;
            this.scoreLabel.FontText = this.Score.ToString();
            this.highScoreLabel.FontText = "HI " + this.HighScore.ToString();


            // Add the other front images
            this.endingSprite = new Sprite(Game, "level_complete_back");
            this.endingSprite.Depth = EndingScreen.DEPTH_ENDINGSPRITE;
            this.endingSprite.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.components.Add(this.endingSprite);

            // The field is reused, so after this line endingSprite refers to the front image; the
            // back image lives on only through components.
            this.endingSprite = new Sprite(Game, "level_complete_front");
            this.endingSprite.Depth = EndingScreen.DEPTH_ENDINGSPRITE - 0.0001f;
            this.endingSprite.Position = new Vector2(ScreenDimensions.MidX - 640f + 415f, ScreenDimensions.MidY - 360f + 456f);
            this.endingSprite.Scale = 1f;
            // The front image starts 0.2 below full size; 0.2 / 0.004081633 is 49, so growing at
            // ScaleVelocity per second brings it back to 1.0 after about 49 seconds.
            this.endingSprite.Scale -= 0.2f;
            this.endingSprite.ScaleVelocity = 0.004081633f;
            this.components.Add(this.endingSprite);


            this.soundEffectPause = Game.Content.Load<SoundEffect>("pause2");

            this.screenFader = new ScreenFader(Game);
            this.screenFader.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
            this.components.Add(this.screenFader);


            // The song is loaded through the screen's own manager, so Deactivate's Unload releases
            // it.
            this.music = levelContentManager.Load<Song>("songs/The Burner Underscore");


            // Add particles
            for (int i = 0; i < 200; i++)
            {
                Sprite sprite = new Sprite(Game, "smoke");
                sprite.Depth = EndingScreen.DEPTH_PUFFS + (float)Randomizer.Instance.NextDouble() * 0.001f;
                sprite.Enabled = false;
                sprite.Visible = false;
                this.puffs.Add(sprite);

                this.components.Add(sprite);
            }


            // Set up credits sprite
            this.creditsLabelProxy = new Sprite(Game, "pixel_white");
            this.creditsLabel.Visible = true;
            this.creditsLabelShadow.Visible = true;
            this.creditsLabelProxy.Enabled = true;
            this.creditsLabelProxy.Visible = false;
            this.creditsLabelProxy.Position = new Vector2(ScreenDimensions.MidX + 200, ScreenDimensions.BottomEdge);
            this.creditsLabelProxy.Velocity = new Vector2(0f, -50f);
            this.components.Add(this.creditsLabelProxy);


            // Initialize new sprites
            foreach (Sprite sprite in this.components)
            {
                if (sprite.DidInitialize == false)
                {
                    sprite.AlternateContentManager = levelContentManager;
                    sprite.Initialize();

                    // Track items we added via this.Activate so we can clean them up with this.Deactivate
                    levelComponents.Add(sprite);
                }
            }


            // Input state is reset before the first Update here, because Update ends the screen on
            // any click or Enter.
            this.inputManager.Reset();


            // Play pre-existing song
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Play(this.music);
            }

            // songPosition counts elapsed game time since activation and drives the timed final
            // fade.
            this.songPosition = TimeSpan.Zero;

            this.screenFader.Color = Color.White;
            // The screen opens by fading a white overlay out over five seconds.
            this.screenFader.FadeOut(TimeSpan.FromSeconds(5));
            this.screenFader.IsActive = true;

            this.didStartFinalFadeout = false;
        }


        /// <summary>
        /// Undoes Activate: it unloads the screen's content, removes only the components Activate
        /// tracked, and empties the puff pool so the next Activate builds a fresh one.
        /// </summary>
        private void Deactivate()
        {
            this.IsActive = false;


            levelContentManager.Unload();


            // Make sure to clean up the additional sprites from this.Activate
            foreach (Sprite sprite in this.levelComponents)
            {
                // Components that existed before Activate are not in levelComponents and stay in
                // place.
                this.components.Remove(sprite);
            }

            this.levelComponents.Clear();
            this.puffs.Clear();


            // Stop the pre-existing song
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Stop();
            }
        }


        public override void Draw(GameTime gameTime)
        {
            // All four labels go to the shared overlay batch; the shadow is drawn after the
            // credits text and has a depth 0.001 higher.
            SpriteBatch spriteBatch = ((MyGame)Game).spriteBatchOverlay;


            this.creditsLabel.Draw(spriteBatch);
            this.creditsLabelShadow.Draw(spriteBatch);
            this.highScoreLabel.Draw(spriteBatch);
            this.scoreLabel.Draw(spriteBatch);


            base.Draw(gameTime);
        }


        public override void Initialize()
        {
            SpriteFont font = Game.Content.Load<SpriteFont>("ScoreFont");
            // The score label is anchored middle-left at the right edge, but fontPosition is then
            // set to (128, 72), and the two positions are held separately.
            this.scoreLabel = new TextHelper(font, "", new Vector2(ScreenDimensions.RightEdge, ScreenDimensions.MidY), TextAlignment.MiddleLeft, 1f, Color.White);
            this.scoreLabel.Depth = EndingScreen.DEPTH_LABELS;
            this.scoreLabel.fontPosition = new Vector2(128f, 72f);
            this.scoreLabel.Visible = true;


            this.highScoreLabel = new TextHelper(font, "", new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1f, Color.White);
            this.highScoreLabel.Depth = EndingScreen.DEPTH_LABELS;
            this.highScoreLabel.fontPosition = new Vector2(ScreenDimensions.MidX, 72f);
            this.highScoreLabel.Visible = true;


            string creditsText = "ROCKETGIRL\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "Concept\r\n";
            creditsText += "Jordan Vale\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "Design\r\n";
            creditsText += "Jordan Vale\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "Code\r\n";
            creditsText += "Jordan Vale\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "Test\r\n";
            creditsText += "Jordan Vale\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "Playtest\r\n";
            creditsText += "Jordan Vale\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "\r\n";
            creditsText += "Thank you for playing!\r\n";
            font = Game.Content.Load<SpriteFont>("MediumFont");
            // The credits use MediumFont rather than the score font and start hidden; Activate
            // makes them visible.
            this.creditsLabel = new TextHelper(font, creditsText, new Vector2(ScreenDimensions.RightEdge, ScreenDimensions.BottomEdge), TextAlignment.TopCenter, 1f, Color.White);
            this.creditsLabel.Depth = EndingScreen.DEPTH_CREDITS_LABEL;
            this.creditsLabel.Visible = false;


            // The shadow is the same text in black, offset by (2, 2) each frame in Update and
            // placed 0.001 deeper.
            this.creditsLabelShadow = new TextHelper(font, creditsText, new Vector2(ScreenDimensions.RightEdge, ScreenDimensions.BottomEdge), TextAlignment.TopCenter, 1f, Color.Black);
            this.creditsLabelShadow.Depth = EndingScreen.DEPTH_CREDITS_LABEL + 0.001f;
            this.creditsLabelShadow.Visible = false;

            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            // Dismissal by click or Enter maps logical player one back to PlayerIndex.One, plays
            // the pause sound at half volume and deactivates the screen.
            if (inputManager.DidClick() || inputManager.DidPressKey(Keys.Enter))
            {
                LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, PlayerIndex.One);

                this.soundEffectPause.Play(0.5f, 0f, 0f);

                this.Deactivate();
            }


            // Position the credits text display


            this.creditsLabel.fontPosition = this.creditsLabelProxy.Position;
            this.creditsLabelShadow.fontPosition = this.creditsLabelProxy.Position + new Vector2(2f, 2f);


            // Create smoke effects
            for (int i = 0; i < 1; i++)
            {
                Sprite sprite = GameLevelScreen.nextSpriteFromArray(this.puffs);
                if (sprite == null)
                {
                    break;
                }

                sprite.Color = Color.White;
                // Puffs spawn at a random x across the screen, 256 units past the bottom edge.
                sprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.LeftEdge, ScreenDimensions.RightEdge), ScreenDimensions.BottomEdge + 256);
                sprite.Acceleration = new Vector2(-100f, 100f);
                sprite.Velocity = new Vector2(-100f, 100f);
                // Random.Next excludes its upper bound, so the jitter adds -100 to 99 on x and -50
                // to -1 on y.
                sprite.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-50, 0));

                // Lifetime is 3 to 5 seconds; with 4 seconds AlphaVelocity is -0.8 / 4 = -0.2 per
                // second, so alpha reaches zero as the lifetime ends, while ScaleVelocity of 0.25
                // adds one full unit of scale over that time.
                float durationInSeconds = (float)Randomizer.Instance.NextDouble() * 2f + 3f;
                sprite.Alpha = 0.8f;
                sprite.Rotation = (float)Randomizer.Instance.NextDouble() * (((float)Math.PI) * 2f);
                sprite.Scale = Randomizer.NextFloat(0.5f, 1f);
                // Smaller puffs move slower: a puff at scale 0.5 keeps a quarter of its velocity.
                sprite.Velocity *= sprite.Scale / 2f;
                sprite.AlphaVelocity = -sprite.Alpha / durationInSeconds;
                sprite.ScaleVelocity = 1f / durationInSeconds;
                // Spin is random, within plus or minus pi radians per second.
                sprite.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (((float)Math.PI) * 2f);
            }


            this.songPosition += gameTime.ElapsedGameTime;


            // After 44 seconds a black fade-in starts once, guarded by didStartFinalFadeout so it
            // is not restarted on every later frame.
            if (this.songPosition.TotalSeconds > 44.0)
            {
                if (!this.didStartFinalFadeout)
                {
                    this.didStartFinalFadeout = true;
                    this.screenFader.Color = Color.Black;
                    this.screenFader.FadeIn(10f);
                }
            }


            // Stop credits from scrolling past credits
            if (this.creditsLabelProxy.Position.Y < -1280f)
            {
                this.creditsLabelProxy.Velocity = Vector2.Zero;
            }


            // Deactivate game once fader completes
            if (this.didStartFinalFadeout && this.screenFader.Alpha == 1.0f)
            {
                this.Deactivate();
            }


            base.Update(gameTime);
        }


        public int HighScore;
        public int Score;


        /// <summary>
        /// Relative depths: credits 0.3, score labels 0.5, puffs from 0.55 up to 0.551, and the
        /// ending images at 0.6 with the front image 0.0001 below it.
        /// </summary>
        private const float DEPTH_CREDITS_LABEL = 0.3f;
        private const float DEPTH_LABELS = 0.5f;
        private const float DEPTH_ENDINGSPRITE = 0.6f;
        private const float DEPTH_PUFFS = 0.55f;


        private TextHelper creditsLabel;
        private TextHelper creditsLabelShadow;
        private Sprite creditsLabelProxy;
        private bool didStartFinalFadeout;
        private Sprite endingSprite;
        private TextHelper highScoreLabel;
        private InputManager inputManager;
        private ContentManager levelContentManager;
        private List<DrawableGameComponent> levelComponents = new List<DrawableGameComponent>();
        private Song music;
        private List<Sprite> puffs = new List<Sprite>();
        private TextHelper scoreLabel;
        private ScreenFader screenFader;
        private TimeSpan songPosition;
        private SoundEffect soundEffectPause;
    }

}
