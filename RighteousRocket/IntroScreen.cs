/*
 * Plays the timed intro sequence shown while the game loads the rest of its content. The first
 * Update queues MyGame.DelayLoad on the thread pool. Each later Update advances a scene index
 * whenever elapsed time passes the next threshold in sceneTimes, then applies that scene's one-off
 * changes to the child sprites, fader, music and labels. Deactivate runs as soon as the worker
 * signals its event, whatever scene is playing, and unloads the private content manager the child
 * sprites share.
 */
using Rocketgirl;
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;

namespace RighteousRocket
{
    class IntroScreen : Sprite
    {
        static float DEPTH_LOADING_LABEL = 0.0f;
        static float DEPTH_TITLE_TEXT = 0.4f;
        static float DEPTH_TITLE_BACKGROUND = 0.9f;

        bool didBackgroundInitialize;
        TextHelper centerLabel;
        int framesDrawn;
        Song introSong;
        /// <summary>
        /// Set by the worker thread after DelayLoad returns. Update polls it with a zero timeout,
        /// so the game thread never blocks, and once set it stays set.
        /// </summary>
        ManualResetEvent backgroundInitializeExit = new ManualResetEvent(false);
        /// <summary>
        /// Has this drawable gameplay screen completed one cycle through
        /// its Draw method
        /// </summary>
        public bool DidDraw
        {
            get { return framesDrawn > 0; }
        }
        Texture2D texture_instructions;
        TimeSpan timeSinceBoot;
        Sprite titleText;
        TextHelper loadingLabel;
        int sceneIndex;
        ScreenFader screenFader;
        List<int> sceneTimes = new List<int>();
        Sprite titleBackground;
        Sprite titleGirl;
        TextHelper titleLabel;
        Vector2 titleLabelPosition;
        Vector2 titleTextPosition;
        ContentManager contentManager;
        public IntroScreen(MyGame game) : base(game, "intro")
        {
            Alpha = 0.0f;
            Depth = 0.9f;
            Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            ShouldDisableAutomatically = false;
            // Everything loaded through this manager is released together in Deactivate, unlike
            // the fonts and song, which come from Game.Content and stay loaded.
            contentManager = new ContentManager(Game.Services, "Content");
            titleText = new Sprite(Game, "title_text");
            // Ten percent in from the top-right corner, then nudged; at 1280x720 this is
            // (1280-128-118, 72+53) = (1034, 125).
            titleText.Position = new Vector2(ScreenDimensions.MaxX - ScreenDimensions.Width * 0.1f - 118, ScreenDimensions.MinY + ScreenDimensions.Height * 0.1f + 53);
            titleText.Scale = 0.3f;
            titleText.Depth = DEPTH_LOADING_LABEL;
            titleText.Visible = false;
            // Saved so that Update can jitter the text around a fixed point instead of letting the
            // random offsets accumulate.
            titleTextPosition = titleText.Position;
            components.Add(titleText);
            titleBackground = new Sprite(Game, "title_background");
            titleBackground.Depth = DEPTH_TITLE_BACKGROUND;
            titleBackground.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            titleBackground.Scale = 2f;
            titleBackground.Visible = false;
            components.Add(titleBackground);
            titleGirl = new Sprite(Game, "alt_title_girl");
            titleGirl.Depth = DEPTH_TITLE_TEXT;
            titleGirl.Position = new Vector2(200, 700);
            titleGirl.Scale = 1f;
            titleGirl.Visible = false;
            components.Add(titleGirl);
            screenFader = new ScreenFader(Game);
            screenFader.Depth = 0.1f;
            screenFader.FadeOut(2f);
            components.Add(screenFader);
            // The foreach casts every component to Sprite, so all entries must be Sprites at this
            // point or an InvalidCastException is thrown.
            foreach (Sprite sprite in components)
            {
                sprite.AlternateContentManager = contentManager;
            }
        }

