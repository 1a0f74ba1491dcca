/*
 * Runs one playable level screen: the constructor builds every sprite the screen can show, and
 * adds each one to the shared components list. It does this once, filling fixed-size pools for
 * lasers, rocks, enemies, puffs, shrapnel, shooters and guitar icons. Activate(bool) optionally
 * resets level, lives and score for a new game, then calls Activate(), which rewinds per-run
 * state, hides pooled sprites, resets music, faders, dialogs and camera, and shows a full-screen
 * loading overlay while the mode is Activating. Activate_PostDraw then starts the level and the
 * first life, removes the overlay and switches the mode to Playing. The public static fields
 * expose loading progress and player placement to other classes without a reference to this
 * screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Media;

namespace Rocketgirl
{
    public partial class GameLevelScreen : DrawableGameComponent
    {
        /// <summary>
        /// Level number a configuration starts from; Activate(bool) itself takes the start level
        /// from MyGame.StartLevel.
        /// </summary>
        public const int CONFIG_START_LEVEL = 1;

        /// <summary>
        /// Static so loading progress can be read and written without a reference to this screen
        /// instance.
        /// </summary>
        public static int LoadingPercentComplete;
        public static string LoadingItem;

        /// <summary>
        /// Lives a new game starts with; Activate(bool) assigns it only when isNewGame is true.
        /// </summary>
        private const int NUM_INITIAL_LIVES = 5;
        /// <summary>
        /// Size of the guitar-icon pool; lives beyond this count have no icon to show.
        /// </summary>
        private const int NUM_MAXIMUM_LIVES = 15;
        private const float BOSS_MAX_STRENGTH = 400;
        private const float PI = MathHelper.Pi;

        /// <summary>
        /// Sprite layer depths, in which smaller values belong to overlays and foreground layers
        /// and larger ones to backgrounds, as the constants below are named; several values are
        /// shared, for example 0.08 by swinging girl and rain, and 0.055 by labels and
        /// level-complete text.
        /// </summary>
        public const float DEPTH_PAUSE_DIALOG = 0.04f;
        public const float DEPTH_PAUSE_LABEL = 0.05f;

        private const float DEPTH_LEVELCOMPLETE = 0.055f;
        private const float DEPTH_LASERSHOW = 0.06f;
        private const float DEPTH_SPOTLIGHTS = 0.065f;
        private const float DEPTH_LOCUSTS = 0.07f;
        private const float DEPTH_FOREGROUND = 0.075f;
        private const float DEPTH_GIRL_SWINGING = 0.08f;
        private const float DEPTH_RAIN = 0.08f;
        private const float DEPTH_LIGHTNING = 0.091f;
        private const float DEPTH_STEGOSAURUS = 0.093f;
        private const float DEPTH_PUFFS = 0.095f;
        private const float DEPTH_PLAYER1_SHIELD = 0.096f;
        private const float DEPTH_PLAYER = 0.1f;
        /// <summary>
        /// The player 2 parts sit just either side of DEPTH_PLAYER (0.099 to 0.101), so guitar and
        /// arm layer among themselves and against player 1 by small offsets.
        /// </summary>
        public  const float DEPTH_PLAYER2_LEFTSIDE = 0.101f;
        public  const float DEPTH_PLAYER2_RIGHTSIDE = 0.099f;
        public  const float DEPTH_PLAYER2_GUITAR = 0.096f;
        public  const float DEPTH_PLAYER2_ARM = 0.095f;
        private const float DEPTH_INTROFADER = 0.201f;
        private const float DEPTH_TREX = 0.209f;
        public  const float DEPTH_ENEMIES = 0.25f;
        private const float DEPTH_ENEMIES_REAR = 0.30f;
        private const float DEPTH_WALLS = 0.35f;
        private const float DEPTH_SHRAPNEL = 0.40f;
        private const float DEPTH_ENEMY_REAR = 0.45f;
        public const float DEPTH_LABELS = 0.055f;
        private const float DEPTH_POWERUPLABELS = 0.06f;

        /// <summary>
        /// Background layers are packed between 0.9 and 0.95, so mid, rear, meteor and cloud layers
        /// keep a fixed order behind everything else.
        /// </summary>
        private const float DEPTH_STARS = 0.9f;
        private const float DEPTH_EQUALIZER = 0.94f;
        private const float DEPTH_BACKGROUND_MID = 0.945f;
        private const float DEPTH_BACKGROUND_REAR = 0.946f;
        private const float DEPTH_METEOR = 0.947f;
        private const float DEPTH_CLOUDS = 0.948f;
        private const float DEPTH_BACKGROUND = 0.95f;

        private const int ENEMY_FRAME_INDEX_SQUARE = 0;
        private const int ENEMY_FRAME_INDEX_TRIANGLE = 1;
        private const int ENEMY_FRAME_INDEX_CIRCLE = 2;
        private const int ENEMY_FRAME_INDEX_ARROW = 3;
        private const int ENEMY_FRAME_INDEX_QUARTERNOTE = 4;

        public const int GIRL_NUM_GESTURES = 9;
        /// <summary>
        /// Frame 75 is where the first ascending run of 15 frames added in the constructor begins,
        /// right after the 45 died frames at 30 to 74.
        /// </summary>
        private const int GIRL_FRAMES_BLOWING_START = 75;
        /// <summary>
        /// The constructor adds 30 flying frames at indices 0 to 29 first, so the 45 died frames
        /// occupy 30 through 74.
        /// </summary>
        private const int GIRL_FRAMES_DIED_START = 30;
        private const int GIRL_FRAMES_DIED_END = 74;   // For G.Girl, when she's dying.

        private const float PLAYER_POSITION_BASE_X_DEFAULT = 250;
        private const float PLAYER_POSITION_BASE_X_TREX = 800;

        /// <summary>
        /// 8 × π / 180 = 0.13962634 radians, applied negatively.
        /// </summary>
        private const float ROCKETGIRL_ROCKET_ROTATION_OFFSET = -0.13962634f;   // -8 degrees

        private const int ROCKETGIRL_SMOKE_OFFSET_X = -68;
        private const int ROCKETGIRL_SMOKE_OFFSET_Y = 38;

        private const int ROCKETGIRL_TARGET_OFFSET_X = 500;
        private const int ROCKETGIRL_TARGET_OFFSET_Y = 0;

        /// <summary>
        /// Pool sizes: each pool is filled to this count once in the constructor and later only
        /// toggled on and off, so gameplay does not allocate these sprites again.
        /// </summary>
        private const int NUM_ENEMIES = 100;
        private const int NUM_GIRLS_FLOATING = 5;
        private const int NUM_LASERS = 50;
        private const int NUM_LOCUSTS = 300;
        private const int NUM_PUFFS = 300;
        private const int NUM_POWERUPS = 3;
        private const int NUM_RAIN = 400;
        private const int NUM_ROCKS = 128;
        private const int NUM_SHOOTERS = 2;
        private const int NUM_SHRAPNELS = 50;
        private const int NUM_SPOTLIGHTS = 3;
        /// <summary>
        /// With zero, the star loops in the constructor and in Activate run no iterations and the
        /// stars list stays empty.
        /// </summary>
        private const int NUM_STARS = 0;

        private const string STRING_LEVEL_COMPLETE = "LEVEL FINISHED!";
        private const string STRING_PAUSE_TITLE = "PAUSED";
        private const string STRING_PAUSE_ITEM0 = "Resume";
        private const string STRING_PAUSE_ITEM1 = "Quit";

        private const int WALL_SEGMENT_WIDTH = 2;

        /// <summary>
        /// Static and public, so other classes read the player's placement without holding this
        /// screen.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector2 PlayerPosition;
        public static float PlayerRotation;

        private BackgroundBuildingsSprite backgroundBuildingsSprite;
        private SkySprite background_sky;
        private float background_mountain_distance;
        private BackgroundMountainsSprite background_mountains;
        private SunSprite background_sun;

        Song backgroundMusic;
        Sprite board;
        /// <summary>
        /// Maps a sprite to an animated sprite; filled and read by code outside this file.
        /// </summary>
        System.Collections.Generic.Dictionary<Sprite, AnimatedSprite> bulletsHitSprite = new System.Collections.Generic.Dictionary<Sprite, AnimatedSprite>();
        System.Collections.Generic.List<Sprite> components = new System.Collections.Generic.List<Sprite>();
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Sprite>> componentsToBackgroundInitialize = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Sprite>>();
        bool didDraw;

        bool didInitialize;

        bool didShowFirstForegroundShooter;
        bool didShowFirstMountain;
        bool didShowTrialWall;

        /// <summary>
        /// Per-level tuning values; none is set in this file, so they keep their previous level's
        /// values until level setup assigns them.
        /// </summary>
        float difficultyMultiplier;
        int difficulty_num_colors;
        bool difficulty_enemies_enabled;
        int difficulty_enemy_frequency;
        float difficulty_floor_min_height;
        float difficulty_obstacle_distance_x;
        float difficulty_obstacle_distance_since_previous;
        bool difficulty_obstacles_enabled;
        float difficulty_player_gravity;
        float difficulty_player_velocity_y_min;
        float difficulty_player_velocity_y_max;
        int difficulty_shooters_frequency;
        int difficulty_shooters_max;
        int difficulty_shooters_shot_frequency;
        float difficulty_shooters_shot_speed;
        float difficulty_tunnel_minheight;
        float difficulty_floor_max_height;
        float difficulty_trex_obstacle_max_y_speed;
        int difficulty_wall_variance;
        float difficulty_world_speed_x;
        float difficulty_world_speed_y;

        float distance_since_previous_wall_segment;

        private static float effect_background_speed_x;
        bool effect_ceiling_flash;
        Color effect_ceiling_color;
        Color effect_ceiling_flash_color;
        bool effect_ceiling_visible;
        Color effect_floor_color;
        bool effect_floor_flash;
        Color effect_floor_flash_color;
        bool effect_floor_visible;
        bool effect_enemy_rocket;
        float effect_enemy_rocket_minscale;
        float effect_enemy_rocket_maxscale;
        Color effect_equalizer_color;
        Color effect_equalizer_alt_color;
        float effect_equalizer_height;
        bool effect_equalizer_rainbow;
        bool effect_equalizer_visible;
        /// <summary>
        /// The enemy list and the proxy list are filled to the same length, NUM_ENEMIES, in the
        /// constructor.
        /// </summary>
        readonly System.Collections.Generic.List<Sprite> enemies = new System.Collections.Generic.List<Sprite>(NUM_ENEMIES);
        readonly System.Collections.Generic.List<Sprite> enemyProxies = new System.Collections.Generic.List<Sprite>(NUM_ENEMIES);
        System.Collections.Generic.List<Sprite> enemyRocketSprites;
        System.Collections.Generic.List<Sprite> enemySwingingSprites;
        bool effect_f14_closeup;
        bool effect_f14_flying_outward;
        Sprite extraLife;
        bool effect_foreground_shooter;
        bool effect_giant_flies;
        int effect_giant_flies_max;
        bool effect_giant_flies_with_girls;
        int effect_giant_flies_with_girls_max;
        bool effect_girl_floating;
        bool effect_girl_jetpack;
        int effect_girl_jetpack_count;
        bool effect_girl_sitting;
        bool effect_girl_swinging;
        bool effect_girl_uplift_leftward;
        bool effect_girl_uplift_rightward;
        bool effect_lasershow;
        bool effect_lasershow_alt;
        Color effect_lasershow_alt_color;
        Color effect_lasershow_color;
        bool effect_lightning;
        bool effect_locusts;
        Color effect_locusts_color;
        bool effect_obstacle_lasers;
        Color effect_obstacle_lasers_color;
        float effect_obstacle_lasers_length;
        bool effect_pole_dancers_far;
        bool effect_pole_dancers_foreground;
        bool effect_policecars;
        bool effect_pteranodons;
        bool effect_spotlights;
        Color effect_spotlights_color;
        bool effect_stegosaurus;
        bool effect_trex;

        F14CloseupSprite f14CloseupSprite;
        System.Collections.Generic.List<Sprite> f14Sprites;
        ForegroundShooterSprite foregroundShooterSprite;
        System.Collections.Generic.List<Sprite> foregroundShooterShots;
        System.Collections.Generic.List<Sprite> giantFlySprites;
        System.Collections.Generic.List<Sprite> giantFliesWithGirls;

        GameModeType gameMode;

        // Player variables:
        readonly System.Collections.Generic.List<Sprite> girl_frames = new System.Collections.Generic.List<Sprite>();

        /// <summary>
        /// The player's animated sprite, holding 105 frames: flying, dying, and two 15-frame runs,
        /// up then down.
        /// </summary>
        AnimatedSprite girl;
        int girlSkirtFrameCounter;

        readonly System.Collections.Generic.List<Sprite> guitarIcons = new System.Collections.Generic.List<Sprite>();
        int highScore;
        int highScore_previous;
        TextHelper highScoreLabel;
        InputManager inputManager;

        ScreenFader introFader;

        bool isPaused;
        bool isShowingUpgradeDialog;
        System.Collections.Generic.List<Sprite> jetpackGirlSprites;

        int lastGestureIndexUsed;

        // Laser.
        Sprite laserbeam;

        // Lasershow lasers.
        System.Collections.Generic.List<Sprite> lasershowbeams = new System.Collections.Generic.List<Sprite>();

        /// <summary>
        /// Set from MyGame.StartLevel only when a new game is activated; otherwise it carries over
        /// between activations.
        /// </summary>
        int level; // - the index of the current level.

        bool level_was_announced;

        /// <summary>
        /// A ContentManager separate from the game's main one; its Unload releases only the assets
        /// this manager loaded.
        /// </summary>
        Microsoft.Xna.Framework.Content.ContentManager levelContentManager;
        TextHelper levelLabel;
        TextHelper levelLabel2;
        string levelName;
        Sprite levelTextProxySprite;
        Sprite levelText2ProxySprite;

        System.Collections.Generic.List<Sprite> levelComponents = new System.Collections.Generic.List<Sprite>();

        LightningBoltSprite lightningBolt;

        int lives;
        System.Collections.Generic.List<Sprite> locusts;
        Sprite loadingSprite;

        MeteorSprite meteorSprite;
        double musicBPM;

        readonly System.Collections.Generic.List<Sprite> powerups = new System.Collections.Generic.List<Sprite>(NUM_POWERUPS);
        int extraLifeCountForLevel;

        PauseDialog pauseDialog;
        TextHelper pauseLabel;
        Sprite player;
        bool player_dead;
        bool player_did_take_control;
        TimeSpan player_invincible;
        float playerPositionBaseX;
        Sprite playerShield;
        Sprite playerBoundingBox;
        System.Collections.Generic.List<Sprite> policeCarSprites;

        System.Collections.Generic.List<Sprite> powerupIcons = new System.Collections.Generic.List<Sprite>(NUM_POWERUPS);
        int[] powerupIndices = new int[NUM_POWERUPS];
        System.Collections.Generic.List<TextHelper> powerupLabels = new System.Collections.Generic.List<TextHelper>(NUM_POWERUPS);
        System.Collections.Generic.List<Sprite> puffs = new System.Collections.Generic.List<Sprite>();
        System.Collections.Generic.List<Sprite> pteranodons;
        System.Collections.Generic.List<Sprite> rain = new System.Collections.Generic.List<Sprite>();
        RainSprite rainSprite;
        RocketGirlSprite rocketGirlPiggybackSprite;

        // Terrain
        System.Collections.Generic.List<Sprite> rocks = new System.Collections.Generic.List<Sprite>();
        /// <summary>
        /// Both arrays hold 1280 entries, a size chosen apart from NUM_ROCKS (128).
        /// </summary>
        float[] rocksMinY;
        float[] rocksMaxY;

        int score;
        int scorePrevious;
        TextHelper scoreLabel;

        ScreenFader screenFader;

        readonly System.Collections.Generic.List<Sprite> shooters = new System.Collections.Generic.List<Sprite>(NUM_SHOOTERS);
        readonly System.Collections.Generic.List<Sprite> shrapnels = new System.Collections.Generic.List<Sprite>(NUM_SHRAPNELS);
        System.Collections.Generic.List<Sprite> smokingShrapnels = new System.Collections.Generic.List<Sprite>(NUM_SHRAPNELS);

        SoundEffect soundEffectExplode;
        SoundEffect soundEffectGirlDied;
        SoundEffect soundEffectLaser;
        SoundEffect soundEffectPause;
        SoundEffect soundEffectPowerup;
        SoundEffect soundEffectShot;
        SoundEffect soundEffectThunderClose;
        SoundEffect soundEffectThunderDistant;
        SoundEffect soundEffectTrex;

        System.Collections.Generic.List<Sprite> spritesGirlFloating;
        System.Collections.Generic.List<Sprite> poleDancers;
        AnimatedSprite spriteGirlSitting;
        System.Collections.Generic.List<Sprite> spritesGirlUplift;
        readonly System.Collections.Generic.List<Sprite> stars = new System.Collections.Generic.List<Sprite>(NUM_STARS);
        System.Collections.Generic.List<Sprite> spotlights = new System.Collections.Generic.List<Sprite>(NUM_SPOTLIGHTS);
        System.Collections.Generic.List<Sprite> equalizerBars = new System.Collections.Generic.List<Sprite>();
        System.Collections.Generic.List<Sprite> stegosaurusSprites;
        Sprite target;
        /// <summary>
        /// Counter of update ticks; not advanced in this file.
        /// </summary>
        long tickCounter;

        TimeSpan timeSinceLevelStart;
        TimeSpan timeUntilNextLevel;

        TRexSprite trex;
        bool trexDidAppear;
        Sprite trexProxySprite;

        int tunnelFramesPerSegment;

        UpgradeDialog upgradeDialog;

        VolcanoSprite volcanoSprite;

        Sprite wallProxyTop;
        Sprite wallProxyBottom;

        bool wasJitteringBeforePause;

        public bool DidReachEnding;
        public bool ShouldUpgrade;
        /// <summary>
        /// Backing store for the static WorldSpeed property; nothing in this file assigns it.
        /// </summary>
        static Vector2 _worldSpeed;

        #region Properties

        public static float BackgroundSpeedX { get { return effect_background_speed_x; } }

        /// <summary>
        /// The setter never reads value, so assigning either true or false enables and shows the
        /// sun when it exists, and does nothing when background_sun is null.
        /// </summary>
        bool effect_sun { set { if (background_sun == null) return; background_sun.Enabled = true; background_sun.Visible = true; } }

        Color effect_sun_color { set { background_sun.Color = value; } }

        Vector2 effect_sun_target { set { if (background_sun == null) return; background_sun.TargetPosition = value; } }

        public int HighScore { get { return highScore; } }

        /// <summary>
        /// True only when the girl's minimum frame index equals int.MinValue and she is not dead;
        /// right after construction it is false, because MinFrameIndex is 0.
        /// </summary>
        bool Player1InNormalMode { get { return (girl.MinFrameIndex == int.MinValue) && (!girl.IsDead); } }

        public int Score { get { return score; } }

        public bool IsPaused { get { return isPaused; } }

        public static Vector2 WorldSpeed { get { return _worldSpeed; } }

        #endregion

        /// <summary>
        /// Every sprite is created and added to components here, once per screen instance; pooled
        /// sprites start disabled and invisible, so later code shows them by toggling flags instead
        /// of allocating.
        /// </summary>
        public GameLevelScreen(MyGame game)
            : base(game)
        {
            inputManager = game.InputManager;

            // The player sprite itself is an invisible one-pixel placeholder at mid-height; the
            // visible character is the girl animated sprite.
            player = new Sprite(Game, "pixel_white");
            player.DebugName = "player (invisible)";
            player.Depth = DEPTH_PLAYER;
            player.Position = new Vector2(0, ScreenDimensions.MidY);
            player.Scale = 1;
            player.Visible = false;
            components.Add(player);

            // A white pixel scaled 50 by 75 gives an invisible 50 × 75 box positioned with the
            // player.
            playerBoundingBox = new Sprite(Game, "pixel_white");
            playerBoundingBox.DebugName = "playerBoundingBox";
            playerBoundingBox.Depth = DEPTH_PLAYER;
            playerBoundingBox.Position = new Vector2(0, ScreenDimensions.MidY);
            playerBoundingBox.Rotation = 0;
            playerBoundingBox.ScaleX = 50;
            playerBoundingBox.ScaleY = 75;
            playerBoundingBox.Visible = false;
            components.Add(playerBoundingBox);

            // Pool of 50 lasershow beams, each a white pixel stretched and tinted at use time.
            for (int i = 0; i < NUM_LASERS; i++)
            {
                Sprite laser = new Sprite(Game, "pixel_white");
                laser.DebugName = "laser";
                laser.Depth = DEPTH_LASERSHOW;
                laser.Enabled = false;
                laser.Visible = false;
                lasershowbeams.Add(laser);
                components.Add(laser);
            }

            lightningBolt = new LightningBoltSprite(Game);
            lightningBolt.Depth = DEPTH_LIGHTNING;
            lightningBolt.Enabled = false;
            lightningBolt.Visible = false;
            components.Add(lightningBolt);

            // A black pixel scaled to the screen's width and height covers the whole screen; depth
            // 0.0001 puts it in front of everything but its own message at depth 0.
            loadingSprite = new Sprite(Game, "pixel_white");
            loadingSprite.Color = Color.Black;
            loadingSprite.Depth = 0.0001f;
            loadingSprite.Enabled = false;
            loadingSprite.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            loadingSprite.ScaleX = ScreenDimensions.Width;
            loadingSprite.ScaleY = ScreenDimensions.Height;
            // Drawn with the overlay sprite batch, so it is not placed by the world camera, which
            // Activate sets to zoom 2.
            loadingSprite.SpriteBatch = game.spriteBatchOverlay;
            loadingSprite.Visible = false;
            components.Add(loadingSprite);

            Sprite loadingMessage = new Sprite(Game, "loading_message2_bw");
            loadingMessage.Depth = 0;
            loadingMessage.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            loadingMessage.SpriteBatch = game.spriteBatchOverlay;
            loadingMessage.Scale = 1;
            // The message goes into the overlay's own components, not the screen's list, so it is
            // tied to the loading sprite rather than managed directly here.
            loadingSprite.components.Add(loadingMessage);

            playerShield = new Sprite(Game, "player_shield");
            playerShield.DebugName = "playerShield";
            playerShield.Depth = DEPTH_PLAYER1_SHIELD;
            playerShield.Enabled = false;
            playerShield.RotationVelocity = MathHelper.Pi;
            playerShield.Visible = false;
            components.Add(playerShield);

            // Reset right after creation so the rain starts from its initial state before the
            // first update.
            rainSprite = new RainSprite(Game);
            rainSprite.Depth = DEPTH_RAIN;
            rainSprite.Reset();
            components.Add(rainSprite);

            for (int i = 0; i < NUM_ROCKS; i++)
            {
                SpriteOptimizedForRocks rock = new SpriteOptimizedForRocks(Game, "rock_column");
                rock.DebugName = "rock";
                rock.Enabled = false;
                rock.Visible = false;
                rocks.Add(rock);
                components.Add(rock);
            }
            // Sized independently of the 128 rock sprites; the arrays are only allocated here.
            rocksMinY = new float[1280];
            rocksMaxY = new float[1280];

            for (int i = 0; i < NUM_SPOTLIGHTS; i++)
            {
                SpotlightSprite spotlight = new SpotlightSprite(Game);
                spotlight.DebugName = "spotlight";
                spotlight.Depth = DEPTH_SPOTLIGHTS;
                spotlight.Enabled = false;
                spotlight.Visible = false;
                spotlights.Add(spotlight);
                components.Add(spotlight);
            }

            // Starts fully transparent with alpha falling at -2, so it stays hidden until alpha is
            // raised; ShouldDisableAutomatically is false, so the sprite stays enabled while faded
            // out.
            target = new Sprite(Game, "target_big");
            target.Alpha = 0;
            target.AlphaVelocity = -2;
            target.Depth = DEPTH_PLAYER;
            target.ShouldDisableAutomatically = false;
            target.Scale = 0.5f;
            target.Visible = true;
            components.Add(target);

            // Unlike the target, the beam has ShouldDisableAutomatically set to true; it is 5
            // pixels thick with its length set at use time.
            laserbeam = new Sprite(Game, "pixel_white");
            laserbeam.Depth = DEPTH_PLAYER;
            laserbeam.ShouldDisableAutomatically = true;
            laserbeam.ScaleY = 5;
            laserbeam.Visible = false;
            components.Add(laserbeam);

            board = new Sprite(Game, "pixel_white");
            board.Depth = 0.12f;
            board.Scale = 0.25f;
            components.Add(board);

            // One bar per frequency bin the media player reports: bar i sits at x = i × 5 on the
            // bottom edge and is 4 wide, so bar 2 spans from x = 10, leaving a 1-pixel gap to the
            // next.
            VisualizationData visualizationData = new VisualizationData();
            MediaPlayer.GetVisualizationData(visualizationData);
            for (int i = 0; i < visualizationData.Frequencies.Count; i++)
            {
                Sprite bar = new Sprite(Game, "pixel_white");
                bar.Alpha = 0.7f;
                bar.Color = Color.Gray;
                bar.Depth = DEPTH_EQUALIZER;
                bar.Enabled = true;
                bar.Position = new Vector2(i * 5, ScreenDimensions.Height);
                bar.ScaleX = 4;
                bar.Visible = true;
                equalizerBars.Add(bar);
                components.Add(bar);
            }

            girl = new AnimatedSprite(Game);
            girl.DebugName = "girl";
            girl.Depth = DEPTH_PLAYER;
            // The frame name is the number i / 2 + 1 padded to four digits; integer division runs
            // i = 30 to 16, 29 and 28 to 15, down to 2 to 2 and 1 to 1. This yields indices 0 to
            // 29 with most frames doubled.
            for (int i = 30; i >= 1; i--)
                girl.AddFrame("rocketgirl_" + (i / 2 + 1).ToString("D4"));
            // The 45 died frames land at indices 30 to 74, matching GIRL_FRAMES_DIED_START and
            // GIRL_FRAMES_DIED_END.
            for (int i = 1; i <= 45; i++)
                girl.AddFrame("rocketgirl_died_" + i.ToString("D4"));
            // Frames 1 to 15 up (indices 75 to 89) and then 15 to 1 down (90 to 104) make a
            // back-and-forth run starting at GIRL_FRAMES_BLOWING_START.
            for (int i = 1; i <= 15; i++)
                girl.AddFrame("rocketgirl_" + i.ToString("D4"));
            for (int i = 15; i >= 1; i--)
                girl.AddFrame("rocketgirl_" + i.ToString("D4"));
            // Allows the whole strip: 30 + 45 + 15 + 15 = 105 frames, so the last index is 104.
            girl.MinFrameIndex = 0;
            girl.MaxFrameIndex = 104;
            components.Add(girl);

            for (int i = 0; i < NUM_ENEMIES; i++)
            {
                EnemySprite enemy = new EnemySprite(Game);
                enemy.DebugName = "enemy";
                enemy.Enabled = false;
                enemy.Visible = false;
                components.Add(enemy);
                enemies.Add(enemy);
            }

            for (int i = 0; i < NUM_ENEMIES; i++)
            {
                Sprite enemyProxy = new Sprite(Game, null);
                enemyProxy.Depth = DEPTH_ENEMIES;
                enemyProxy.Enabled = false;
                enemyProxy.Visible = false;
                components.Add(enemyProxy);
                enemyProxies.Add(enemyProxy);
            }

            for (int i = 0; i < NUM_PUFFS; i++)
            {
                Sprite puff = new Sprite(Game, "puff");
                // A random offset in [0, 0.001) gives overlapping puffs distinct depths between
                // 0.095 and 0.096, below the shield layer at 0.096.
                puff.Depth = DEPTH_PUFFS + (float)Randomizer.Instance.NextDouble() * 0.001f;
                puff.Enabled = false;
                puff.Visible = false;
                puffs.Add(puff);
                components.Add(puff);
            }

            for (int i = 0; i < NUM_SHRAPNELS; i++)
            {
                Sprite shrapnel = new Sprite(Game, "pixel_white");
                // Same jitter for shrapnel, keeping each piece between 0.40 and 0.401, in front of
                // DEPTH_ENEMY_REAR at 0.45.
                shrapnel.Depth = DEPTH_SHRAPNEL + (float)Randomizer.Instance.NextDouble() * 0.001f;
                shrapnel.Enabled = false;
                shrapnel.Visible = false;
                shrapnels.Add(shrapnel);
                components.Add(shrapnel);
            }

            for (int i = 0; i < NUM_SHRAPNELS; i++)
            {
                Sprite smokingShrapnel = new Sprite(Game, "pixel_white");
                smokingShrapnel.Depth = DEPTH_SHRAPNEL + (float)Randomizer.Instance.NextDouble() * 0.001f;
                smokingShrapnel.Enabled = false;
                smokingShrapnel.Visible = false;
                smokingShrapnels.Add(smokingShrapnel);
                components.Add(smokingShrapnel);
            }

            for (int i = 0; i < NUM_STARS; i++)
            {
                Sprite star = new Sprite(Game, "star");
                star.Depth = DEPTH_STARS;
                star.Enabled = false;
                star.Visible = false;
                components.Add(star);
                stars.Add(star);
            }

            levelTextProxySprite = new Sprite(Game, "pixel_white");
            levelTextProxySprite.Enabled = false;
            levelTextProxySprite.Visible = false;
            components.Add(levelTextProxySprite);

            levelText2ProxySprite = new Sprite(Game, "pixel_white");
            levelText2ProxySprite.Enabled = false;
            levelText2ProxySprite.Visible = false;
            components.Add(levelText2ProxySprite);

            levelContentManager = new ContentManager(Game.Services);
            levelContentManager.RootDirectory = "Content";

            // One icon per possible life, up to 15; Activate shows only the first lives of them.
            for (int i = 0; i < NUM_MAXIMUM_LIVES; i++)
            {
                Sprite guitarIcon = new Sprite(Game, "guitar_icon");
                guitarIcon.SpriteBatch = game.spriteBatchOverlay;
                guitarIcon.Depth = DEPTH_LABELS;
                guitarIcons.Add(guitarIcon);
                components.Add(guitarIcon);
            }

            wallProxyTop = new Sprite(Game, null);
            wallProxyTop.Enabled = false;
            wallProxyTop.Visible = false;
            components.Add(wallProxyTop);

            wallProxyBottom = new Sprite(Game, null);
            wallProxyBottom.Enabled = false;
            wallProxyBottom.Visible = false;
            components.Add(wallProxyBottom);

            for (int i = 0; i < NUM_SHOOTERS; i++)
            {
                ShooterSprite shooter = new ShooterSprite(Game);
                shooter.Depth = DEPTH_ENEMIES;
                shooter.Enabled = false;
                shooter.Visible = false;
                shooters.Add(shooter);
                components.Add(shooter);
            }

            screenFader = new ScreenFader(Game);
            components.Add(screenFader);

            pauseDialog = new PauseDialog(game);
            pauseDialog.Depth = DEPTH_PAUSE_DIALOG;
            pauseDialog.SpriteBatch = game.spriteBatchOverlay;
            components.Add(pauseDialog);

            upgradeDialog = new UpgradeDialog(game);
            upgradeDialog.Depth = DEPTH_PAUSE_DIALOG;
            components.Add(upgradeDialog);

            // A second fader separate from screenFader, at depth 0.201, so it layers behind the
            // player and labels but in front of enemies and background.
            introFader = new ScreenFader(Game);
            introFader.Depth = DEPTH_INTROFADER;
            components.Add(introFader);

            extraLife = new Sprite(Game, "1up");
            extraLife.Depth = DEPTH_ENEMIES;
            components.Add(extraLife);
        }

        /// <summary>
        /// With isNewGame false, level, lives and score keep their current values, so moving on to
        /// the next level preserves progress.
        /// </summary>
        public void Activate(bool isNewGame)
        {
            if (isNewGame)
            {
                level = MyGame.StartLevel;
                lives = NUM_INITIAL_LIVES;
                score = 0;
            }
            Activate();
        }

        public void Activate()
        {
            // The loading overlay is shown first and stays up until Activate_PostDraw hides it,
            // covering the setup that follows.
            loadingSprite.Enabled = true;
            loadingSprite.Visible = true;
            gameMode = GameModeType.Activating;
            // Cleared here; nothing in this file sets it again before Activate_PostDraw.
            didDraw = false;

            Enabled = true;
            Visible = true;

            girl.Reset();
            girl.Enabled = true;
            girl.Visible = true;

            board.Reset();
            board.Enabled = true;
            board.Visible = true;

            // Icons sit 20 pixels apart from x = 139 at y = 102; with 5 lives, icons 0 to 4 show
            // at x = 139 to 219 and icons 5 to 14 are hidden. Any fade in progress is cancelled
            // and alpha is restored to 1.
            for (int i = 0; i < NUM_MAXIMUM_LIVES; i++)
            {
                guitarIcons[i].Alpha = 1;
                guitarIcons[i].AlphaVelocity = 0;
                guitarIcons[i].CancelFade();
                guitarIcons[i].Enabled = true;
                guitarIcons[i].Position = new Vector2(139 + i * 20, 102);
                guitarIcons[i].Velocity = Vector2.Zero;
                guitarIcons[i].Visible = i < lives;
            }

            extraLife.Enabled = false;
            extraLife.Visible = false;

            // Each pool is hidden but kept, so sprites from the previous level cannot linger on
            // screen; foreach casts each item to the declared element type.
            foreach (AnimatedSprite powerup in powerups)
            {
                powerup.Enabled = false;
                powerup.Visible = false;
            }
            foreach (Sprite enemyProxy in enemyProxies)
            {
                enemyProxy.Enabled = false;
                enemyProxy.Visible = false;
            }
            foreach (AnimatedSprite shooter in shooters)
            {
                shooter.Enabled = false;
                shooter.Visible = false;
            }
            foreach (Sprite star in stars)
            {
                star.Enabled = false;
                star.Visible = false;
            }
            foreach (AnimatedSprite enemy in enemies)
            {
                enemy.Enabled = false;
                enemy.Visible = false;
            }
            foreach (Sprite shrapnel in shrapnels)
            {
                shrapnel.Enabled = false;
                shrapnel.Visible = false;
            }

            trex = null;

            MediaPlayer.Volume = 0.8f;
            MediaPlayer.IsRepeating = false;
            // Stop is called only when the game owns the media player, leaving the user's own
            // music playing otherwise.
            if (MediaPlayer.GameHasControl)
                MediaPlayer.Stop();

            screenFader.FadeOut(0.5f);
            introFader.FadeOut(2);

            inputManager.Reset();
            pauseDialog.Reset();
            pauseLabel.FontText = "";
            isShowingUpgradeDialog = false;
            upgradeDialog.Reset();

            // The high score shown is always the entry at index 0, regardless of the current
            // level.
            highScore = HighScoreData.LoadHighScores().HighScoreForLevel[0];

            DidReachEnding = false;
            ShouldUpgrade = false;
            // int.MinValue is a value no real score reaches, so these stored previous values
            // differ from the first actual values compared against them.
            highScore_previous = int.MinValue;
            levelTextProxySprite.Enabled = false;
            scorePrevious = int.MinValue;
            // Called with false so the screen starts unpaused, whatever pause state it had when it
            // was last left.
            setPauseState(false);
            didShowTrialWall = false;

            // The camera is re-centred, zoomed to 2 and has jitter turned off, so effects from a
            // previous level do not carry over.
            MyGame.GlobalCamera2D.Pos = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            MyGame.GlobalCamera2D.Zoom = 2;
            MyGame.GlobalCamera2D.JitterEnabled = false;
        }

        /// <summary>
        /// Level setup runs before life setup, and only then is the loading overlay removed and the
        /// mode set to Playing, so the player never sees a half-built level.
        /// </summary>
        private void Activate_PostDraw()
        {
            startLevel();
            startLife();
            loadingSprite.Enabled = false;
            loadingSprite.Visible = false;
            gameMode = GameModeType.Playing;
        }
    }
}
