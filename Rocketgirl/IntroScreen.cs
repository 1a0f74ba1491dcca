/*
 * Plays the startup sequence. A black overlay with an intro image stays up until the first Draw;
 * then Update runs the game's delayed loading once and starts a clock that steps through timed
 * scenes: music, title art zooming, the instructions image and changing captions. Draw paints
 * three text labels and the child sprites and counts frames, and that count gates Update's first
 * work. The title sprites and the instructions texture load through the screen's own
 * ContentManager, so Deactivate can unload them apart from the game's shared content.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Rocketgirl
{
    internal class IntroScreen : Sprite
    {
        /// <summary>
        /// Layer depths for the child sprites and labels; titleText uses DEPTH_LOADING_LABEL rather
        /// than DEPTH_TITLE_TEXT.
        /// </summary>
        private static float DEPTH_LOADING_LABEL = 0f;
        private static float DEPTH_TITLE_TEXT = 0.4f;
        private static float DEPTH_TITLE_BACKGROUND = 0.9f;
        private bool didBackgroundInitialize;
        private TextHelper centerLabel;
        /// <summary>
        /// Draw sets this, and Update does nothing until it is true.
        /// </summary>
        private bool didDraw;
        private int framesDrawn;
        private Song introSong;
        private Texture2D texture_instructions;
        private TimeSpan timeSinceBoot;
        private Sprite titleText;
        private TextHelper loadingLabel;
        private Sprite loadingSprite;
        /// <summary>
        /// Indexes sceneTimes; timeSinceBoot only grows on updates after the delayed load has run.
        /// </summary>
        private int sceneIndex;
        private ScreenFader screenFader;
        private Sprite titleBackground;
        private Sprite titleGirl;
        private TextHelper titleLabel;
        /// <summary>
        /// DoWork signals this once DelayLoad returns.
        /// </summary>
        private ManualResetEvent backgroundInitializeExit = new ManualResetEvent(false);
        private List<int> sceneTimes = new List<int>();
        private Vector2 titleLabelPosition;
        private Vector2 titleTextPosition;

        private ContentManager contentManager;

        /// <summary>
        /// Builds hidden title layers, a fader and a full-screen black loading overlay. The overlay
        /// and its intro image start visible, so the first drawn frame shows them before anything
        /// else is loaded.
        /// </summary>
        public IntroScreen(MyGame game)
            : base(game, "pixel_blank")
        {
            base.Alpha = 0f;
            base.Depth = 0.9f;
            base.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            base.ShouldDisableAutomatically = false;
            this.contentManager = new ContentManager(base.Game.Services, "Content");
            this.titleText = new Sprite(base.Game, "title_text");
            this.titleText.Position = new Vector2(1034f, 125f);
            this.titleText.Scale = 0.3f;
            this.titleText.Depth = DEPTH_LOADING_LABEL;
            this.titleText.Visible = false;
            this.titleTextPosition = this.titleText.Position;
            base.components.Add(this.titleText);

            this.titleBackground = new Sprite(base.Game, "title_background");
            this.titleBackground.Depth = DEPTH_TITLE_BACKGROUND;
            this.titleBackground.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.titleBackground.Scale = 2f;
            this.titleBackground.Visible = false;
            base.components.Add(this.titleBackground);

            this.titleGirl = new Sprite(base.Game, "alt_title_girl");
            this.titleGirl.Depth = DEPTH_TITLE_TEXT;
            this.titleGirl.Position = new Vector2(200f, 700f);
            this.titleGirl.Scale = 1f;
            this.titleGirl.Visible = false;
            base.components.Add(this.titleGirl);

            this.screenFader = new ScreenFader(base.Game);
            this.screenFader.Depth = 0.1f;
            this.screenFader.FadeOut(2f);
            base.components.Add(this.screenFader);

            // Only the components added so far (title text, background, girl, fader) load through
            // the screen's own content manager, so Deactivate can unload them; later components do
            // not.
            foreach (Sprite sprite in components)
            {
                sprite.AlternateContentManager = this.contentManager;
            }

 
            this.loadingSprite = new Sprite(base.Game, "pixel_white");
            this.loadingSprite.Color = Color.Black;
            this.loadingSprite.Depth = 0.0001f;
            this.loadingSprite.Enabled = false;
            this.loadingSprite.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            // A white pixel scaled to 1280 by 720 and tinted black covers the whole virtual
            // screen, drawn with the overlay sprite batch.
            this.loadingSprite.ScaleX = ScreenDimensions.Width;
            this.loadingSprite.ScaleY = ScreenDimensions.Height;
            this.loadingSprite.SpriteBatch = game.spriteBatchOverlay;
            this.loadingSprite.Visible = false;
            base.components.Add(this.loadingSprite);

            {
                Sprite imageControls = new Sprite(base.Game, "intro");
                imageControls.Depth = 0f;
                imageControls.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                imageControls.Scale = 1f;
                imageControls.SpriteBatch = game.spriteBatchOverlay;
                // The intro image belongs to the overlay's components, not to the screen's.
                this.loadingSprite.components.Add(imageControls);
                this.loadingSprite.Enabled = true;
                this.loadingSprite.Visible = true;
                this.didDraw = false;
                this.screenFader.FadeIn(0f);
            }
        }

        /// <summary>
        /// Scene k (1 to 7) starts on the first update where timeSinceBoot exceeds sceneTimes[k-1]
        /// seconds. At 5 s the music starts, at 8 s the title zoom, at 12 s the zoom-out, at 15 s a
        /// fade, at 16 s the instructions, at 18 s a slower zoom, and at 31 s the "still loading"
        /// caption.
        /// </summary>
        public override void Initialize()
        {
            this.sceneIndex = 0;
            this.sceneTimes.Add(5);
            this.sceneTimes.Add(8);
            this.sceneTimes.Add(12);
            this.sceneTimes.Add(15);
            this.sceneTimes.Add(16);
            this.sceneTimes.Add(18);
            this.sceneTimes.Add(31);
            this.sceneTimes.Add(32);
            this.sceneTimes.Add(34);
            this.sceneTimes.Add(48);
            this.sceneTimes.Add(49);
            this.sceneTimes.Add(50);
            this.sceneTimes.Add(51);
            this.sceneTimes.Add(52);
            this.sceneTimes.Add(53);
            this.sceneTimes.Add(60);
            // int.MaxValue seconds is never reached, so sceneIndex stops at 16 and
            // sceneTimes[sceneIndex] stays in range; the entries after 31 move the index on
            // without a matching case.
            this.sceneTimes.Add(int.MaxValue);
            this.timeSinceBoot = TimeSpan.Zero;
            MyGame.GlobalCamera2D.JitterEnabled = false;
            base.Initialize();
        }
        
        /// <summary>
        /// Turns the screen off, unloads everything loaded through contentManager (the title
        /// textures and the instructions texture), then drops all child components.
        /// </summary>
        private void Deactivate()
        {
            base.Enabled = false;
            base.Visible = false;
            this.contentManager.Unload();
            this.components.Clear();
        }

        /// <summary>
        /// Hides the loading overlay, runs the game's DelayLoad and then signals
        /// backgroundInitializeExit; Update calls it directly with null, so the load runs within
        /// that update.
        /// </summary>
        private void DoWork(object state)
        {
            this.loadingSprite.Enabled = false;
            this.loadingSprite.Visible = false;
            ((MyGame)base.Game).DelayLoad();
            this.backgroundInitializeExit.Set();
        }

        /// <summary>
        /// Fonts and the song come from the game's shared ContentManager, and only the instructions
        /// texture uses this screen's contentManager. The loading label sits 30 left of and 48
        /// below the title text, and titleLabelPosition keeps the caption's unshaken spot.
        /// </summary>
        protected override void LoadContent()
        {
            SpriteFont scoreFont = base.Game.Content.Load<SpriteFont>("ScoreFont");
            SpriteFont regularFont = base.Game.Content.Load<SpriteFont>("RegularFont");
            this.texture_instructions = this.contentManager.Load<Texture2D>("instructions");
            this.introSong = base.Game.Content.Load<Song>("songs\\AE_036AP-01_GARAGE_5");
            this.loadingLabel = new TextHelper(regularFont, "loading", this.titleText.Position + new Vector2(-30f, 48f), TextAlignment.TopLeft, 1f, Color.White);
            this.loadingLabel.Depth = DEPTH_LOADING_LABEL;
            this.loadingLabel.Visible = false;
            this.titleLabel = new TextHelper(scoreFont, "", new Vector2(128f, 122f), TextAlignment.TopLeft, 1f, Color.White);
            this.titleLabel.Depth = DEPTH_TITLE_TEXT;
            this.titleLabel.Visible = false;
            this.titleLabelPosition = this.titleLabel.fontPosition;
            this.centerLabel = new TextHelper(regularFont, "Copyright 2012 NorraRa LLC", new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1f, Color.White);
            this.centerLabel.Depth = DEPTH_TITLE_TEXT;
            this.centerLabel.Visible = true;
            base.LoadContent();
        }
        /// <summary>
        /// Labels draw through the game's main sprite batch before the child sprites. Counting the
        /// frame and setting didDraw releases Update's first-frame gate.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ((MyGame)base.Game).spriteBatch;
            this.loadingLabel.Draw(spriteBatch);
            this.titleLabel.Draw(spriteBatch);
            this.centerLabel.Draw(spriteBatch);
            base.Draw(gameTime);
            this.framesDrawn++;
            this.didDraw = true;
        }

        public override void Update(GameTime gameTime)
        {
            // The first update after a draw runs DoWork once; updates before any draw return early
            // and do not advance the clock.
            if (!this.didBackgroundInitialize)
            {
                if (this.didDraw)
                {
                    this.didBackgroundInitialize = true;
                    this.DoWork(null);
                }
                else
                {
                    return;
                }
            }
            // The index moves by one, so at most one scene starts per update.
            if (this.timeSinceBoot > TimeSpan.FromSeconds((double)this.sceneTimes[this.sceneIndex]))
            {
                this.sceneIndex++;
                switch (this.sceneIndex)
                {
                    case 1:
                        this.screenFader.FadeIn(2f);
                        MediaPlayer.Volume = 0.4f;
                        // The song plays only when the media player is under the game's control,
                        // which is not the case while the user's own music is playing.
                        if (MediaPlayer.GameHasControl)
                        {
                            MediaPlayer.IsRepeating = false;
                            MediaPlayer.Play(this.introSong);
                        }
                        break;

                    case 2:
                        this.centerLabel.Visible = false;
                        this.screenFader.FadeOut(2f);
                        this.titleBackground.Visible = true;
                        this.titleBackground.ScaleVelocity = 0.2f;
                        this.titleGirl.Visible = true;
                        this.titleGirl.ScaleVelocity = 0.1f;
                        this.titleGirl.Velocity = new Vector2(20f, -50f);
                        break;

                    case 3:
                        base.AlphaVelocity = 5f;
                        this.titleBackground.AlphaVelocity = -2f;
                        this.titleBackground.ScaleVelocity = 4f;
                        this.titleGirl.AlphaVelocity = -1f;
                        this.titleGirl.ScaleVelocity = 4f;
                        this.titleGirl.Velocity = new Vector2(300f, 500f);
                        break;

                    case 4:
                        this.screenFader.FadeIn(0.5f);
                        break;

                    case 5:
                        this.screenFader.FadeOut(2f);
                        this.titleText.Enabled = true;
                        this.titleText.Visible = true;
                        this.titleText.FadeIn(TimeSpan.FromSeconds(1.0));
                        this.loadingLabel.Visible = true;
                        this.titleLabel.FontText = "CONTROLS\nOne button does it all!";
                        this.titleLabel.RecalculateMetrics();
                        this.titleLabel.Visible = true;
                        // The screen sprite itself becomes the instructions image, 50 below
                        // center, starting at alpha 0 and scale 0.4 with both rising.
                        base.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY + 50f);
                        base.texture = this.texture_instructions;
                        base.Alpha = 0f;
                        base.AlphaVelocity = 0.5f;
                        base.Scale = 0.4f;
                        base.ScaleVelocity = 0.25f;
                        break;

                    case 6:
                        base.ScaleVelocity = 1f / 120f;
                        break;

                    // At 31 seconds the caption changes, and the instructions image stops fading
                    // and growing.
                    case 7:

                        this.titleLabel.FontText = "STILL LOADING\nTrust us; it's worth the wait!";
                        this.titleLabel.RecalculateMetrics();
                        this.titleLabel.Visible = true;
                        base.AlphaVelocity = 0f;
                        base.ScaleVelocity = 0f;
                        break;
                }
            }
            // Each update shakes the title text and the caption by up to 3 units on each axis
            // around their stored positions.
            this.titleText.Position = this.titleTextPosition + new Vector2(Randomizer.NextFloat(-3f, 3f), Randomizer.NextFloat(-3f, 3f));
            this.titleLabel.fontPosition = this.titleLabelPosition + new Vector2(Randomizer.NextFloat(-3f, 3f), Randomizer.NextFloat(-3f, 3f));
            // The dots refresh on every 60th drawn frame while the title text is below scale 1:
            // framesDrawn 60 gives 3 dots, 120 gives 2, 180 gives 1 and 240 gives none.
            if ((this.titleText.Scale < 1f) && ((this.framesDrawn % 60) == 0))
            {
                this.loadingLabel.FontText = "loading" + new string('.', (this.framesDrawn / 20) % 4);
            }
            this.Deactivate();
            this.timeSinceBoot += gameTime.ElapsedGameTime;
            base.Update(gameTime);
        }

        public bool DidDraw
        {
            get { return this.framesDrawn > 0; }
        }
    }
}