        public override void Initialize()
        {
            sceneIndex = 0;
            // Thresholds in seconds. Update moves from index n to n+1 once elapsed time exceeds
            // sceneTimes[n], so case 1 runs after 5 s, case 5 after 16 s and case 7 after 31 s.
            // Indices 8 to 16 have no case and change nothing.
            sceneTimes.Add(5);
            sceneTimes.Add(8);
            sceneTimes.Add(12);
            sceneTimes.Add(15);
            sceneTimes.Add(16);
            sceneTimes.Add(18);
            sceneTimes.Add(31);
            sceneTimes.Add(32);
            sceneTimes.Add(34);
            sceneTimes.Add(48);
            sceneTimes.Add(49);
            sceneTimes.Add(50);
            sceneTimes.Add(51);
            sceneTimes.Add(52);
            sceneTimes.Add(53);
            sceneTimes.Add(60);
            // int.MaxValue is never exceeded, which keeps sceneIndex at 16 at most and keeps
            // sceneTimes[sceneIndex] in range.
            sceneTimes.Add(int.MaxValue);
            timeSinceBoot = TimeSpan.Zero;
            MyGame.GlobalCamera2D.JitterEnabled = false;
            base.Initialize();
        }

        void Deactivate()
        {
            // Unloads everything loaded through contentManager, including texture_instructions,
            // before the components that used it are dropped.
            contentManager.Unload();
            components.Clear();
            Enabled = false;
            Visible = false;
        }
        private void DoWork(object state)
        {
            ((MyGame)Game).DelayLoad();
            backgroundInitializeExit.Set();
        }
        protected override void LoadContent()
        {
            SpriteFont scoreFont =
                Game.Content.Load<SpriteFont>("ScoreFont");
            SpriteFont regularFont = Game.Content.Load<SpriteFont>("RegularFont");
            texture_instructions = contentManager.Load<Texture2D>("instructions");
            introSong = Game.Content.Load<Song>("songs\\AE_036AP-01_GARAGE_5");

            // Placed relative to titleText (30 left, 48 down), so titleText.Position must already
            // be set, which the constructor does.
            loadingLabel = new TextHelper(regularFont, "loading", titleText.Position + new Vector2(-30, 48),
                TextAlignment.TopLeft, 1f, Color.White);
            loadingLabel.Depth = DEPTH_LOADING_LABEL;
            loadingLabel.Visible = false;
            titleLabel = new TextHelper(
                scoreFont, "",
                new Vector2(ScreenDimensions.MinX + ScreenDimensions.Width * 0.1f, ScreenDimensions.MinY + ScreenDimensions.Height * 0.1f + 50),
                TextAlignment.TopLeft, 1f, Color.White);
            titleLabel.Depth = DEPTH_TITLE_TEXT;
            titleLabel.Visible = false;
            titleLabelPosition = titleLabel.fontPosition;
            centerLabel = new TextHelper(
                regularFont, @"Copyright 2012 NorraRa LLC",
                new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY),
                TextAlignment.MiddleCenter, 1f, Color.White);
            centerLabel.Depth = DEPTH_TITLE_TEXT;
            centerLabel.Visible = true;
            base.LoadContent();
        }
        /// <summary>
        /// Draws the intro screen.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Draw.</param>
        public override void Draw(GameTime gameTime)
        {
            // The three text helpers draw with the game's shared SpriteBatch before base.Draw
            // draws this sprite and its components.
            SpriteBatch spriteBatch = ((MyGame)Game).spriteBatch;
            loadingLabel.Draw(spriteBatch);
            titleLabel.Draw(spriteBatch);
            centerLabel.Draw(spriteBatch);
            base.Draw(gameTime);
            // Counted after drawing, so DidDraw turns true only after a complete Draw; the count
            // also paces the loading dots in Update.
            framesDrawn++;
        }
        /// <summary>
        /// Advances the intro scenes and deactivates the intro once
        /// background loading has finished.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update</param>
        public override void Update(GameTime gameTime)
        {
            if (!didBackgroundInitialize)
            {
                didBackgroundInitialize = true;
                // Queued on the first Update rather than at construction, so loading starts once
                // the intro is actually being updated.
                ThreadPool.QueueUserWorkItem(new WaitCallback(DoWork));
            }
            // At most one scene advances per Update, even if several thresholds have passed.
            if (timeSinceBoot > TimeSpan.FromSeconds(sceneTimes[sceneIndex]))
            {
                sceneIndex++;
                switch (sceneIndex)
                {
                    case 1: 
                        screenFader.FadeIn(2f);
                        MediaPlayer.Volume = 0.4f;
                        // Volume is set either way, but the song plays only when the game has
                        // control of the media player, meaning the user is not playing their own
                        // music.
                        if (MediaPlayer.GameHasControl)
                        {
                            MediaPlayer.IsRepeating = false;
                            MediaPlayer.Play(introSong);
                        }
                        break;
                    case 2:
                        centerLabel.Visible = false;
                        screenFader.FadeOut(2f);
                        titleBackground.Visible = true;
                        titleBackground.ScaleVelocity = 0.2f;
                        titleGirl.Visible = true;
                        titleGirl.ScaleVelocity = 0.1f;
                        titleGirl.Velocity = new Vector2(20,-50);
                        break;
                    case 3:
                        AlphaVelocity = 5f;
                        titleBackground.AlphaVelocity = -2f;
                        titleBackground.ScaleVelocity = 4f;
                        titleGirl.AlphaVelocity = -1f;
                        titleGirl.ScaleVelocity = 4f;
                        titleGirl.Velocity = new Vector2(300, 500);
                        break;
                    case 4:
                        screenFader.FadeIn(0.5f);
                        break;
                    case 5:
                        screenFader.FadeOut(2f);
                        titleText.Enabled = true;
                        titleText.Visible = true;
                        titleText.FadeIn(TimeSpan.FromSeconds(1));
                        loadingLabel.Visible = true;
                        titleLabel.FontText = "CONTROLS\nOne button does it all!";
                        titleLabel.RecalculateMetrics();
                        titleLabel.Visible = true;
                        Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY + 50);
                        // Scene 5 reuses this sprite to show the instructions texture, restarting
                        // it transparent and small so it fades in and grows.
                        texture = texture_instructions;
                        Alpha = 0f;
                        AlphaVelocity = 0.5f;
                        Scale = 0.4f;
                        ScaleVelocity = 0.25f;
                        break;
                    case 6:
                        // Slows the growth to one thirtieth of the scene 5 rate.
                        ScaleVelocity = 0.25f / 30;
                        break;
                    case 7:
                        titleLabel.FontText = "STILL LOADING\nTrust us; it's worth the wait!";
                        titleLabel.RecalculateMetrics();
                        titleLabel.Visible = true;
                        // Freezes the instructions at whatever alpha and scale they have reached.
                        AlphaVelocity = 0f;
                        ScaleVelocity = 0f;
                        break;
                }
            }

            // Jitters the title text and label by up to 3 units on each axis around their saved
            // positions on every update.
            titleText.Position = titleTextPosition + new Vector2(Randomizer.NextFloat(-3, 3), Randomizer.NextFloat(-3, 3));
            titleLabel.fontPosition = titleLabelPosition + new Vector2(Randomizer.NextFloat(-3, 3), Randomizer.NextFloat(-3, 3));
            // Rewrites the dots only when framesDrawn is a multiple of 60. At those counts
            // framesDrawn/20 is a multiple of 3, so the dot count cycles 3, 2, 1, 0 at frames 60,
            // 120, 180 and 240.
            if (titleText.Scale < 1.0f && framesDrawn % 60 == 0)
            {
                loadingLabel.FontText = "loading" +
                    new string('.', (framesDrawn / 20) % 4);
            }
            // Runs Deactivate as soon as loading finishes. The rest of this Update, including
            // base.Update, still runs afterward with components already cleared.
            if (backgroundInitializeExit.WaitOne(0))
            {
                Deactivate();
            }
            // Advanced after the scene check, so the first check compares against zero elapsed
            // time.
            timeSinceBoot += gameTime.ElapsedGameTime;
            base.Update(gameTime);
        }
    }
}
