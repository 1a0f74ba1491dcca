using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
    /// <summary>
    /// The game: owns the camera, the input, both sprite batches and the screens, and starts the
    /// next screen when the current one disables itself.
    /// </summary>
    public class MyGame : Game
    {
        public static Camera2d GlobalCamera2D;
        public static int StartLevel;

        public InputManager InputManager;
        /// <summary>
        /// The world batch, drawn with the camera's transformation.
        /// </summary>
        public SpriteBatch spriteBatch;
        /// <summary>
        /// The overlay batch, drawn without the camera and on top of the world.
        /// </summary>
        public SpriteBatch spriteBatchOverlay;

        private GraphicsDeviceManager graphics;
        private IntroScreen introScreen;
        private StartScreen startScreen;
        private PlayerSelectScreen playerSelectScreen;
        private LevelSelectScreen levelSelectScreen;
        private GameLevelScreen gameLevelScreen;
        private EndingScreen endingScreen;
        private GameComponent currentScreen;

        public MyGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// True while the level is running and paused.
        /// </summary>
        public bool IsPaused
        {
            get { return gameLevelScreen != null && gameLevelScreen.Enabled && gameLevelScreen.IsPaused; }
        }

        protected override void Initialize()
        {
            GlobalCamera2D = new Camera2d();
            GlobalCamera2D.Pos = GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            GlobalCamera2D.Zoom = GlobalCamera2D.ZoomTarget = 1f;
            // Input is read once a frame, before any screen asks for it.
            InputManager = new InputManager(this);
            InputManager.UpdateOrder = -1;
            Components.Add(InputManager);
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteBatchOverlay = new SpriteBatch(GraphicsDevice);
            HighScoreData.Initialize();
            LogicalGamer.NumPlayers = 1;
            StartLevel = 1;
            // The intro shows its card and calls DelayLoad for the other screens.
            introScreen = new IntroScreen(this);
            Components.Add(introScreen);
            currentScreen = introScreen;
            base.Initialize();
        }

        /// <summary>
        /// Builds the screens that follow the intro; each starts disabled and hidden.
        /// </summary>
        public void DelayLoad()
        {
            startScreen = (StartScreen)AddScreen(new StartScreen(this));
            playerSelectScreen = (PlayerSelectScreen)AddScreen(new PlayerSelectScreen(this));
            levelSelectScreen = (LevelSelectScreen)AddScreen(new LevelSelectScreen(this));
            gameLevelScreen = (GameLevelScreen)AddScreen(new GameLevelScreen(this));
            endingScreen = (EndingScreen)AddScreen(new EndingScreen(this));
        }

        private DrawableGameComponent AddScreen(DrawableGameComponent screen)
        {
            Components.Add(screen);
            screen.Enabled = false;
            screen.Visible = false;
            return screen;
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (currentScreen.Enabled)
                return;
            if (currentScreen == introScreen || currentScreen == endingScreen)
            {
                ShowStartScreen();
            }
            else if (currentScreen == startScreen)
            {
                // Player select reads only the pad, so without one the player goes straight on.
                if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).IsConnected)
                {
                    playerSelectScreen.Activate();
                    currentScreen = playerSelectScreen;
                }
                else
                    ShowLevelSelectScreen();
            }
            else if (currentScreen == playerSelectScreen)
            {
                if (playerSelectScreen.DidPressCancel)
                    ShowStartScreen();
                else
                    ShowLevelSelectScreen();
            }
            else if (currentScreen == levelSelectScreen)
            {
                if (StartLevel == -1)
                    ShowStartScreen();
                else
                {
                    gameLevelScreen.Activate(true);
                    currentScreen = gameLevelScreen;
                }
            }
            else if (gameLevelScreen.DidReachEnding)
            {
                endingScreen.HighScore = gameLevelScreen.HighScore;
                endingScreen.Score = gameLevelScreen.Score;
                endingScreen.Activate();
                currentScreen = endingScreen;
            }
            else if (gameLevelScreen.ShouldUpgrade)
            {
                ShowStartScreen();
                startScreen.ShouldUpgrade = true;
            }
            else
                ShowLevelSelectScreen();
        }

        private void ShowStartScreen()
        {
            startScreen.Activate();
            currentScreen = startScreen;
        }

        private void ShowLevelSelectScreen()
        {
            levelSelectScreen.Activate();
            currentScreen = levelSelectScreen;
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // Both batches sort back to front, so a smaller depth is drawn in front.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, GlobalCamera2D.get_transformation(GraphicsDevice));
            spriteBatchOverlay.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            base.Draw(gameTime);
            spriteBatch.End();
            spriteBatchOverlay.End();
        }
    }
}
