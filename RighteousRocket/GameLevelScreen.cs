/*
 * Runs the play screen as a drawable game component: the girl sprite rides a rocket through a
 * scrolling tunnel of rock columns while squares, shooters and, in level 2, a T-Rex boss come in
 * from fixed-size sprite pools. The constructor builds every pool and adds each sprite to one
 * components list. Initialize and LoadContent load them, and Activate resets the run and shows a
 * loading overlay; the first Update after a Draw then calls startLevel and startLife. Each Update
 * in Playing mode first runs a per-level timeline keyed to the music's play position, which sets
 * difficulty_ and effect_ fields. The rest of the frame reads those fields to spawn, move, collide
 * and recolour sprites. Sprites are taken with nextSpriteFromArray and go back to their pool by
 * being disabled, and Deactivate saves the high score and leaves DidReachEnding or ShouldUpgrade
 * for the owner to read.
 */
using Rocketgirl;
namespace RighteousRocket
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using System.Threading;

    /// <summary>
    /// As a DrawableGameComponent the screen gets Update calls only while Enabled is true and Draw
    /// calls only while Visible is true; Activate turns both on and Deactivate turns both off, and
    /// that is how the screen starts and ends a run.
    /// </summary>
    public class GameLevelScreen : DrawableGameComponent
    {
        #region CONFIG

        /// <summary>
        /// The start level.
        /// </summary>
        private static int CONFIG_START_LEVEL = 1;

        /// <summary>
        /// The number of initial lives.
        /// </summary>
        private static int NUM_INITIAL_LIVES = 5;

        /// <summary>
        /// The maximum number of lives.
        /// </summary>
        private static int NUM_MAXIMUM_LIVES = 15;

        /// <summary>
        /// Strength the level 2 T-Rex starts with when startLevel builds it.
        /// </summary>
        private static float BOSS_MAX_STRENGTH = 400;

        /// <summary>
        /// Multiplies the world speed for the mountain layer, both in the spacing counter and in
        /// each mountain's velocity. At a world speed of -800 px/s the layer covers 640 px/s,
        /// before the random 1 to 1.5 speed factor each mountain gets.
        /// </summary>
        private static float BACKGROUND_SPEED_MULTIPLIER_MID = 0.8F;

        /// <summary>
        /// Public layer depths let the pause and upgrade dialogs share this depth scheme. The
        /// constants put backgrounds near 1 (sky 0.95), the player at 0.1 and overlays and labels
        /// near 0.05, so a new layer should be slotted between the neighbours it must draw between.
        /// </summary>
        public static float DEPTH_PAUSE_DIALOG = 0.04F;

        public static float DEPTH_PAUSE_LABEL = 0.05F;

        /// <summary>
        /// Beams from both laser shows and the obstacle lasers share this one depth.
        /// </summary>
        private static float DEPTH_LASERSHOW = 0.06F;

        private static float DEPTH_SPOTLIGHTS = 0.065F;

        /// <summary>
        /// Locust swarm layer, just behind the laser show.
        /// </summary>
        private static float DEPTH_LOCUSTS = 0.07F;

        /// <summary>
        /// Floating, uplifted and swinging girls, pteranodons, police cars and the foreground
        /// shooter use this depth or a value a hair off it.
        /// </summary>
        private static float DEPTH_FOREGROUND = 0.075F;

        /// <summary>
        /// Depth for the swinging enemies; equal to DEPTH_RAIN, whose drops add up to 0.001 of
        /// jitter.
        /// </summary>
        private static float DEPTH_GIRL_SWINGING = 0.08F;

        /// <summary>
        /// Base depth of each raindrop; the constructor adds a random 0 to 0.001 so drops get
        /// distinct depths.
        /// </summary>
        private static float DEPTH_RAIN = 0.08F;

        /// <summary>
        /// Depth of the single lightning bolt sprite.
        /// </summary>
        private static float DEPTH_LIGHTNING = 0.091F;

        /// <summary>
        /// Base depth for smoke puffs, with the same random 0 to 0.001 added per puff.
        /// </summary>
        private static float DEPTH_PUFFS = 0.095F;

        /// <summary>
        /// The shield that shows during the 3 s of invincibility after each new life.
        /// </summary>
        private static float DEPTH_PLAYER1_SHIELD = 0.096F;

        /// <summary>
        /// Shared by the invisible player, its bounding box, the girl, the target and the
        /// laserbeam.
        /// </summary>
        private static float DEPTH_PLAYER = 0.1F;

        public static float DEPTH_PLAYER2_LEFTSIDE = 0.101F;

        public static float DEPTH_PLAYER2_RIGHTSIDE = 0.099F;

        public static float DEPTH_PLAYER2_GUITAR = 0.096F;

        public static float DEPTH_PLAYER2_ARM = 0.095F;

        /// <summary>
        /// Depth of every bullet created in the constructor.
        /// </summary>
        private static float DEPTH_BULLETS = 0.2F;

        /// <summary>
        /// Depth given to the intro fader created in the constructor.
        /// </summary>
        private static float DEPTH_INTROFADER = 0.201F;

        /// <summary>
        /// Depth of the T-Rex sprite.
        /// </summary>
        private static float DEPTH_TREX = 0.209F;

        /// <summary>
        /// Base depth for enemies, proxies and shooters; spawned squares add a random offset of up
        /// to ±0.09 around it.
        /// </summary>
        public static float DEPTH_ENEMIES = 0.25F;

        /// <summary>
        /// Base depth for rock columns; each wall segment adds up to ±0.09 at random.
        /// </summary>
        private static float DEPTH_WALLS = 0.35F;

        /// <summary>
        /// Base depth for both shrapnel pools, jittered by up to 0.001 per sprite.
        /// </summary>
        private static float DEPTH_SHRAPNEL = 0.4F;

        /// <summary>
        /// Used for the guitar life icons, boss bar, boss icon and the level, score and high-score
        /// labels.
        /// </summary>
        public static float DEPTH_LABELS = 0.055F;

        private static float DEPTH_POWERUPLABELS = 0.06F;

        /// <summary>
        /// Depth of the star sprites.
        /// </summary>
        private static float DEPTH_STARS = 0.9F;

        /// <summary>
        /// Depth of the equalizer bars, in front of the mountains and sky.
        /// </summary>
        private static float DEPTH_EQUALIZER = 0.94F;

        /// <summary>
        /// Mountain layer; each mountain subtracts up to 0.00015 according to its speed factor, and
        /// background-side floaters use this value plus 0.001.
        /// </summary>
        private static float DEPTH_BACKGROUND_MID = 0.945F;

        /// <summary>
        /// The sun's depth, between the mountains and the clouds.
        /// </summary>
        private static float DEPTH_BACKGROUND_REAR = 0.946F;

        /// <summary>
        /// Cloud depth handed to the sky sprite, just in front of the sky itself.
        /// </summary>
        private static float DEPTH_CLOUDS = 0.947F;

        /// <summary>
        /// The sky, the rearmost layer.
        /// </summary>
        private static float DEPTH_BACKGROUND = 0.950F;

        /// <summary>
        /// Upper bound for getGestureIndexForLevel's random pick: Next(1, GIRL_NUM_GESTURES + 1)
        /// returns 1 through 9, the same values as its nine-entry lookup table.
        /// </summary>
        public static int GIRL_NUM_GESTURES = 9;

        /// <summary>
        /// First frame of the 30-frame loop made of frames 75-104; the skirt counter adds an offset
        /// of 0 to 29 to this value.
        /// </summary>
        private static int GIRL_FRAMES_BLOWING_START = 75;

        /// <summary>
        /// First frame of the 45 died frames (30 to 74); a fatal collision sets FrameIndex here and
        /// plays forward at 0.5 frames per tick.
        /// </summary>
        private static int GIRL_FRAMES_DIED_START = 30;

        /// <summary>
        /// Last died frame; the dead branch stops the animation here, and reaching it from 30 at
        /// 0.5 per tick takes 88 ticks.
        /// </summary>
        private static int GIRL_FRAMES_DIED_END = 74;

        /// <summary>
        /// Resting x that the player is pulled toward each tick. The value is computed once, when
        /// the class is first initialized, so later changes to ScreenDimensions.MinX are not picked
        /// up. Level 2 moves the resting x to MinX + 800 while the T-Rex is on screen.
        /// </summary>
        private static float PLAYER_POSITION_BASE_X_DEFAULT = ScreenDimensions.MinX + 250;

        /// <summary>
        /// Minus 8 degrees in radians (about -0.1396). It is added to the girl's rotation to get
        /// the direction in which the target marker is placed.
        /// </summary>
        private static float ROCKETGIRL_ROCKET_ROTATION_OFFSET = -(float) (Math.PI * 8 / 180);

        /// <summary>
        /// Smoke offset from the girl's position; in Playing the y part also gets -sin(rotation) *
        /// 100, so smoke follows the tilt.
        /// </summary>
        private static int ROCKETGIRL_SMOKE_OFFSET_X = -68;

        /// <summary>
        /// Vertical part of that smoke offset.
        /// </summary>
        private static int ROCKETGIRL_SMOKE_OFFSET_Y = 38;

        /// <summary>
        /// Only the length of (500, 0) is used: Update scales it by a random 0.1 to 1, so the
        /// target lands 50 to 500 px out along the rocket's aim.
        /// </summary>
        private static int ROCKETGIRL_TARGET_OFFSET_X = 500;

        /// <summary>
        /// Zero, so the target offset length comes from the x part alone.
        /// </summary>
        private static int ROCKETGIRL_TARGET_OFFSET_Y = 0;
        
        /// <summary>
        /// Pool sizes are fixed. Each list is filled once, in the constructor or in startLevel, and
        /// never grows; once every member is enabled, nextSpriteFromArray returns null and that
        /// spawn is skipped for the tick.
        /// </summary>
        private static int NUM_BULLETS = 200;

        /// <summary>
        /// Size of both the enemy pool and the proxy pool, so every spawned square, shot and
        /// obstacle competes for these 100 slots.
        /// </summary>
        private static int NUM_ENEMIES = 100;

        /// <summary>
        /// Number of floating-girl sprites that startLevel builds for level 1.
        /// </summary>
        private static int NUM_GIRLS_FLOATING = 5;

        /// <summary>
        /// Shared by the on-beat laser show, the half-beat show and the obstacle lasers; each burst
        /// asks for five beams.
        /// </summary>
        private static int NUM_LASERS = 50;

        /// <summary>
        /// Locust pool built per level 1; the spawner asks for three per tick while the swarm is
        /// on.
        /// </summary>
        private static int NUM_LOCUSTS = 300;

        /// <summary>
        /// Puff pool shared by jetpack smoke, explosions, smoking shrapnel and the level-complete
        /// exhaust.
        /// </summary>
        private static int NUM_PUFFS = 200;

        /// <summary>
        /// Capacity hint for the powerups list only.
        /// </summary>
        private static int NUM_POWERUPS = 3;

        /// <summary>
        /// Also the numerator of the per-tick drop count NUM_RAIN / effect_rain_frequency, using
        /// integer division: a frequency of 80 gives 6 drops per tick, and 5 gives 100.
        /// </summary>
        private static int NUM_RAIN = 500;

        /// <summary>
        /// Rock columns for floor and ceiling; a wall segment takes one rock per visible wall,
        /// about every other tick at -800 px/s, so this pool limits how much wall can be on screen.
        /// </summary>
        private static int NUM_ROCKS = 128;

        /// <summary>
        /// Level 2 claims one of these two for the T-Rex at level start, leaving one for the normal
        /// spawner.
        /// </summary>
        private static int NUM_SHOOTERS = 2;

        /// <summary>
        /// Size of both shrapnel pools; explode2 asks for 200 pieces but can receive at most 50.
        /// </summary>
        private static int NUM_SHRAPNELS = 50;

        /// <summary>
        /// Three spotlight sprites; the spawner searches them for a disabled one.
        /// </summary>
        private static int NUM_SPOTLIGHTS = 3;

        /// <summary>
        /// Number of star sprites created in the constructor.
        /// </summary>
        private static int NUM_STARS = 50;

        /// <summary>
        /// Shown in the pause label during LevelComplete; Update compares against it so the text is
        /// assigned only once.
        /// </summary>
        private static string STRING_LEVEL_COMPLETE = "LEVEL COMPLETE";

        /// <summary>
        /// Title passed to the pause dialog; the two items below are index 0 and index 1, and
        /// Update treats index 1 as quit.
        /// </summary>
        private static string STRING_PAUSE_TITLE = "PAUSED";

        private static string STRING_PAUSE_ITEM0 = "Resume";

        private static string STRING_PAUSE_ITEM1 = "Quit";

        /// <summary>
        /// The length of segments in pixels. Tweak this for performance.
        /// </summary>
        private static int WALL_SEGMENT_WIDTH = 2;

        #endregion

        #region game mode

        /// <summary>
        /// The various game modes.
        /// </summary>
        private enum GameModeType
        {
            /// <summary>
            /// The only mode that runs the level timeline, spawning, steering and collisions.
            /// </summary>
            Playing,
            /// <summary>
            /// Set by Activate; Update returns at once until a Draw has happened, then builds the
            /// level and switches to Playing.
            /// </summary>
            Activating,
            StartLife,
            /// <summary>
            /// Entered when the level's time passes its end point. The girl flies off to the right
            /// and Deactivate runs once she is 1600 px past the right edge.
            /// </summary>
            LevelComplete,
            Died,
            /// <summary>
            /// Entered when startLife finds no lives left. After a 3 s delay a fresh button press
            /// deactivates the screen, and the music fades out meanwhile.
            /// </summary>
            GameOver,
            /// <summary>
            /// Set by GameOverEnd; after its 3 s timer runs out, DidReachEnding is set and the
            /// screen deactivates.
            /// </summary>
            TheEnd
        }

        #endregion

        #region bullets and hitting

        /// <summary>
        /// Player shot pool with two frames each; the collision code treats FrameIndex 1 as a shot
        /// that keeps flying after a hit and frame 0 as one that is consumed.
        /// </summary>
        private readonly List<Sprite> bullets = new List<Sprite>(NUM_BULLETS);

        private Dictionary<Sprite, AnimatedSprite> bulletsHitSprite = new Dictionary<Sprite, AnimatedSprite>();

        /// <summary>
        /// Every sprite the screen owns, in update and draw order. Update updates each enabled one,
        /// and Draw calls Draw on all of them. Level-specific sprites are appended by startLevel
        /// and removed again through levelComponents.
        /// </summary>
        private List<Sprite> components = new List<Sprite>();

        /// <summary>
        /// Sprites whose Initialize is deferred, keyed by level number. InitializeInBackground
        /// fills the lists, and StartLevelBackgroundTask initializes and empties them.
        /// </summary>
        private Dictionary<int, List<Sprite>> componentsToBackgroundInitialize = new Dictionary<int, List<Sprite>>();

        /// <summary>
        /// One pool for squares, black obstacles, T-Rex projectiles and shooter shots. FrameIndex 0
        /// marks a square and 4 a shot. IsBumper marks shots, which push the player, as opposed to
        /// obstacles, which kill.
        /// </summary>
        private readonly List<Sprite> enemies = new List<Sprite>(NUM_ENEMIES);

        /// <summary>
        /// Invisible steering points: each tick a shooter's velocity is pulled toward its proxy, so
        /// moving the proxy moves the shooter.
        /// </summary>
        private readonly List<Sprite> enemyProxies = new List<Sprite>(NUM_ENEMIES);

        /// <summary>
        /// One bar per frequency band reported by MediaPlayer, in band order from left to right.
        /// </summary>
        private List<Sprite> equalizerBars = new List<Sprite>();

        private readonly List<Sprite> girl_frames = new List<Sprite>();

        /// <summary>
        /// One icon per possible life up to NUM_MAXIMUM_LIVES; the first lives entries are shown,
        /// and the icon at index lives slides off when startLife spends one.
        /// </summary>
        private readonly List<Sprite> guitarIcons = new List<Sprite>();

        /// <summary>
        /// Stretched white pixels used as beams; all three laser effects draw from this one pool of
        /// 50.
        /// </summary>
        private List<Sprite> lasershowbeams = new List<Sprite>();

        /// <summary>
        /// Sprites that startLevel initialized through levelContentManager; the next startLevel
        /// removes them from components before unloading that manager.
        /// </summary>
        private List<Sprite> levelComponents = new List<Sprite>();

        private readonly List<Sprite> powerups = new List<Sprite>(NUM_POWERUPS);

        private List<Sprite> powerupIcons = new List<Sprite>(3);

        private int[] powerupIndices = new int[3];

        /// <summary>
        /// Three labels created in LoadContent and drawn every frame; they start hidden.
        /// </summary>
        private List<TextHelper> powerupLabels = new List<TextHelper>(3);

        /// <summary>
        /// Smoke puff pool; each puff fades over a random 1 to 3 s while growing.
        /// </summary>
        private List<Sprite> puffs = new List<Sprite>();

        /// <summary>
        /// Raindrop pool; the drops are stretched pixels rotated to the rain angle.
        /// </summary>
        private List<Sprite> rain = new List<Sprite>();

        /// <summary>
        /// Rock columns that form the floor and ceiling. Their positions also feed rocksMinY and
        /// rocksMaxY, and they kill the player and shooters on contact.
        /// </summary>
        private List<Sprite> rocks = new List<Sprite>();

        /// <summary>
        /// Two shooters; their ProxySprite fields point into enemyProxies.
        /// </summary>
        private readonly List<Sprite> shooters = new List<Sprite>(NUM_SHOOTERS);

        /// <summary>
        /// Gold and coloured debris from explode, explode2 and the shot trails.
        /// </summary>
        private readonly List<Sprite> shrapnels = new List<Sprite>(NUM_SHRAPNELS);

        /// <summary>
        /// Debris from explodeWithSmoke; each enabled piece emits one puff per tick in Update.
        /// </summary>
        private List<Sprite> smokingShrapnels = new List<Sprite>(NUM_SHRAPNELS);

        /// <summary>
        /// Each entry is a SpotlightSprite, and Update casts to that type when iterating.
        /// </summary>
        private List<Sprite> spotlights = new List<Sprite>(NUM_SPOTLIGHTS);

        private readonly List<Sprite> stars = new List<Sprite>(NUM_STARS);

        #endregion

        #region animations

        /// <summary>
        /// The enemy frame index square.
        /// </summary>
        private const int ENEMY_FRAME_INDEX_SQUARE = 0;

        /// <summary>
        /// The enemy frame index triangle.
        /// </summary>
        private const int ENEMY_FRAME_INDEX_TRIANGLE = 1;

        /// <summary>
        /// The enemy frame index circle.
        /// </summary>
        private const int ENEMY_FRAME_INDEX_CIRCLE = 2;

        /// <summary>
        /// The enemy frame index arrow.
        /// </summary>
        private const int ENEMY_FRAME_INDEX_ARROW = 3;

        /// <summary>
        /// The enemy frame index quarter note.
        /// </summary>
        private const int ENEMY_FRAME_INDEX_QUARTERNOTE = 4;

        #endregion

        #region loading screen

        /// <summary>
        /// The loading percent complete.
        /// </summary>
        public static int LoadingPercentComplete;

        /// <summary>
        /// The loading item.
        /// </summary>
        public static string LoadingItem;

        #endregion

        #region background stuff

        /// <summary>
        /// The background_sky.
        /// </summary>
        private SkySprite background_sky;

        /// <summary>
        /// The background_mountain_distance.
        /// </summary>
        private float background_mountain_distance;

        /// <summary>
        /// The background_mountains.
        /// </summary>
        private List<Sprite> background_mountains;

        /// <summary>
        /// The background_sun.
        /// </summary>
        private SunSprite background_sun;

        #endregion

        #region audio: background music & sound effects

        /// <summary>
        /// The backgroundMusic.
        /// </summary>
        private Song backgroundMusic;

        /// <summary>
        /// The soundEffectExplode.
        /// </summary>
        private SoundEffect soundEffectExplode;

        /// <summary>
        /// The soundEffectGirlDied.
        /// </summary>
        private SoundEffect soundEffectGirlDied;

        /// <summary>
        /// The soundEffectLaser.
        /// </summary>
        private SoundEffect soundEffectLaser;

        /// <summary>
        /// The soundEffectPause.
        /// </summary>
        private SoundEffect soundEffectPause;

        /// <summary>
        /// The soundEffectPowerup.
        /// </summary>
        private SoundEffect soundEffectPowerup;

        /// <summary>
        /// The soundEffectShot.
        /// </summary>
        private SoundEffect soundEffectShot;

        /// <summary>
        /// The soundEffectThunderClose.
        /// </summary>
        private SoundEffect soundEffectThunderClose;

        /// <summary>
        /// The soundEffectThunderDistant.
        /// </summary>
        private SoundEffect soundEffectThunderDistant;

        /// <summary>
        /// The soundEffectTrex.
        /// </summary>
        private SoundEffect soundEffectTrex;

        #endregion

        #region difficulty and effects

        /// <summary>
        /// Set by Draw. While Activating, Update waits for it, so the black loading overlay is
        /// drawn at least once before startLevel's loading blocks the loop.
        /// </summary>
        private bool didDraw;

        /// <summary>
        /// Makes Initialize run its body only once, however often it is called.
        /// </summary>
        private bool didInitialize;

        /// <summary>
        /// Makes the first foreground shooter appear at a fixed spot (mid-screen, 150 px above the
        /// bottom) before later ones are placed at random.
        /// </summary>
        private bool didShowFirstForegroundShooter;

        /// <summary>
        /// Makes the first mountain of a level use the tallest scale instead of a random one.
        /// </summary>
        private bool didShowFirstMountain;

        /// <summary>
        /// 1 for one player and 1.5 otherwise. Spawn and shot frequencies are divided by it, so an
        /// enemy frequency of 75 becomes a one-in-50 draw with two players.
        /// </summary>
        private float difficultyMultiplier;

        /// <summary>
        /// How many of the four listed colours enemies and shooter shots pick from; Next(n) yields
        /// 0 to n-1.
        /// </summary>
        private int difficulty_num_colors;

        /// <summary>
        /// Gates the random square spawner inside the wall section; startLevel turns it off after
        /// ResetLevel turns it on.
        /// </summary>
        private bool difficulty_enemies_enabled;

        /// <summary>
        /// Odds for the random square spawner, divided by difficultyMultiplier before the draw.
        /// </summary>
        private int difficulty_enemy_frequency;

        private float difficulty_floor_min_height;

        /// <summary>
        /// Scroll distance between black obstacle squares; 1500 at -800 px/s means one about every
        /// 1.9 s.
        /// </summary>
        private float difficulty_obstacle_distance_x;

        /// <summary>
        /// Scrolled distance since the last obstacle. Obstacle mode and the roaring T-Rex both add
        /// to it and both reset it, so with both active it fills twice as fast.
        /// </summary>
        private float difficulty_obstacle_distance_since_previous;

        /// <summary>
        /// Turns on the timed black obstacle squares.
        /// </summary>
        private bool difficulty_obstacles_enabled;

        /// <summary>
        /// Added to the player's y velocity each tick once the player has taken control, scaled by
        /// frameRateScale. It is also the downward pull on smoking shrapnel.
        /// </summary>
        private float difficulty_player_gravity;

        /// <summary>
        /// Lower clamp for the player's y velocity (upward speed limit), applied after thrust and
        /// again after gravity.
        /// </summary>
        private float difficulty_player_velocity_y_min;

        /// <summary>
        /// Upper clamp for the player's y velocity (falling speed limit).
        /// </summary>
        private float difficulty_player_velocity_y_max;

        /// <summary>
        /// Base odds for spawning a shooter; they are divided by difficultyMultiplier and by 5 more
        /// while none is visible.
        /// </summary>
        private int difficulty_shooters_frequency;

        /// <summary>
        /// Target number of shooters. Spawning stops at this count, and living shooters above it
        /// can be struck by lightning at one chance in 120 per tick, which is how lowering it to 0
        /// clears them.
        /// </summary>
        private int difficulty_shooters_max;

        /// <summary>
        /// Odds per tick that a visible shooter fires, divided by difficultyMultiplier.
        /// </summary>
        private int difficulty_shooters_shot_frequency;

        /// <summary>
        /// Speed in px/s given to every shooter shot after its direction is normalized.
        /// </summary>
        private float difficulty_shooters_shot_speed;

        /// <summary>
        /// Smallest allowed gap between the ceiling and floor proxies; the ceiling is pushed up
        /// when the gap gets smaller.
        /// </summary>
        private float difficulty_tunnel_minheight;

        /// <summary>
        /// Smallest y, that is the highest point, the floor proxy may reach; the floor is kept
        /// between this and MaxY.
        /// </summary>
        private float difficulty_floor_max_height;

        /// <summary>
        /// Odds for choosing a new floor and ceiling target when a wall segment is laid.
        /// </summary>
        private int difficulty_wall_variance;

        /// <summary>
        /// Horizontal scroll speed in px/s, negative for leftward. Most spawned sprites take it as
        /// their x velocity, and the wall and obstacle distance counters advance by its magnitude.
        /// </summary>
        private float difficulty_world_speed_x;

        /// <summary>
        /// Vertical world speed; it is added to the player's gravity term and to several spawned
        /// sprites' velocities.
        /// </summary>
        private float difficulty_world_speed_y;

        /// <summary>
        /// Scrolled distance since the last wall segment; a segment is laid once it reaches
        /// WALL_SEGMENT_WIDTH.
        /// </summary>
        private float distance_since_previous_wall_segment;

        /// <summary>
        /// Colour applied to every enabled mountain each tick, not only to new ones.
        /// </summary>
        private Color effect_background_mid_color;

        /// <summary>
        /// Base x velocity for newly spawned mountains, before the 0.8 multiplier and the random
        /// speed factor.
        /// </summary>
        private float effect_background_speed_x;

        /// <summary>
        /// When set, rocks above MidY take effect_ceiling_flash_color during each beat window.
        /// </summary>
        private bool effect_ceiling_flash;

        private Color effect_ceiling_color;

        private Color effect_ceiling_flash_color;

        /// <summary>
        /// Copied into wallProxyTop.Enabled each tick, which turns ceiling rock spawning on and
        /// off.
        /// </summary>
        private bool effect_ceiling_visible;

        private Color effect_floor_color;

        /// <summary>
        /// When set, rocks below MidY take effect_floor_flash_color during each beat window.
        /// </summary>
        private bool effect_floor_flash;

        private Color effect_floor_flash_color;

        /// <summary>
        /// Copied into wallProxyBottom.Enabled each tick. That turns floor rocks on and off, and
        /// through the proxy it also gates the sitting girl and the spotlights.
        /// </summary>
        private bool effect_floor_visible;

        private Color effect_equalizer_color;

        private Color effect_equalizer_alt_color;

        /// <summary>
        /// Multiplier on each frequency value: bar ScaleY = value * height * 2.
        /// </summary>
        private float effect_equalizer_height;

        /// <summary>
        /// When set, each bar randomly takes the main or the alternate colour every tick instead of
        /// a height-scaled colour.
        /// </summary>
        private bool effect_equalizer_rainbow;

        private bool effect_equalizer_visible;

        /// <summary>
        /// Lets the foreground shooter appear and, while the T-Rex is enabled, fire at its head on
        /// half-beats.
        /// </summary>
        private bool effect_foreground_shooter;

        private bool effect_girl_floating;

        private bool effect_girl_sitting;

        private bool effect_girl_swinging;

        private bool effect_girl_uplift;

        /// <summary>
        /// Fires a five-beam burst on each beat window.
        /// </summary>
        private bool effect_lasershow;

        /// <summary>
        /// Fires a five-beam burst on half-beats only, between the main show's bursts.
        /// </summary>
        private bool effect_lasershow_alt;

        private Color effect_lasershow_alt_color;

        private Color effect_lasershow_color;

        /// <summary>
        /// While on, a lightning strike happens at one chance in 60 per tick.
        /// </summary>
        private bool effect_lightning;

        private bool effect_locusts;

        private Color effect_locusts_color;

        /// <summary>
        /// On each beat, every square sends out five beams in random directions.
        /// </summary>
        private bool effect_obstacle_lasers;

        private Color effect_obstacle_lasers_color;

        private float effect_obstacle_lasers_length;

        /// <summary>
        /// While on, the police car is re-spawned whenever it is free and the screen flashes red on
        /// beats; turning it off makes enabled cars exit.
        /// </summary>
        private bool effect_policecars;

        private bool effect_pteranodons;

        private bool effect_rain;

        /// <summary>
        /// Rain direction in radians, measured from +x toward +y (screen down); 92.3 degrees is
        /// nearly straight down with a slight drift left.
        /// </summary>
        private float effect_rain_angle;

        private Color effect_rain_color;

        /// <summary>
        /// Drop length used as ScaleX of the stretched pixel.
        /// </summary>
        private float effect_rain_drop_length;

        private float effect_rain_drop_thickness;

        /// <summary>
        /// Divisor for drops per tick, so smaller means heavier rain: 5 gives 100 drops.
        /// </summary>
        private int effect_rain_frequency;

        /// <summary>
        /// Speed in px/s along the rain angle, added to the world scroll.
        /// </summary>
        private float effect_rain_speed;

        private bool effect_spotlights;

        private Color effect_spotlights_color;

        /// <summary>
        /// While true, the T-Rex appears, chases its proxy and roars. When cleared after it has
        /// appeared, it accelerates left and is disabled off-screen.
        /// </summary>
        private bool effect_trex;

        /// <summary>
        /// Static copy of the world speed, written at the start of each non-paused Update and
        /// exposed by WorldSpeed so other classes can read it without a screen reference; a second
        /// screen instance would overwrite it.
        /// </summary>
        private static Vector2 _worldSpeed;

        #endregion

        #region boards and buttons

        /// <summary>
        /// The board.
        /// </summary>
        private Sprite board;

        /// <summary>
        /// The bossStrengthBar.
        /// </summary>
        private Sprite bossStrengthBar;

        /// <summary>
        /// The bossStrengthBarBackground.
        /// </summary>
        private Sprite bossStrengthBarBackground;

        /// <summary>
        /// The bossIcon.
        /// </summary>
        private Sprite bossIcon;

        /// <summary>
        /// The buttonAPressed.
        /// </summary>
        private bool buttonAPressed;

        /// <summary>
        /// The buttonBPressed.
        /// </summary>
        private bool buttonBPressed;

        /// <summary>
        /// The buttonXPressed.
        /// </summary>
        private bool buttonXPressed;

        /// <summary>
        /// The buttonYPressed.
        /// </summary>
        private bool buttonYPressed;

        /// <summary>
        /// The enemySwingingSprites.
        /// </summary>
        private List<Sprite> enemySwingingSprites;

        /// <summary>
        /// The extraLife.
        /// </summary>
        private Sprite extraLife;

        /// <summary>
        /// The extraLifeCountForLevel.
        /// </summary>
        private int extraLifeCountForLevel;

        /// <summary>
        /// The foregroundShooterSprite.
        /// </summary>
        private ForegroundShooterSprite foregroundShooterSprite;

        /// <summary>
        /// The foregroundShooterShots.
        /// </summary>
        private List<Sprite> foregroundShooterShots;

        /// <summary>
        /// The gameMode.
        /// </summary>
        private GameModeType gameMode = GameModeType.Activating;

        /// <summary>
        /// The girl.
        /// </summary>
        private AnimatedSprite girl;

        /// <summary>
        /// The girlSkirtFrameCounter.
        /// </summary>
        private int girlSkirtFrameCounter = 0;

        /// <summary>
        /// The highScore.
        /// </summary>
        private int highScore = 0;

        /// <summary>
        /// The highScore_previous.
        /// </summary>
        private int highScore_previous = int.MinValue;

        /// <summary>
        /// The highScoreLabel.
        /// </summary>
        private TextHelper highScoreLabel;

        /// <summary>
        /// The inputManager.
        /// </summary>
        private Rocketgirl.InputManager inputManager;

        /// <summary>
        /// The introFader.
        /// </summary>
        private ScreenFader introFader;

        /// <summary>
        /// The isPaused.
        /// </summary>
        private bool isPaused;

        /// <summary>
        /// The isShowingUpgradeDialog.
        /// </summary>
        private bool isShowingUpgradeDialog = false;

        /// <summary>
        /// The lastGestureIndexUsed.
        /// </summary>
        private int lastGestureIndexUsed = 0;

        /// <summary>
        /// The laserbeam.
        /// </summary>
        private Sprite laserbeam;

        /// <summary>
        /// The level.
        /// </summary>
        private int level;

        /// <summary>
        /// The level_was_announced.
        /// </summary>
        private bool level_was_announced = false;

        /// <summary>
        /// The levelContentManager.
        /// </summary>
        private ContentManager levelContentManager;

        /// <summary>
        /// The levelLabel.
        /// </summary>
        private TextHelper levelLabel;

        /// <summary>
        /// The levelLabel2.
        /// </summary>
        private TextHelper levelLabel2;

        /// <summary>
        /// The levelName.
        /// </summary>
        private string levelName;

        /// <summary>
        /// The levelTextProxySprite.
        /// </summary>
        private Sprite levelTextProxySprite;

        /// <summary>
        /// The levelText2ProxySprite.
        /// </summary>
        private Sprite levelText2ProxySprite;

        /// <summary>
        /// The lightningBolt.
        /// </summary>
        private LightningBoltSprite lightningBolt;

        /// <summary>
        /// The lives.
        /// </summary>
        private int lives;

        /// <summary>
        /// The locusts.
        /// </summary>
        private List<Sprite> locusts;

        /// <summary>
        /// The loadingSprite.
        /// </summary>
        private Sprite loadingSprite;

        /// <summary>
        /// The musicBPM.
        /// </summary>
        private double musicBPM;

        /// <summary>
        /// The pauseDialog.
        /// </summary>
        private PauseDialog pauseDialog;

        /// <summary>
        /// The pauseLabel.
        /// </summary>
        private TextHelper pauseLabel;

        /// <summary>
        /// The player.
        /// </summary>
        private Sprite player;

        /// <summary>
        /// The player_dead.
        /// </summary>
        private bool player_dead;

        /// <summary>
        /// The player_did_take_control.
        /// </summary>
        private bool player_did_take_control;

        /// <summary>
        /// The player_invincible.
        /// </summary>
        private TimeSpan player_invincible;

        /// <summary>
        /// The playerPositionBaseX.
        /// </summary>
        private float playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;

        /// <summary>
        /// The playerShield.
        /// </summary>
        private Sprite playerShield;

        /// <summary>
        /// The playerBoundingBox.
        /// </summary>
        private Sprite playerBoundingBox;

        /// <summary>
        /// The policeCarSprites.
        /// </summary>
        private List<Sprite> policeCarSprites;

        /// <summary>
        /// The pteranodons.
        /// </summary>
        private List<Sprite> pteranodons;

        /// <summary>
        /// The rocksMinY.
        /// </summary>
        private float[] rocksMinY;

        /// <summary>
        /// The rocksMaxY.
        /// </summary>
        private float[] rocksMaxY;

        /// <summary>
        /// The score.
        /// </summary>
        private int score;

        /// <summary>
        /// The scorePrevious.
        /// </summary>
        private int scorePrevious;

        /// <summary>
        /// The scoreLabel.
        /// </summary>
        private TextHelper scoreLabel;

        /// <summary>
        /// The screenFader.
        /// </summary>
        private ScreenFader screenFader;

        /// <summary>
        /// The shouldResumeMediaPlayer.
        /// </summary>
        private bool shouldResumeMediaPlayer;

        /// <summary>
        /// The spritesGirlFloating.
        /// </summary>
        private List<Sprite> spritesGirlFloating;

        /// <summary>
        /// The spriteGirlSitting.
        /// </summary>
        private AnimatedSprite spriteGirlSitting;

        /// <summary>
        /// The spritesGirlUplift.
        /// </summary>
        private List<Sprite> spritesGirlUplift;

        /// <summary>
        /// The target.
        /// </summary>
        private Sprite target;

        /// <summary>
        /// The tickCounter.
        /// </summary>
        private long tickCounter;

        /// <summary>
        /// The timeSinceLevelStart.
        /// </summary>
        private TimeSpan timeSinceLevelStart;

        /// <summary>
        /// The timeUntilNextLevel.
        /// </summary>
        private TimeSpan timeUntilNextLevel;

        /// <summary>
        /// The trex.
        /// </summary>
        private TRexSprite trex;

        /// <summary>
        /// The trexDidAppear.
        /// </summary>
        private bool trexDidAppear;

        /// <summary>
        /// The trexProxySprite.
        /// </summary>
        private Sprite trexProxySprite;

        /// <summary>
        /// The tunnelFramesPerSegment.
        /// </summary>
        private int tunnelFramesPerSegment;

        /// <summary>
        /// The upgradeDialog.
        /// </summary>
        private UpgradeDialog upgradeDialog;

        /// <summary>
        /// The wallProxyTop.
        /// </summary>
        private Sprite wallProxyTop;

        /// <summary>
        /// The wallProxyBottom.
        /// </summary>
        private Sprite wallProxyBottom;

        /// <summary>
        /// Set only in TheEnd mode just before Deactivate, and cleared again by Activate.
        /// </summary>
        public bool DidReachEnding = false;

        /// <summary>
        /// Set when the upgrade dialog closes on item 0; cleared by Activate.
        /// </summary>
        public bool ShouldUpgrade = false;

        #endregion

        #region api

        /// <summary>
        /// Initializes a new instance of the <see cref="GameLevelScreen"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        public GameLevelScreen(MyGame game)
            : base(game)
        {
            // Builds every fixed pool and overlay and adds each sprite to components, so that
            // Initialize can walk the complete list; nothing here depends on level number.
            this.inputManager = game.InputManager;

            // player
            this.player = new Sprite(Game, "pixel_white");
            // The invisible player sprite carries the physics. Each tick the girl, board, bounding
            // box, target and shield are moved to follow it.
            this.player.DebugName = "player (invisible)";
            this.player.Depth = DEPTH_PLAYER;
            // Starts at x 0; startLife moves it to the girl's start position before play.
            this.player.Position = new Vector2(0, ScreenDimensions.MidY);
            this.player.Scale = 1.0F;
            this.player.Visible = false;
            this.components.Add(this.player);

            // player bounding box
            this.playerBoundingBox = new Sprite(Game, "pixel_white");
            // The collision box: a pixel scaled to 50 by 75, moved each tick to the player's
            // position plus (20, 25).
            this.playerBoundingBox.DebugName = "playerBoundingBox";
            this.playerBoundingBox.Depth = DEPTH_PLAYER;
            this.playerBoundingBox.Position = new Vector2(0, ScreenDimensions.MidY);
            this.playerBoundingBox.Rotation = 0;
            this.playerBoundingBox.ScaleX = 50;
            this.playerBoundingBox.ScaleY = 75;
            this.playerBoundingBox.Visible = false;
            this.components.Add(this.playerBoundingBox);

            // lasershow
            for (int i = 0; i < NUM_LASERS; ++i)
            {
                // Beams start disabled so nextSpriteFromArray can hand them out.
                Sprite laser = new Sprite(Game, "pixel_white");
                laser.DebugName = "laser";
                laser.Depth = DEPTH_LASERSHOW;
                laser.Enabled = false;
                laser.Visible = false;
                this.lasershowbeams.Add(laser);
                this.components.Add(laser);
            }

            // lightning
            this.lightningBolt = new LightningBoltSprite(Game);
            // A single bolt reused by every strike; LightningStrikeAt re-aims it and fades it out.
            this.lightningBolt.Depth = DEPTH_LIGHTNING;
            this.lightningBolt.Enabled = false;
            this.lightningBolt.Visible = false;
            this.components.Add(this.lightningBolt);

            // loading screen
            this.loadingSprite = new Sprite(Game, "pixel_white");
            // Full-screen black overlay on the overlay batch at depth 0.0001, so it covers the
            // play field until Activate_PostDraw hides it.
            this.loadingSprite.Color = Color.Black;
            this.loadingSprite.Depth = 0.0001F;
            this.loadingSprite.Enabled = false;
            this.loadingSprite.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.loadingSprite.ScaleX = ScreenDimensions.Width;
            this.loadingSprite.ScaleY = ScreenDimensions.Height;
            this.loadingSprite.SpriteBatch = game.spriteBatchOverlay;
            this.loadingSprite.Visible = false;
            this.components.Add(this.loadingSprite);
            // The loading message sits at depth 0, in front of the black overlay.
            Sprite loadingMessageSprite = new Sprite(Game, "loading_message");
            loadingMessageSprite.Depth = 0;
            loadingMessageSprite.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            loadingMessageSprite.SpriteBatch = game.spriteBatchOverlay;
            // Added to the overlay sprite's own components list rather than this screen's.
            this.loadingSprite.components.Add(loadingMessageSprite);

            // shield
            this.playerShield = new Sprite(Game, "player_shield");
            // Rotating shield around the player during invincibility; startLife turns it on and
            // the invincibility timer turns it off.
            this.playerShield.DebugName = "playerShield";
            this.playerShield.Depth = DEPTH_PLAYER1_SHIELD;
            this.playerShield.Enabled = false;
            this.playerShield.RotationVelocity = (float) Math.PI;
            this.playerShield.Visible = false;
            this.components.Add(this.playerShield);

            // rain
            for (int i = 0; i < NUM_RAIN; ++i)
            {
                Sprite raindrop = new Sprite(Game, "pixel_white");
                // The random 0 to 0.001 gives each drop its own depth within the rain layer.
                raindrop.Depth = DEPTH_RAIN + ((float)Randomizer.Instance.NextDouble() * 0.001F);
                raindrop.Enabled = false;
                raindrop.Visible = false;
                this.rain.Add(raindrop);
                this.components.Add(raindrop);
            }

            // rocks
            for (int i = 0; i < NUM_ROCKS; ++i)
            {
                // Rock columns use the rock_column texture and start disabled for the wall
                // builder.
                Sprite rock = new Sprite(Game, "rock_column");
                rock.DebugName = "rock";
                rock.Enabled = false;
                rock.Visible = false;
                this.rocks.Add(rock);
                this.components.Add(rock);
            }
            // One entry per screen column. Each Playing tick rewrites them with ceiling and floor
            // rock heights and fills gaps, and shooter proxies are clamped between them.
            this.rocksMinY = new float[(int)ScreenDimensions.Width];
            this.rocksMaxY = new float[(int)ScreenDimensions.Width];

            // spotlights
            for (int i = 0; i < NUM_SPOTLIGHTS; ++i)
            {
                // Spotlights start disabled; the spawner looks for one with Enabled false.
                SpotlightSprite spotlight = new SpotlightSprite(Game);
                spotlight.DebugName = "spotlight";
                spotlight.Depth = DEPTH_SPOTLIGHTS;
                spotlight.Enabled = false;
                spotlight.Visible = false;
                this.spotlights.Add(spotlight);
                this.components.Add(spotlight);
            }

            // target
            this.target = new Sprite(Game, "target_big");
            // Starts transparent and keeps fading. ShouldDisableAutomatically = false keeps it
            // enabled, so Update keeps placing it.
            this.target.Alpha = 0.0F;
            this.target.AlphaVelocity = -2.0F;
            this.target.Depth = DEPTH_PLAYER;
            this.target.ShouldDisableAutomatically = false;
            this.target.Scale = 0.5F;
            this.target.Visible = true;
            this.components.Add(this.target);

            // laserbeam
            this.laserbeam = new Sprite(Game, "pixel_white");
            // A 5-px-high beam that disables itself automatically.
            this.laserbeam.Depth = DEPTH_PLAYER;
            this.laserbeam.ShouldDisableAutomatically = true;
            this.laserbeam.ScaleY = 5;
            this.laserbeam.Visible = false;
            this.components.Add(this.laserbeam);

            // board
            this.board = new Sprite(Game, "pixel_white");
            // Drawn at 0.12, just behind the player layer; Update repositions it under the girl.
            this.board.Depth = DEPTH_PLAYER + 0.02F;
            this.board.Scale = 0.25F;
            this.components.Add(this.board);

            // equalizer bars
            VisualizationData visualizationData = new VisualizationData();
            // The bar count comes from the current frequency list. Update indexes that list by the
            // same count, so both reads must report the same length.
            MediaPlayer.GetVisualizationData(visualizationData);
            for (int i = 0; i < visualizationData.Frequencies.Count; i++)
            {
                Sprite equalizerBar = new Sprite(Game, "pixel_white");
                equalizerBar.Alpha = 0.7F;
                equalizerBar.Color = Color.Gray;
                equalizerBar.Depth = DEPTH_EQUALIZER;
                equalizerBar.Enabled = true;
                // Bars are 4 px wide at a 5 px pitch along the bottom edge; only ScaleY changes
                // later.
                equalizerBar.Position = new Vector2(ScreenDimensions.MinX + i * 5, ScreenDimensions.MaxY);
                equalizerBar.ScaleX = 4;
                equalizerBar.Visible = true;
                this.equalizerBars.Add(equalizerBar);
                this.components.Add(equalizerBar);
            }

            // girl model
            this.girl = new AnimatedSprite(Game);
            // Animated girl with 105 frames in four runs; startLife and the death code pick frames
            // by index into this order.
            this.girl.DebugName = "girl";
            this.girl.Depth = DEPTH_PLAYER;

            // frame 0-29: start (without smoke, total 30 frames)
            for (int i = 30; i >= 1; --i)
            {
                // Frames 0-29 are the numbered textures 30 down to 1, reversed. D4 pads to four
                // digits, so 7 becomes 0007. The tilt code maps board rotation onto these indices.
                this.girl.AddFrame("rocketgirl_" + i.ToString("D4"));
            }

            // frame 30-74: across the screen (total 45 frames)
            for (int i = 1; i <= 45; i++)
            {
                // Frames 30-74 are the 45 died frames, played forward after a fatal hit.
                this.girl.AddFrame("rocketgirl_died_" + i.ToString("D4"));
            }

            // frame 75-89 (up)
            for (int i = 1; i <= 15; ++i)
            {
                // Frames 75-89 run textures 1 to 15 forward; with the next run they make a
                // ping-pong loop.
                this.girl.AddFrame("rocketgirl_" + i.ToString("D4"));
            }

            // frame 90-104 (down)
            for (int i = 15; i >= 1; --i)
            {
                // Frames 90-104 run textures 15 to 1 back, closing the 30-frame loop that starts
                // at GIRL_FRAMES_BLOWING_START.
                this.girl.AddFrame("rocketgirl_" + i.ToString("D4"));
            }

            // startLife later sets MinFrameIndex to int.MinValue, and the code uses that value as
            // the marker for normal flight.
            this.girl.MinFrameIndex = 0;
            this.girl.MaxFrameIndex = 104;
            this.components.Add(this.girl);

            // bullets
            for (int i = 0; i < NUM_BULLETS; ++i)
            {
                // Bullets have two frames of the same texture; the frame index is the piercing
                // flag in the shooter hit test.
                AnimatedSprite bullet = new AnimatedSprite(Game);
                bullet.Depth = DEPTH_BULLETS;
                bullet.Enabled = false;
                bullet.Scale = 1.0F;
                bullet.Visible = false;
                bullet.AddFrame("pixel_white");
                bullet.AddFrame("pixel_white");
                this.components.Add(bullet);
                this.bullets.Add(bullet);
            }

            // enemies
            for (int i = 0; i < NUM_ENEMIES; ++i)
            {
                // Enemies start disabled and are recycled through nextSpriteFromArray.
                EnemySprite enemy = new EnemySprite(Game);
                enemy.DebugName = "enemy";
                enemy.Enabled = false;
                enemy.Visible = false;
                this.components.Add(enemy);
                this.enemies.Add(enemy);
            }

            // proxy
            for (int i = 0; i < NUM_ENEMIES; ++i)
            {
                // Proxies have no texture; they are only positions and velocities.
                Sprite proxy = new Sprite(Game, null);
                proxy.Depth = DEPTH_ENEMIES;
                proxy.Enabled = false;
                proxy.Visible = false;
                this.components.Add(proxy);
                this.enemyProxies.Add(proxy);
            }

            // explosion
            for (int i = 0; i < NUM_PUFFS; ++i)
            {
                Sprite puff = new Sprite(Game, "puff");
                // Same depth jitter as the rain, applied to each puff.
                puff.Depth = DEPTH_PUFFS + ((float)Randomizer.Instance.NextDouble() * 0.001F);
                puff.Enabled = false;
                puff.Visible = false;
                this.puffs.Add(puff);
                this.components.Add(puff);
            }

            // shrapnel
            for (int i = 0; i < NUM_SHRAPNELS; ++i)
            {
                Sprite shrapnel = new Sprite(Game, "pixel_white");
                // Plain shrapnel pool used by explode, explode2 and the shot trails.
                shrapnel.Depth = DEPTH_SHRAPNEL + ((float)Randomizer.Instance.NextDouble() * 0.001F);
                shrapnel.Enabled = false;
                shrapnel.Visible = false;
                this.shrapnels.Add(shrapnel);
                this.components.Add(shrapnel);
            }

            // more shrapnel
            for (int i = 0; i < NUM_SHRAPNELS; ++i)
            {
                // Second pool of identical sprites, kept apart so smoking pieces can be found by
                // list and made to emit puffs.
                Sprite shrapnel = new Sprite(Game, "pixel_white");
                shrapnel.Depth = DEPTH_SHRAPNEL + ((float)Randomizer.Instance.NextDouble() * 0.001F);
                shrapnel.Enabled = false;
                shrapnel.Visible = false;
                this.smokingShrapnels.Add(shrapnel);
                this.components.Add(shrapnel);
            }

            // stars
            for (int i = 0; i < NUM_STARS; ++i) 
            { 
                // Stars start hidden and disabled.
                Sprite star = new Sprite(Game, "star");
                star.Depth = DEPTH_STARS;
                star.Enabled = false;
                star.Visible = false;
                this.components.Add(star);
                this.stars.Add(star);
            }

            // levelTextProxySprite
            this.levelTextProxySprite = new Sprite(Game, "pixel_white");
            this.levelTextProxySprite.Enabled = false;
            this.levelTextProxySprite.Visible = false;
            this.components.Add(this.levelTextProxySprite);

            // levelText2ProxySprite
            this.levelText2ProxySprite = new Sprite(Game, "pixel_white");
            this.levelText2ProxySprite.Enabled = false;
            this.levelText2ProxySprite.Visible = false;
            this.components.Add(this.levelText2ProxySprite);

            // content manager
            levelContentManager = new ContentManager(Game.Services);
            levelContentManager.RootDirectory = "Content";

            // guitar icons for lives
            for (int i = 0; i < NUM_MAXIMUM_LIVES; ++i)
            {
                // Life icons draw on the overlay batch.
                Sprite guitar = new Sprite(Game, "guitar_icon");
                guitar.SpriteBatch = game.spriteBatchOverlay;
                guitar.Depth = DEPTH_LABELS;
                this.guitarIcons.Add(guitar);
                this.components.Add(guitar);
            }

            // wall proxies
            this.wallProxyTop = new Sprite(Game, null);
            this.wallProxyTop.Enabled = false;
            this.wallProxyTop.Visible = false;
            this.components.Add(this.wallProxyTop);
            this.wallProxyBottom = new Sprite(Game, null);
            this.wallProxyBottom.Enabled = false;
            this.wallProxyBottom.Visible = false;
            this.components.Add(this.wallProxyBottom);

            for (int i = 0; i < NUM_SHOOTERS; ++i)
            {
                // Shooters start disabled; the spawner and level 2's setup take them from this
                // pool.
                ShooterSprite shooter = new ShooterSprite(Game);
                shooter.Depth = DEPTH_ENEMIES;
                shooter.Enabled = false;
                shooter.Visible = false;
                this.shooters.Add(shooter);
                this.components.Add(shooter);
            }

            // screen fader
            this.screenFader = new ScreenFader(Game);
            this.components.Add(this.screenFader);

            // boss strength bar
            this.bossStrengthBar = new Sprite(Game, "pixel_white");
            // Red bar over a gray bar of the same size, shown while the T-Rex is out.
            this.bossStrengthBar.Color = Color.Red;
            this.bossStrengthBar.Depth = DEPTH_LABELS;
            this.bossStrengthBar.Enabled = false;
            this.bossStrengthBar.ScaleX = 100;
            this.bossStrengthBar.ScaleY = 10;
            // Centre x is MinX + 0.9W - 100 + 50, so the 100-px bar ends at MinX + 0.9W; centre y
            // puts its top edge at MinY + 0.1H.
            this.bossStrengthBar.Position = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.9F) - 100 + (this.bossStrengthBar.ScaleX / 2), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.1F) + (this.bossStrengthBar.ScaleY / 2));
            this.bossStrengthBar.Visible = false;
            this.components.Add(this.bossStrengthBar);

            this.bossStrengthBarBackground = new Sprite(Game, "pixel_white");
            this.bossStrengthBarBackground.Color = Color.Gray;
            // 0.001 deeper so the gray background draws behind the red bar.
            this.bossStrengthBarBackground.Depth = this.bossStrengthBar.Depth + 0.001F;
            this.bossStrengthBarBackground.Enabled = false;
            this.bossStrengthBarBackground.ScaleX = 100;
            this.bossStrengthBarBackground.ScaleY = 10;
            this.bossStrengthBarBackground.Position = this.bossStrengthBar.Position;
            this.bossStrengthBarBackground.Visible = false;
            this.components.Add(this.bossStrengthBarBackground);

            this.bossIcon = new Sprite(Game, "trex_icon");
            this.bossIcon.Depth = DEPTH_LABELS;
            this.bossIcon.Enabled = false;
            // 80 px left of the bar's centre, which is 30 px left of its left edge.
            this.bossIcon.Position = new Vector2(this.bossStrengthBar.Position.X - 50 - 30, this.bossStrengthBar.Position.Y);
            this.bossIcon.Visible = false;
            this.components.Add(this.bossIcon);

            // pause dialog
            this.pauseDialog = new PauseDialog(game);
            // The dialog gets the overlay batch here, and Draw assigns it again every frame.
            this.pauseDialog.Depth = DEPTH_PAUSE_DIALOG;
            this.pauseDialog.SpriteBatch = game.spriteBatchOverlay;
            this.components.Add(this.pauseDialog);

            // upgrade dialog
            this.upgradeDialog = new UpgradeDialog(game);
            // Same depth as the pause dialog; its results are read in Update.
            this.upgradeDialog.Depth = DEPTH_PAUSE_DIALOG;
            this.components.Add(this.upgradeDialog);

            // intro fader
            this.introFader = new ScreenFader(Game);
            // Faded out over 2 s by every Activate.
            this.introFader.Depth = DEPTH_INTROFADER;
            this.components.Add(this.introFader);

            // pop-up life powerup
            this.extraLife = new Sprite(Game, "1up");
            // The 1up pickup; Activate disables it, and it spawns only while
            // extraLifeCountForLevel is positive.
            this.extraLife.Depth = DEPTH_ENEMIES;
            this.components.Add(this.extraLife);
        }

        /// <summary>
        /// Activates this instance.
        /// </summary>
        public void Activate()
        {
            // Turns on this component's Update and Draw; the rest returns the screen to a fresh
            // run.
            this.Enabled = true;
            this.Visible = true;

            // in case we've saved the state with the settings screens
            CONFIG_START_LEVEL = MyGame.StartLevel;

            // reset basic stuff
            this.girl.Reset();
            // Reset before enabling so the girl starts from the sprite's default state; startLife
            // sets her frame and position later.
            this.girl.Enabled = true;
            this.girl.Visible = true;

            this.board.Reset();
            // The board is reset and shown; startLife then fades it in and clears its motion.
            this.board.Enabled = true;
            this.board.Visible = true;

            // Icon i sits 20 px right of icon i-1, starting 11 px right of the score label's x and
            // 30 px below it. Only the first NUM_INITIAL_LIVES (5) start visible.
            for (int i = 0; i < NUM_MAXIMUM_LIVES; ++i)
            {
                this.guitarIcons[i].Alpha = 1.0F;
                this.guitarIcons[i].Enabled = true;
                this.guitarIcons[i].Position = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.1F) + 11 + (i * 20), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.1F) + 30);
                this.guitarIcons[i].Velocity = Vector2.Zero;
                if (i < NUM_INITIAL_LIVES)
                {
                    this.guitarIcons[i].Visible = true;
                }
                else
                {
                    this.guitarIcons[i].Visible = false;
                }
            }

            // A foreach with AnimatedSprite as its variable type casts each element and throws
            // InvalidCastException on any other Sprite; the constructor fills bullets with
            // AnimatedSprite.
            foreach (AnimatedSprite sprite in this.bullets)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }

            // The 1up pickup is turned off until its own spawn rule brings it back.
            this.extraLife.Enabled = false;
            this.extraLife.Visible = false;

            foreach (AnimatedSprite sprite in this.powerups)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }

            // Proxies are cleared here but not in ResetLevel, so every new run starts with the
            // whole proxy pool free.
            foreach (Sprite sprite in this.enemyProxies)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }

            foreach (AnimatedSprite sprite in this.shooters)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }

            foreach (Sprite sprite in this.stars)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }

            foreach (AnimatedSprite sprite in this.enemies)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }

            // Only the plain shrapnel pool is cleared here; smoking shrapnel fades out on its own.
            foreach (Sprite sprite in this.shrapnels)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }

            // Dropped until startLevel builds a new one for level 2. Update tests trex for null
            // before its shooter code for this reason.
            this.trex = null;
            // Restores the volume, since GameOver and TheEnd fade it toward 0.
            MediaPlayer.Volume = 0.8F;
            MediaPlayer.IsRepeating = false;
            // MediaPlayer calls are guarded by GameHasControl so the game does not stop music the
            // player started outside it.
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Stop();
            }
            // Fades the screen fader out over 0.5 s and the intro fader over 2 s.
            this.screenFader.FadeOut(0.5F);
            this.introFader.FadeOut(2);
            this.inputManager.Reset();
            // Clears the dialog's previous selection, so a DidCancel or SelectedIndex left from
            // the last run can't end the new one.
            this.pauseDialog.Reset();
            this.isShowingUpgradeDialog = false;
            this.upgradeDialog.Reset();
            {
                // Loads the stored best and uses slot 0 as the single high-score value for the
                // whole run.
                HighScoreData highScoreData = HighScoreData.LoadHighScores();
                this.highScore = highScoreData.HighScoreForLevel[0];

                this.DidReachEnding = false;
                this.ShouldUpgrade = false;
                // Starting from int.MinValue makes the first Update differ from any real score, so
                // both labels get their text.
                this.highScore_previous = int.MinValue;
                this.level = CONFIG_START_LEVEL;
                this.levelTextProxySprite.Enabled = false;
                // Set to 5 here; the startLife call that follows spends one, leaving 4 with icons
                // 0-3 shown.
                this.lives = NUM_INITIAL_LIVES;
                this.score = 0;
                // Also set to int.MinValue so the score label refreshes on the first Update.
                this.scorePrevious = int.MinValue;
                // Unpauses and hides the dialog. pauseLabel is null-checked inside because it is
                // created only in LoadContent.
                this.setPauseState(false);

                // transition to new screen
                this.loadingSprite.Enabled = true;
                // The loading overlay stays up until Activate_PostDraw hides it.
                this.loadingSprite.Visible = true;
                // Cleared so Update waits for a fresh Draw before building the level.
                this.didDraw = false;
                // From here on Update does nothing until Draw sets didDraw.
                this.gameMode = GameModeType.Activating;
            }
        }

        /// <summary>
        /// Activates the post draw.
        /// </summary>
        private void Activate_PostDraw()
        {
            // startLevel comes first: its ResetLevel and pool setup must run before startLife
            // places the girl and spends the first life.
            this.startLevel();
            this.startLife();

            // Hides the loading overlay only after the level has finished building.
            this.loadingSprite.Enabled = false;
            this.loadingSprite.Visible = false;
            this.gameMode = GameModeType.Playing;
        }

        /// <summary>
        /// Deactivates this instance.
        /// </summary>
        private void Deactivate()
        {
            // Disabling the component stops Update and Draw. Every exit from the screen goes
            // through here: quit, game over, level complete, the end and upgrade.
            this.Enabled = false;
            this.Visible = false;

            // save score
            HighScoreData highScoreData = HighScoreData.LoadHighScores();
            // Writes back only when the run beat the stored value in slot 0.
            if (this.highScore > highScoreData.HighScoreForLevel[0])
            {
                highScoreData.HighScoreForLevel[0] = this.highScore;
                HighScoreData.SaveHighScores(highScoreData);
            }

            // Sets the camera's current values as well as its targets, so it snaps back to the
            // neutral view instead of easing there.
            MyGame.GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            MyGame.GlobalCamera2D.Pos = MyGame.GlobalCamera2D.PositionTarget;
            MyGame.GlobalCamera2D.Rotation = 0;
            MyGame.GlobalCamera2D.RotationTarget = 0;
            MyGame.GlobalCamera2D.ZoomTarget = 1.0F;
            MyGame.GlobalCamera2D.Zoom = MyGame.GlobalCamera2D.ZoomTarget;

            // Stops the level music if the game owns playback.
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// Extras the life.
        /// </summary>
        private void ExtraLife()
        {
            // Adds a life, capped at NUM_MAXIMUM_LIVES (15) so the icon index can't run past the
            // list.
            this.lives++;
            if (this.lives >= NUM_MAXIMUM_LIVES)
            {
                this.lives = NUM_MAXIMUM_LIVES;
            }

            // Shows icons 0 to lives-1 again, which keeps the visible icon count equal to lives.
            // Example: 3 lives become 4, and icons 0-3 show.
            for (int i = 0; i < this.lives; ++i)
            {
                this.guitarIcons[i].Alpha = 1.0F;
                this.guitarIcons[i].Enabled = true;
                this.guitarIcons[i].Position = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.1F) + 11 + (i * 20), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.1F) + 30);
                this.guitarIcons[i].Velocity = Vector2.Zero;
                this.guitarIcons[i].Visible = true;
            }
        }

        /// <summary>
        /// Games the over.
        /// </summary>
        private void GameOver()
        {
            // ResetLevel hides the level's sprites and clears its effects. timeUntilNextLevel
            // becomes the 3 s input delay that GameOver mode checks.
            this.ResetLevel();
            this.gameMode = GameModeType.GameOver;
            this.timeUntilNextLevel = TimeSpan.FromSeconds(3);
            // The pause label doubles as the game-over banner and is centred on screen.
            this.pauseLabel.FontText = "GAME OVER";
            this.pauseLabel.Visible = true;
        }

        /// <summary>
        /// Games the over end.
        /// </summary>
        private void GameOverEnd()
        {
            // Final mode after the game: a 3 s timer, then DidReachEnding is set and the screen
            // deactivates.
            this.gameMode = GameModeType.TheEnd;
            this.timeUntilNextLevel = TimeSpan.FromSeconds(3);
            // Empty text, so the label is visible but shows nothing.
            this.pauseLabel.FontText = "";
            this.pauseLabel.Visible = true;

            // Freezes the girl and board in place: no animation, motion or spin.
            this.girl.FrameIndexVelocity = 0;
            this.girl.Velocity = Vector2.Zero;
            this.girl.Acceleration = Vector2.Zero;
            this.board.Velocity = this.girl.Velocity;
            this.board.Acceleration = this.girl.Acceleration;
            this.board.Rotation = 0;
            this.board.RotationVelocity = 0;

            // Fades the screen fader in over 2 s, while TheEnd's 3 s timer runs.
            this.screenFader.FadeIn(2);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Only the first call does work; the fixed sprites are initialized once for the life
            // of the screen.
            if (this.didInitialize)
            {
                return;
            }
            this.didInitialize = true;

            // for the loading screen
            int index = 0;
            foreach (Sprite sprite in components)
            {
                // Integer percent of sprites done so far, for example 50 of 400 gives 12. It is
                // written before each sprite, so the last value stays below 100.
                LoadingPercentComplete = (100 * index) / components.Count;
                // Sprites without a texture, such as proxies, keep the previous item name.
                if (sprite.TextureName != null)
                {
                    LoadingItem = sprite.TextureName;
                }
                sprite.Initialize();
                ++index;
            }
            // Marker that the fixed sprites are all initialized.
            LoadingItem = "DONE";

            // DrawableGameComponent.Initialize calls LoadContent, so the labels and sounds exist
            // after this call.
            base.Initialize();
        }

        /// <summary>
        /// Initializes the in background.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="level">The level.</param>
        private void InitializeInBackground(AnimatedSprite sprite, int level)
        {
            // Groups deferred sprites by the level whose start should trigger their
            // initialization.
            if (!this.componentsToBackgroundInitialize.ContainsKey(level))
            {
                this.componentsToBackgroundInitialize.Add(level, new List<Sprite>());
            }

            // Cleared so the startLevel pass skips this sprite; StartLevelBackgroundTask sets the
            // flag back before calling Initialize.
            sprite.ShouldInitialize = false;
            this.componentsToBackgroundInitialize[level].Add(sprite);
        }

        #endregion

        #region drawing

        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // The main batch is fetched but not passed on; components draw through their own
            // batches.
            SpriteBatch aSpriteBatch = ((MyGame)this.Game).spriteBatch;
            SpriteBatch anOverlaySpriteBatch = ((MyGame)this.Game).spriteBatchOverlay;
            // Reassigned every frame so the dialog always draws on the overlay batch.
            this.pauseDialog.SpriteBatch = anOverlaySpriteBatch;

            // Calls Draw on every component in list order, without checking Visible here.
            foreach (Sprite component in this.components)
            {
                component.Draw(gameTime);
            }

            // These labels are drawn by hand on the overlay batch because they are not in
            // components. They exist only after LoadContent.
            highScoreLabel.Draw(anOverlaySpriteBatch);
            levelLabel.Draw(anOverlaySpriteBatch);
            levelLabel2.Draw(anOverlaySpriteBatch);
            pauseLabel.Draw(anOverlaySpriteBatch);
            // Exactly three labels are drawn, the number LoadContent creates.
            for (int i = 0; i < 3; ++i)
            {
                powerupLabels[i].Draw(anOverlaySpriteBatch);
            }
            
            scoreLabel.Draw(anOverlaySpriteBatch);

            base.Draw(gameTime);

            // Releases an Update that is waiting in Activating mode.
            this.didDraw = true;
        }

        /// <summary>
        /// Explodes the specified sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="numShrapnel">The num shrapnel.</param>
        /// <param name="size">The size.</param>
        private void explode(Sprite sprite, int numShrapnel, float size)
        {
            // Asks the shrapnel pool for numShrapnel pieces; once it is empty, the rest of the
            // requests return null and are skipped.
            for (int i = 0; i < numShrapnel; ++i)
            {
                Sprite newSprite = nextSpriteFromArray(this.shrapnels);

                if (newSprite != null)
                {
                    newSprite.Alpha = 1;
                    // Full alpha fading at 1/7 per unit of time, so a piece disappears after 7.
                    newSprite.AlphaVelocity = -1 / 7F;
                    newSprite.Color = Color.Gold;
                    newSprite.Position = sprite.Position;
                    newSprite.RotationVelocity = Randomizer.NextFloat(-1, 1);
                    newSprite.Scale = Randomizer.NextFloat(4, 10);
                    // Each piece inherits half of the source's velocity plus a random kick of up
                    // to ±size on each axis.
                    newSprite.Velocity = (sprite.Velocity / 2) + new Vector2(Randomizer.NextFloat(-size, size), Randomizer.NextFloat(-size, size));
                    // Acceleration of -v/5 brakes each piece, and a random -100 to -10 in x makes
                    // the debris drift left.
                    newSprite.Acceleration = -1 * newSprite.Velocity / 5 + new Vector2(Randomizer.NextFloat(-100, -10), 0);
                }
            }
            // Adds four smoke puffs on top of the shrapnel.
            for (int i = 0; i < 4; ++i)
            {
                Sprite newSprite = nextSpriteFromArray(this.puffs);
                if (newSprite != null)
                {
                    newSprite.Color = Color.White;
                    newSprite.Position = sprite.Position + new Vector2(Randomizer.NextFloat(-10, 10), Randomizer.NextFloat(-10, 10));
                    // Puffs start at world speed, plus a random ±100 on each axis, so they scroll
                    // with the scene.
                    newSprite.Velocity = new Vector2(this.difficulty_world_speed_x, 0);
                    newSprite.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
                    // Lifespan of 1 to 3 s. The rates below reach zero alpha at its end, and scale
                    // grows from 2 to 5.4; for a 2 s life, alpha drops 0.4 and scale gains 1.7 per
                    // second.
                    float lifespanSeconds = (float)Randomizer.Instance.NextDouble() * 2 + 1;

                    newSprite.Alpha = 0.8F;
                    newSprite.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
                    newSprite.Scale = 2.0F;

                    newSprite.AlphaVelocity = -newSprite.Alpha / (lifespanSeconds);
                    newSprite.ScaleVelocity = 3.4F / (lifespanSeconds);
                    newSprite.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2;
                }
            }
        }

        /// <summary>
        /// Explodes the2 specified sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="numShrapnel">The num shrapnel.</param>
        /// <param name="explosionSize">Size of the explosion.</param>
        /// <param name="particleSize">Size of the particle.</param>
        private void explode2(Sprite sprite, int numShrapnel, float explosionSize, float particleSize)
        {
            // Same shrapnel burst as explode but without puffs, with the particle size passed in.
            for (int i = 0; i < numShrapnel; ++i)
            {
                Sprite newSprite = nextSpriteFromArray(this.shrapnels);

                if (newSprite != null)
                {
                    newSprite.Alpha = 1;
                    newSprite.AlphaVelocity = -1 / 7F;
                    newSprite.Color = Color.Gold;
                    newSprite.Position = sprite.Position;
                    newSprite.RotationVelocity = Randomizer.NextFloat(-1, 1);
                    // Particle scale is drawn between particleSize and twice that.
                    newSprite.Scale = Randomizer.NextFloat(particleSize, particleSize * 2);
                    newSprite.Velocity = (sprite.Velocity / 2) + new Vector2(Randomizer.NextFloat(-explosionSize, explosionSize), Randomizer.NextFloat(-explosionSize, explosionSize));
                    newSprite.Acceleration = -1 * newSprite.Velocity / 5 + new Vector2(Randomizer.NextFloat(-100, -10), 0);
                }
            }
        }

        /// <summary>
        /// Explodes with smoke.
        /// </summary>
        /// <param name="position">The position.</param>
        private void explodeWithSmoke(Vector2 position)
        {
            // Five pieces, each with its own explosion sound; the pieces then emit puffs each tick
            // until they fade.
            for (int i = 0; i < 5; ++i)
            {
                // The pool gives none back while every smoking shrapnel is still in use.
                Sprite shrapnel = nextSpriteFromArray(this.smokingShrapnels);
                if (shrapnel == null)
                    continue;
                // Debris falls with the player's gravity and drifts left at Width/100; a 1280-px
                // screen gives -12.8.
                shrapnel.Acceleration = new Vector2(-ScreenDimensions.Width / 100, this.difficulty_player_gravity);
                shrapnel.Alpha = 1.0F;
                shrapnel.Enabled = true;
                // Fades each piece out over 2 s; the smoking loop in Update stops once it is
                // disabled.
                shrapnel.FadeOut(TimeSpan.FromSeconds(2));
                shrapnel.Position = position;
                // x velocity is -150 to 50, so most pieces fly backward; y velocity is ±500.
                shrapnel.Velocity = new Vector2(Randomizer.NextFloat(-150.0F, 50.0F), Randomizer.NextFloat(-500.0F, 500.0F));
                shrapnel.Visible = true;
                // Plays at 0.4 volume with a random pitch of ±0.2, once per piece.
                this.soundEffectExplode.Play(0.4F, Randomizer.NextFloat(-0.2F, 0.2F), 0);
            }
        }
        #endregion

        /// <summary>
        /// Gets the index of the gesture for level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns>the index.</returns>
        private int getGestureIndexForLevel(int level)
        {
            // Maps levels 1-9 to a fixed order of the nine gestures; level 2 gets gesture 6.
            int[] lookupTable = new int[] { 1, 6, 3, 4, 5, 2, 7, 8, 9 };
            int result;

            // Level must be at least 1: level 0 or below would index -1 or less and throw.
            if (level <= lookupTable.Length)
            {
                result = lookupTable[level - 1];
            }
            else
            {
                // Above level 9 it draws 1 to 9 until the result differs from the previous one;
                // with nine choices this ends quickly.
                do
                {
                    result = Randomizer.Instance.Next(1, GIRL_NUM_GESTURES + 1);
                }
                while (result == this.lastGestureIndexUsed);
            }

            // Remembered so the next random pick can avoid repeating it.
            this.lastGestureIndexUsed = result;
            return result;
        }

        /// <summary>
        /// Hides the all.
        /// </summary>
        /// <param name="sprites">The sprites.</param>
        private void HideAll(List<Sprite> sprites)
        {
            // Level-only lists are null outside their level, so null is accepted and ignored.
            if (sprites == null)
            {
                return;
            }
            // Disabling a sprite also returns it to its pool for nextSpriteFromArray.
            foreach (Sprite sprite in sprites)
            {
                sprite.Enabled = false;
                sprite.Visible = false;
            }
        }

        /// <summary>
        /// Lightnings the strike at.
        /// </summary>
        /// <param name="destination">The destination.</param>
        private void LightningStrikeAt(Vector2 destination)
        {
            // Maps screen coordinates onto the bolt's -20..20 space: x = 0 gives -20, x = Width
            // gives 20, so with a 1280-px screen x = 640 maps to 0. y is mapped the same way.
            this.lightningBolt.Destination = new Vector2((destination.X / ScreenDimensions.Width * 40) - 20, (destination.Y / ScreenDimensions.Height * 40) - 20);
            // The bolt starts at a random x in -20..20 at y = 20, the far edge from a strike at
            // the top.
            this.lightningBolt.Source = new Vector2(Randomizer.NextFloat(-20, 20), 20);
            this.lightningBolt.Alpha = 1.0F;
            // Fades at a random rate of 1 to 5 per unit, so a strike lasts between 0.2 and 1
            // units.
            this.lightningBolt.AlphaVelocity = Randomizer.NextFloat(-5, -1);
            this.lightningBolt.Enabled = true;
            this.lightningBolt.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.lightningBolt.Visible = true;
            // Close thunder at a random volume of 0.5 to 1 and pitch of ±0.5.
            this.soundEffectThunderClose.Play(Randomizer.NextFloat(0.5F, 1.0F), Randomizer.NextFloat(-0.5F, 0.5F), 0.0F);
            // A white flash through the screen fader, fading out over 0.1 to 0.3 s.
            this.screenFader.Color = Color.White;
            this.screenFader.FadeOut(Randomizer.NextFloat(0.1F, 0.3F));
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        protected override void LoadContent()
        {
            // Sound effects come from the game's shared Content manager, so startLevel's unload of
            // the level manager does not free them.
            this.soundEffectExplode = Game.Content.Load<SoundEffect>("Shotgun blast");
            this.soundEffectGirlDied = Game.Content.Load<SoundEffect>("GirlDiedEcho");
            this.soundEffectLaser = Game.Content.Load<SoundEffect>("laserfire3");
            this.soundEffectPause = Game.Content.Load<SoundEffect>("pause2");
            this.soundEffectPowerup = Game.Content.Load<SoundEffect>("powerup");
            this.soundEffectShot = Game.Content.Load<SoundEffect>("Photon gun shot");
            this.soundEffectThunderClose = Game.Content.Load<SoundEffect>("thunder_14");
            this.soundEffectThunderDistant = Game.Content.Load<SoundEffect>("thunder03");

            SpriteFont segoeWp72 = Game.Content.Load<SpriteFont>("Segoe WP Semibold 72");
            // Level number label in the large font; its position is overwritten each tick from
            // levelTextProxySprite.
            this.levelLabel = new TextHelper(segoeWp72, "", new Vector2(ScreenDimensions.MaxX, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1.0F, Color.White);
            this.levelLabel.Depth = DEPTH_LABELS;
            this.levelLabel.Visible = false;

            SpriteFont mediumfont = Game.Content.Load<SpriteFont>("MediumFont");
            // The same label shows PAUSED, GAME OVER or LEVEL COMPLETE; the next lines re-centre
            // it and hide it.
            this.pauseLabel = new TextHelper(mediumfont, "PAUSED", new Vector2(ScreenDimensions.MaxX, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1.0F, Color.White);
            this.pauseLabel.Depth = DEPTH_PAUSE_LABEL;
            this.pauseLabel.fontPosition = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.pauseLabel.Visible = false;

            // Second level label, showing the level name; it follows levelText2ProxySprite.
            this.levelLabel2 = new TextHelper(mediumfont, "", new Vector2(ScreenDimensions.MaxX, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1.0F, Color.White);
            this.levelLabel2.Depth = DEPTH_LABELS;
            this.levelLabel2.Visible = false;

            SpriteFont scoreFont = Game.Content.Load<SpriteFont>("ScoreFont");
            // Three hidden labels 100 px apart above the bottom margin, added in the order that
            // Draw indexes them.
            for (int i = 0; i < 3; ++i)
            {
                TextHelper thisTextHelper = new TextHelper(scoreFont, "PAUSED", new Vector2(ScreenDimensions.MaxX, ScreenDimensions.MidY), TextAlignment.MiddleLeft, 1.0F, Color.White);
                thisTextHelper.Depth = DEPTH_POWERUPLABELS;
                thisTextHelper.fontPosition = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.1F) + 30 + (i * 100), ScreenDimensions.MaxY - (ScreenDimensions.Height * 0.1F));
                thisTextHelper.Visible = false;
                powerupLabels.Add(thisTextHelper);
            }

            // Score at the top-left margin (10% in from both edges); the guitar icons line up
            // under it.
            this.scoreLabel = new TextHelper(scoreFont, "", new Vector2(ScreenDimensions.MaxX, ScreenDimensions.MidY), TextAlignment.MiddleLeft, 1.0F, Color.White);
            this.scoreLabel.Depth = DEPTH_LABELS;
            this.scoreLabel.fontPosition = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.1F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.1F));
            this.scoreLabel.Visible = true;

            // High score centred at the same height as the score.
            this.highScoreLabel = new TextHelper(scoreFont, "", new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1.0F, Color.White);
            this.highScoreLabel.Depth = DEPTH_LABELS;
            this.highScoreLabel.fontPosition = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MinY + (ScreenDimensions.Height * 0.1F));
            this.highScoreLabel.Visible = true;

            // Runs after the fields above are set.
            base.LoadContent();
        }

        /// <summary>
        /// Gets the sprite from array.
        /// </summary>
        /// <param name="anArray">A array.</param>
        /// <returns>the sprite.</returns>
        public static Sprite nextSpriteFromArray(List<Sprite> anArray)
        {
            // Linear scan for the first disabled sprite; Enabled == false is the only sign that a
            // pool slot is free.
            foreach (Sprite sprite in anArray)
            {
                if (!sprite.Enabled)
                {
                    // Reset clears the previous use; callers set position and motion after the
                    // call, because Reset would wipe anything set before it.
                    sprite.Reset();
                    sprite.Enabled = true;
                    sprite.Visible = true;
                    return sprite;
                }
            }
            // Null means the pool is exhausted, and every caller checks for it before using the
            // result.
            return null;
        }

        /// <summary>
        /// Numbers the of visible sprites in array.
        /// </summary>
        /// <param name="anArray">A array.</param>
        /// <returns>the number.</returns>
        private int numVisibleSpritesInArray(List<Sprite> anArray)
        {
            // Counts Visible, not Enabled, so a shooter that is enabled but hidden does not count
            // toward the spawn limits.
            int result = 0;
            foreach (Sprite sprite in anArray)
            {
                if (sprite.Visible)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Resets the level.
        /// </summary>
        private void ResetLevel()
        {
            // start values
            this.background_mountain_distance = 0;
            // Hides the boss bar and icon; they come back when the T-Rex appears.
            this.bossStrengthBar.Enabled = false;
            this.bossStrengthBar.Visible = false;
            this.bossStrengthBarBackground.Enabled = false;
            this.bossStrengthBarBackground.Visible = false;
            this.bossIcon.Enabled = false;
            this.bossIcon.Visible = false;
            this.didShowFirstForegroundShooter = false;
            this.didShowFirstMountain = false;
            // Two or more players make spawns 1.5 times as frequent through the divisions in
            // Update.
            this.difficultyMultiplier = LogicalGamer.NumPlayers == 1 ? 1 : 1.5F;
            this.difficulty_obstacle_distance_since_previous = 0;
            this.difficulty_obstacles_enabled = false;
            // Baseline physics: gravity 20 per tick and y velocity clamped to ±400.
            this.difficulty_player_gravity = 20;
            this.difficulty_player_velocity_y_min = -400;
            this.difficulty_player_velocity_y_max = 400;
            this.difficulty_shooters_max = 0;
            this.difficulty_enemies_enabled = true;
            // Floor limits default to MaxY and MidY + H/7; level timelines override them.
            this.difficulty_floor_min_height = ScreenDimensions.MaxY;
            this.difficulty_floor_max_height = ScreenDimensions.MidY + (ScreenDimensions.Height / 7);
            this.difficulty_wall_variance = 60;
            // Scrolling stops until a level timeline sets a speed.
            this.difficulty_world_speed_x = 0;
            this.difficulty_world_speed_y = 0;
            this.distance_since_previous_wall_segment = 0;
            this.effect_ceiling_color = Color.Gray;
            this.effect_ceiling_flash = false;
            this.effect_ceiling_visible = false;
            this.effect_floor_color = Color.White;
            this.effect_floor_flash = false;
            this.effect_floor_visible = false;
            this.effect_equalizer_alt_color = Color.White;
            this.effect_equalizer_color = Color.White;
            // Equalizer bars scale to the full screen height by default.
            this.effect_equalizer_height = ScreenDimensions.Height;
            this.effect_equalizer_rainbow = false;
            this.effect_equalizer_visible = false;
            this.effect_foreground_shooter = false;
            this.effect_girl_floating = false;
            this.effect_girl_sitting = false;
            this.effect_girl_swinging = false;
            this.effect_girl_uplift = false;
            this.effect_lasershow = false;
            this.effect_lasershow_alt = false;
            this.effect_lightning = false;
            this.effect_locusts = false;
            this.effect_obstacle_lasers = false;
            this.effect_policecars = false;
            this.effect_pteranodons = false;
            this.effect_rain = false;
            this.effect_spotlights = false;
            // Goes through the effect_sun setter, which only ever enables the sun; setting it
            // false does not hide it. The sun is hidden just below.
            this.effect_sun = false;
            this.effect_trex = false;
            this.extraLifeCountForLevel = 0;
            this.wallProxyBottom.Enabled = false;
            this.wallProxyTop.Enabled = false;
            // Restores the default resting x in case level 2 left it moved right for the T-Rex.
            this.playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
            this.playerShield.Visible = false;

            // hide all
            this.HideAll(this.spotlights);
            // Level-only lists are null-safe here because HideAll ignores null.
            this.HideAll(this.background_mountains);
            // Single level sprites are null-checked one by one because they exist only in some
            // levels.
            if (this.background_sun != null)
            {
                this.background_sun.Enabled = false;
                this.background_sun.Visible = false;
            }
            this.HideAll(this.bullets);
            this.HideAll(this.enemies);
            this.HideAll(this.enemySwingingSprites);
            this.HideAll(this.equalizerBars);
            if (this.foregroundShooterSprite != null)
            {
                this.foregroundShooterSprite.Enabled = false;
                this.foregroundShooterSprite.Visible = false;
            }
            this.HideAll(this.foregroundShooterShots);
            this.HideAll(this.spritesGirlFloating);
            if (this.spriteGirlSitting != null)
            {
                this.spriteGirlSitting.Enabled = false;
                this.spriteGirlSitting.Visible = false;
            }
            this.HideAll(this.spritesGirlUplift);
            this.HideAll(this.lasershowbeams);
            this.HideAll(this.locusts);
            this.HideAll(this.powerups);
            this.HideAll(this.rain);
            this.HideAll(this.rocks);
            this.HideAll(this.pteranodons);
            this.HideAll(this.shrapnels);
            this.HideAll(this.shooters);
            if (this.background_sky != null)
            {
                this.background_sky.Enabled = false;
                this.background_sky.Visible = false;
            }
            this.HideAll(this.stars);
            if (this.trex != null)
            {
                this.trex.Enabled = false;
                this.trex.Visible = false;
            }
        }

        /// <summary>
        /// Sets the state of the pause.
        /// </summary>
        /// <param name="shouldPause">if set to <c>true</c> [should pause].</param>
        private void setPauseState(bool shouldPause)
        {
            // Clears the label text in both branches; pauseLabel is null before LoadContent.
            if (pauseLabel != null)
            {
                pauseLabel.FontText = "";
            }

            if (shouldPause)
            {
                this.isPaused = true;
                // Clears buffered input so the press that opened the pause does not also pick a
                // menu item.
                this.inputManager.Reset();
                // Shows the dialog with Resume as item 0 and Quit as item 1; Update reads the
                // chosen index when it closes.
                this.pauseDialog.Show(STRING_PAUSE_TITLE, STRING_PAUSE_ITEM0, STRING_PAUSE_ITEM1);
                if (pauseLabel != null)
                {
                    pauseLabel.Visible = true;
                }
                if (MediaPlayer.GameHasControl)
                {
                    // Pauses the song, so MediaPlayer.PlayPosition and with it the level timeline
                    // stop too.
                    MediaPlayer.Pause();
                }
            }
            else
            {
                this.isPaused = false;
                if (pauseLabel != null)
                {
                    pauseLabel.Visible = false;
                }
                if (MediaPlayer.GameHasControl)
                {
                    // Resumes the song and with it the timeline.
                    MediaPlayer.Resume();
                }
                this.pauseDialog.Hide();
            }

            // Camera jitter is off while paused and turned back on when play resumes.
            if (this.isPaused)
            {
                MyGame.GlobalCamera2D.JitterEnabled = false;
            }
            else
            {
                MyGame.GlobalCamera2D.JitterEnabled = true;
            }
        }

        /// <summary>
        /// Starts the level.
        /// </summary>
        private void startLevel()
        {
            // Stops the previous level's song before content is unloaded.
            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Stop();
            }

            // Hides and resets the old level's sprites while the fields still point at them; the
            // fields are dropped only after this call.
            this.ResetLevel();

            // Frees every asset loaded through the level manager. The sprites that used them are
            // removed from components right after, so nothing draws them.
            levelContentManager.Unload();
            foreach (Sprite sprite in levelComponents)
            {
                components.Remove(sprite);
            }
            levelComponents.Clear();
            // Drops references to the old level's sprites; HideAll and the null checks treat null
            // as "not in this level".
            this.background_mountains = null;
            this.background_sun = null;
            this.enemySwingingSprites = null;
            this.foregroundShooterSprite = null;
            this.foregroundShooterShots = null;
            this.locusts = null;
            this.policeCarSprites = null;
            this.spriteGirlSitting = null;
            this.spritesGirlFloating = null;
            this.spritesGirlUplift = null;
            this.trex = null;

            // Clears the name and the announced flag so the new level announces itself once.
            this.levelName = "";
            this.level_was_announced = false;
            this.levelLabel.Visible = false;
            this.levelLabel2.Visible = false;
            this.levelTextProxySprite.Enabled = false;
            this.levelText2ProxySprite.Enabled = false;

            this.timeSinceLevelStart = TimeSpan.Zero;
            // Fallback duration; each level case below replaces it with 600 s.
            this.timeUntilNextLevel = TimeSpan.FromSeconds(60);

            // initialize in the background
            for (int i = 1; i < this.level; i++)
            {
                // Deferred sprites queued for earlier levels are initialized now on this thread,
                // so starting at a later level still initializes them.
                if (this.componentsToBackgroundInitialize.ContainsKey(i) && this.componentsToBackgroundInitialize[i].Count > 0)
                {
                    this.StartLevelBackgroundTask(this.componentsToBackgroundInitialize[i]);
                }
            }

            // Random squares are off for every level set up here.
            this.difficulty_enemies_enabled = false;

            switch (this.level)
            {
                case 1:
                    #region Level 1: helicopter 1 player

                    // Song and BPM go together: the beat windows in Update use musicBPM against
                    // the song's play position.
                    this.backgroundMusic = this.levelContentManager.Load<Song>("songs\\fast forward 3min");
                    this.musicBPM = 90.01;
                    // All four enemy colours are used.
                    this.difficulty_num_colors = 4;
                    this.difficulty_enemy_frequency = 75;
                    // Initial scroll speed; the timeline sets -800 from the first tick of music.
                    this.difficulty_world_speed_x = -400;
                    this.difficulty_tunnel_minheight = 600;
                    this.timeUntilNextLevel = TimeSpan.FromSeconds(600);
                    this.levelName = "rocket party";

                    // mountains in the background
                    this.background_mountains = new List<Sprite>();
                    // Four mountain sprites, recycled by the mountain spawner in Update.
                    for (int i = 0; i < 4; i++)
                    {
                        Sprite mountain = new Sprite(Game, "background_mountains");
                        mountain.Depth = DEPTH_BACKGROUND_MID;
                        mountain.Enabled = false;
                        mountain.Scale = 1.0F;
                        mountain.Visible = false;
                        this.background_mountains.Add(mountain);
                        this.components.Add(mountain);
                    }

                    // background_sky
                    this.background_sky = new SkySprite(Game);
                    this.background_sky.CloudDepth = DEPTH_CLOUDS;
                    this.background_sky.Depth = DEPTH_BACKGROUND;
                    this.background_sky.Enabled = true;
                    this.background_sky.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                    this.background_sky.Visible = true;
                    this.components.Add(this.background_sky);

                    // girl floating
                    this.spritesGirlFloating = new List<Sprite>();
                    // Floating girls have 15 frames (0-14) and are spawned by the floating-girl
                    // code in Update.
                    for (int i = 0; i < NUM_GIRLS_FLOATING; ++i)
                    {
                        AnimatedSprite girl3_floating = new AnimatedSprite(Game);
                        for (int j = 1; j <= 15; ++j)
                        {
                            girl3_floating.AddFrame("enemy_floating_" + j.ToString("D4"));
                        }
                        girl3_floating.Depth = DEPTH_FOREGROUND;
                        girl3_floating.Enabled = false;
                        girl3_floating.MinFrameIndex = 0;
                        girl3_floating.MaxFrameIndex = 14;
                        girl3_floating.Visible = false;
                        this.spritesGirlFloating.Add(girl3_floating);
                        this.components.Add(girl3_floating);
                    }

                    // girl3 sitting
                    AnimatedSprite girl3_sitting = new AnimatedSprite(Game);
                    // Sixteen frames, numbered 0 to 15, unlike the 1-based runs above.
                    for (int i = 0; i <= 15; ++i)
                    {
                        girl3_sitting.AddFrame("enemy_sitting" + i.ToString("D4"));
                    }
                    girl3_sitting.Depth = DEPTH_ENEMIES;
                    girl3_sitting.Enabled = false;
                    girl3_sitting.MinFrameIndex = 0;
                    girl3_sitting.MaxFrameIndex = 15;
                    girl3_sitting.Visible = false;
                    this.spriteGirlSitting = girl3_sitting;
                    this.components.Add(this.spriteGirlSitting);

                    // girl3 uplifting
                    this.spritesGirlUplift = new List<Sprite>();
                    // Twenty uplift sprites with 30 frames each, launched from below the floor.
                    for (int i = 0; i < 20; ++i)
                    {
                        AnimatedSprite girl3_uplift = new AnimatedSprite(Game);
                        for (int j = 1; j <= 30; ++j)
                        {
                            girl3_uplift.AddFrame("enemy_uplifting_" + j.ToString("D4"));
                        }
                        girl3_uplift.DebugName = "spriteGirlUplift";
                        girl3_uplift.Depth = DEPTH_FOREGROUND;
                        girl3_uplift.Enabled = false;
                        girl3_uplift.MinFrameIndex = 0;
                        girl3_uplift.MaxFrameIndex = 29;
                        girl3_uplift.Visible = false;
                        this.spritesGirlUplift.Add(girl3_uplift);
                        this.components.Add(girl3_uplift);
                    }

                    // locusts
                    this.locusts = new List<Sprite>();
                    // Each locust flaps between its two frames at its own random rate, though
                    // Update also picks a random frame every tick.
                    for (int i = 0; i < NUM_LOCUSTS; ++i)
                    {
                        AnimatedSprite locust = new AnimatedSprite(Game);
                        locust.AddFrame("locust1");
                        locust.AddFrame("locust2");
                        locust.Depth = DEPTH_LOCUSTS;
                        locust.Enabled = false;
                        locust.FrameIndex = 0;
                        locust.FrameIndexVelocity = Randomizer.NextFloat(1 / 4F, 1);
                        locust.MinFrameIndex = 0;
                        locust.MaxFrameIndex = 1;
                        locust.Visible = false;
                        this.locusts.Add(locust);
                        this.components.Add(locust);
                    }

                    // police car
                    this.policeCarSprites = new List<Sprite>();
                    // Only one police car, so the police effect re-spawns it whenever it is free.
                    for (int i = 0; i < 1; ++i)
                    {
                        PoliceCarSprite policeCarSprite = new PoliceCarSprite(Game);
                        policeCarSprite.Depth = DEPTH_FOREGROUND;
                        this.policeCarSprites.Add(policeCarSprite);
                        this.components.Add(policeCarSprite);
                    }

                    // sun
                    this.background_sun = new SunSprite(Game);
                    this.background_sun.DebugName = "background_sun";
                    this.background_sun.Depth = DEPTH_BACKGROUND_REAR;
                    this.background_sun.Enabled = false;
                    // The sun starts below the bottom edge (128 px scaled for the device) and
                    // moves to targets that the timeline sets through effect_sun_target.
                    this.background_sun.Position = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.75F), ScreenDimensions.MaxY + (128 * ScreenDimensions.GetScaleFactor(this.Game.GraphicsDevice)));
                    this.background_sun.Scale = 2;
                    this.background_sun.Visible = false;
                    this.components.Add(this.background_sun);

                    #endregion

                    break;
                case 2:
                    #region Level 2: dinosaur

                    // Level 2 has no difficulty_num_colors assignment and keeps the field's
                    // existing value.
                    this.backgroundMusic = this.levelContentManager.Load<Song>("songs\\blvd");
                    this.musicBPM = 129.03;
                    this.difficulty_world_speed_x = -400;
                    this.levelName = "dino party";
                    // The roar sound is loaded through the game's shared manager.
                    this.soundEffectTrex = Game.Content.Load<SoundEffect>("Trex2");
                    this.timeUntilNextLevel = TimeSpan.FromSeconds(600);

                    // background_sky
                    this.background_sky = new SkySprite(Game);
                    this.background_sky.CloudDepth = DEPTH_CLOUDS;
                    // Level 2 tints its sky light pink.
                    this.background_sky.Color = Color.LightPink;
                    this.background_sky.Depth = DEPTH_BACKGROUND;
                    this.background_sky.Enabled = true;
                    this.background_sky.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                    this.background_sky.Visible = true;
                    this.components.Add(this.background_sky);

                    // mountains in the background
                    this.background_mountains = new List<Sprite>();
                    // Volcanoes take the place of mountains, driven by the same spawner.
                    for (int i = 0; i < 4; i++)
                    {
                        Sprite mountain = new Sprite(Game, "level2_volcano");
                        mountain.Depth = DEPTH_BACKGROUND_MID;
                        mountain.Enabled = false;
                        mountain.Scale = 1.0F;
                        mountain.Visible = false;
                        this.background_mountains.Add(mountain);
                        this.components.Add(mountain);
                    }

                    // enemy swinging bars
                    this.enemySwingingSprites = new List<Sprite>();
                    // Two swinging enemies, shown by the swinging spawner on a OneIn(120) draw.
                    for (int i = 0; i < 2; ++i)
                    {
                        EnemySwingingSprite enemySwingingSprite = new EnemySwingingSprite(Game);
                        enemySwingingSprite.DebugName = "enemy_swinging";
                        enemySwingingSprite.Depth = DEPTH_GIRL_SWINGING;
                        enemySwingingSprite.Enabled = false;
                        enemySwingingSprite.Visible = false;
                        this.enemySwingingSprites.Add(enemySwingingSprite);
                        this.components.Add(enemySwingingSprite);
                    }

                    // foreground shooter
                    this.foregroundShooterSprite = new ForegroundShooterSprite(Game);
                    this.foregroundShooterSprite.Depth = DEPTH_FOREGROUND;
                    this.foregroundShooterSprite.Enabled = false;
                    this.foregroundShooterSprite.Visible = false;
                    this.components.Add(foregroundShooterSprite);

                    // foreground shooter shots
                    this.foregroundShooterShots = new List<Sprite>();
                    // Ten shot sprites that disable themselves automatically; each firing takes
                    // two.
                    for (int i = 0; i < 10; ++i)
                    {
                        Sprite shot = new Sprite(Game, "foreground_shooter_shot");
                        shot.ShouldDisableAutomatically = true;
                        shot.Depth = DEPTH_FOREGROUND + 0.0001F;
                        shot.Enabled = false;
                        shot.Visible = false;
                        this.foregroundShooterShots.Add(shot);
                        this.components.Add(shot);
                    }

                    // pteranodons in the background
                    this.pteranodons = new List<Sprite>();
                    // Fifty pteranodons, launched while effect_pteranodons is on.
                    for (int i = 0; i < 50; i++)
                    {
                        Pteranodon pteranodon = new Pteranodon(Game);
                        pteranodon.Depth = DEPTH_ENEMIES;
                        this.components.Add(pteranodon);
                        this.pteranodons.Add(pteranodon);
                    }

                    // trex
                    this.trex = new TRexSprite(Game);
                    this.trex.DebugName = "trex";
                    this.trex.Depth = DEPTH_TREX;
                    this.trex.Enabled = false;
                    this.trex.Visible = false;
                    this.components.Add(this.trex);
                    // The proxy marks where the T-Rex steers; Update keeps it within 300 px of the
                    // left edge.
                    this.trexProxySprite = new Sprite(Game, null);
                    this.trexProxySprite.DebugName = "T-Rex proxy sprite";
                    this.trexProxySprite.Enabled = false;
                    this.trexProxySprite.Visible = false;
                    this.components.Add(this.trexProxySprite);
                    // Reset first, so the settings below are not wiped.
                    this.trex.Reset();
                    this.trex.Enabled = true;
                    this.trex.FlipHorizontally = true;
                    // Starts at BOSS_MAX_STRENGTH (400).
                    this.trex.Strength = BOSS_MAX_STRENGTH;
                    this.trex.Visible = true;
                    this.trex.Position = new Vector2(ScreenDimensions.MinX - 512, ScreenDimensions.MidY);
                    this.trexDidAppear = false;
                    this.trexProxySprite.Enabled = true;
                    // Starts the proxy at MinX + 300 on the middle line.
                    this.trexProxySprite.Position = new Vector2(ScreenDimensions.MinX + 300, ScreenDimensions.MidY);
                    
                    // trex shooter
                    ShooterSprite trexShooter = (ShooterSprite)nextSpriteFromArray(this.shooters);
                    trexShooter.BoardVisible = false;
                    trexShooter.Color = Color.Yellow;
                    trexShooter.Depth = DEPTH_ENEMIES;
                    // GirlIndex 2 makes this shooter fire the five-shot spread.
                    trexShooter.GirlIndex = 2;
                    trexShooter.IsTrexShooter = true;
                    trexShooter.ShotColor = Color.Yellow;
                    trexShooter.Strength = 100;
                    // Placed at the T-Rex's shooter point; while the T-Rex is enabled, Update
                    // re-pins its proxy there each tick and the shooter snaps to the proxy.
                    trexShooter.Position = this.trex.ShooterPosition;
                    trexShooter.ProxySprite = nextSpriteFromArray(this.enemyProxies);
                    trexShooter.ProxySprite.Position = this.trex.ShooterPosition;
                    trexShooter.ProxySprite.Visible = false;

                    #endregion

                    break;
            }

            // Integer frames per tunnel segment: 70 / (-400 / 60) = -10.5, which truncates to -10
            // for both levels.
            this.tunnelFramesPerSegment = (int)(70 / (this.difficulty_world_speed_x / 60));
            // The floor line starts at the bottom edge, so the first floor rocks appear there.
            this.wallProxyBottom.Position = new Vector2(ScreenDimensions.MaxX, ScreenDimensions.MaxY);

            // Every sprite not yet initialized, which here means the level sprites just added,
            // loads through the level manager and is recorded for removal at the next startLevel.
            foreach (Sprite sprite in this.components)
            {
                if (!sprite.DidInitialize)
                {
                    sprite.AlternateContentManager = this.levelContentManager;
                    sprite.Initialize();
                    this.levelComponents.Add(sprite);
                }
            }

            // go
            this.gameMode = GameModeType.Playing;
            // Music starts only when this is the configured start level.
            if (MediaPlayer.GameHasControl && this.level == CONFIG_START_LEVEL)
            {
                MediaPlayer.Play(this.backgroundMusic);
            }

            // Sprites deferred for this level are initialized on a thread-pool thread while play
            // continues.
            if (this.componentsToBackgroundInitialize.ContainsKey(this.level))
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartLevelBackgroundTask), this.componentsToBackgroundInitialize[this.level]);

            // Fades in from black over 2 s; the pause key is ignored while the fader is visible.
            this.screenFader.Color = Color.Black;
            this.screenFader.FadeOut(2);
        }

        /// <summary>
        /// Starts the level content load task.
        /// </summary>
        /// <param name="arg">The arg.</param>
        private void StartLevelBackgroundTask(object arg)
        {
            // The argument must be a List<Sprite>. The loop casts each entry to AnimatedSprite,
            // which is the only type InitializeInBackground accepts.
            List<Sprite> list = (List<Sprite>)arg;
            foreach (AnimatedSprite sprite in list)
            {
                // Restores the flag that InitializeInBackground cleared, so Initialize does its
                // work this time.
                sprite.ShouldInitialize = true;
                sprite.Initialize();
            }
            // Emptying the list makes later startLevel calls see Count 0 and skip this level's
            // group.
            list.Clear();
        }

        /// <summary>
        /// Starts the life.
        /// </summary>
        private void startLife()
        {
            // Spends a life first. With 5 lives this leaves 4, and the fifth call after that
            // reaches -1 and ends the game, so five lives are played.
            this.lives--;
            if (this.lives < 0)
            {
                // Below zero there is no life to start.
                this.GameOver();
                return;
            }

            // The icon at the new lives index slides right and fades out over 0.5 s, which keeps
            // visible icons equal to lives.
            this.guitarIcons[lives].Velocity = new Vector2(50, 0);
            this.guitarIcons[lives].FadeOut(TimeSpan.FromSeconds(0.5));

            // Clears the board's death spin and fall and fades it back in.
            this.board.Acceleration = Vector2.Zero;
            this.board.RotationVelocity = 0;
            this.board.FadeIn(TimeSpan.FromSeconds(1));

            // int.MinValue marks normal flight: Player1InNormalMode, the thrust code and the frame
            // picker test for it.
            this.girl.MinFrameIndex = int.MinValue;
            this.girl.FrameIndex = 0;
            // The girl enters from one player-width left of the screen at mid height; the spring
            // toward playerPositionBaseX pulls her in.
            this.girl.Position = new Vector2(ScreenDimensions.MinX - player.Width, ScreenDimensions.MidY);
            this.girl.Enabled = true;
            this.girl.IsDead = false;
            this.girl.Visible = true;
            this.girl.Acceleration = Vector2.Zero;
            this.girl.Velocity = Vector2.Zero;

            // The invisible physics sprite is re-enabled and moved to the girl's start point.
            this.player.Enabled = true;
            this.player.Position = this.girl.Position;
            this.player.Velocity = Vector2.Zero;

            // Puts the target 500 px ahead of the girl.
            this.target.Position = this.girl.Position + new Vector2(ROCKETGIRL_TARGET_OFFSET_X, ROCKETGIRL_TARGET_OFFSET_Y);
            this.target.Visible = true;

            this.player_dead = false;
            this.player_did_take_control = false;
            // Three seconds of invincibility under the spinning shield. Collision checks run only
            // once this reaches zero.
            this.player_invincible = TimeSpan.FromSeconds(3);
            this.playerShield.Alpha = 1.0F;
            this.playerShield.AlphaVelocity = 0;
            this.playerShield.Enabled = true;
            this.playerShield.Visible = true;

            // Playing resumes the music on the first tick shorter than 1 s.
            this.shouldResumeMediaPlayer = true;
            this.gameMode = GameModeType.Playing;
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime)
        {
            // GameLevelScreen-specific updates
            if (this.gameMode == GameModeType.Activating)
            {
                // The first Update after a Draw builds the level; until then nothing else runs.
                if (this.didDraw)
                {
                    this.Activate_PostDraw();
                }
                else
                {
                    return;
                }
            }

            if (this.isShowingUpgradeDialog)
            {
                // While the upgrade dialog is open, only the dialog updates.
                if (this.upgradeDialog.Enabled)
                {
                    this.upgradeDialog.Update(gameTime);
                    return;
                }
                else
                {
                    // Item 0, chosen and not cancelled, asks the owner to upgrade and leaves the
                    // screen.
                    if (!this.upgradeDialog.DidCancel && this.upgradeDialog.SelectedIndex == 0)
                    {
                        this.soundEffectPause.Play(0.5F, 0, 0);
                        this.ShouldUpgrade = true;
                        this.Deactivate();
                        return;
                    }
                    else
                    {
                        // Any other outcome closes the dialog and resumes the song.
                        this.soundEffectPause.Play(0.5F, 0, 0);
                        this.upgradeDialog.Hide();
                        this.isShowingUpgradeDialog = false;
                        if (MediaPlayer.GameHasControl)
                        {
                            MediaPlayer.Resume();
                        }
                        return;
                    }
                }
            }

            // Pause input is ignored during game over, while a fade is on screen and while the
            // upgrade dialog is up.
            if (this.gameMode != GameModeType.GameOver && !this.screenFader.Visible && !this.isShowingUpgradeDialog)
            {
                // Start on player one's pad or Escape toggles the pause.
                if (inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Start) || inputManager.DidPressKey(Keys.Escape))
                {
                    this.soundEffectPause.Play(0.5F, 0, 0);
                    this.setPauseState(!this.isPaused);
                }

                // Losing focus forces a pause, but regaining focus does not unpause.
                if (!this.Game.IsActive && !this.isPaused)
                {
                    this.setPauseState(true);
                }
            }

            // While paused, only the dialog updates and the rest of Update is skipped.
            if (this.isPaused)
            {
                // A disabled dialog means the player closed it.
                if (!pauseDialog.Enabled)
                {
                    // Quit (item 1) ends the run through Deactivate.
                    if (!pauseDialog.DidCancel && pauseDialog.SelectedIndex == 1)
                    {
                        this.soundEffectPause.Play(0.5F, 0, 0);
                        this.Deactivate();
                        return;
                    }
                    else
                    {
                        // Resume or cancel unpauses.
                        this.soundEffectPause.Play(0.5F, 0, 0);
                        this.setPauseState(false);
                        return;
                    }
                }
                else
                {
                    // The dialog is still open, so it handles its input.
                    pauseDialog.Update(gameTime);
                    return;
                }
            }

            // Counts unpaused ticks; several effects act on even ticks only.
            ++this.tickCounter;

            // Both timers advance only when the game is neither paused nor waiting in a dialog.
            this.timeSinceLevelStart += gameTime.ElapsedGameTime;
            this.timeUntilNextLevel -= gameTime.ElapsedGameTime;

            // Elapsed time relative to a 60 fps tick: 1 at 60 fps and 2 at 30 fps. Per-tick forces
            // are multiplied by it.
            float frameRateScale = ((float)gameTime.ElapsedGameTime.TotalSeconds / (1.0F / 60.0F));

            // Published for other classes through the WorldSpeed property.
            _worldSpeed = new Vector2(this.difficulty_world_speed_x, this.difficulty_world_speed_y);

            switch (this.gameMode)
            {
                #region Playing

                case GameModeType.Playing:
                    {
                        #region general updates

                        // flash on notes
                        TimeSpan time = MediaPlayer.PlayPosition;

                        // resume the music once the frame rate has settled
                        if (this.shouldResumeMediaPlayer && gameTime.ElapsedGameTime.TotalSeconds < 1)
                        {
                            // Cleared first, so Resume happens once per life. The death handler
                            // clears it too, which keeps the song paused until the next life.
                            this.shouldResumeMediaPlayer = false;
                            if (MediaPlayer.GameHasControl)
                            {
                                MediaPlayer.Resume();
                            }
                        }

                        // True in the first tenth of each beat. At 90.01 BPM and 10 s in, 0.1667
                        // min × 90.01 = 15.0017 beats, fraction 0.0017, so it flashes; the window
                        // is about 67 ms, about 4 ticks.
                        bool shouldFlash = ((time.TotalMinutes * this.musicBPM) % 1) < 0.1;
                        // The same test at double tempo, true at each half-beat.
                        bool shouldFlashQuickly = ((time.TotalMinutes * (this.musicBPM * 2)) % 1) < 0.1;

                        // level updates
                        switch (this.level)
                        {
                            case 1:
                                {
                                    #region level test pattern

                                    // Every threshold below is tested each tick, and every block
                                    // already passed runs in order. Later blocks override earlier
                                    // ones, so each field holds the value from the latest
                                    // threshold that set it.
                                    if (time.TotalSeconds > 0)
                                    {
                                        this.background_sky.Color = Color.White;
                                        this.difficulty_floor_max_height = ScreenDimensions.MaxY - 100;
                                        this.difficulty_world_speed_x = -800;
                                        this.effect_background_mid_color = Color.White;
                                        this.effect_background_speed_x = -800;
                                    }
                                    // The flag makes the announcement run once even though its
                                    // threshold stays true.
                                    if (time.TotalSeconds > 1 && !this.level_was_announced)
                                    {
                                        this.level_was_announced = true;
                                        this.levelLabel.FontText = "LEVEL " + this.level;
                                        this.levelLabel.Visible = true;
                                        this.levelTextProxySprite.Enabled = true;
                                        // Starts 1000 px right of the edge, halfway between MidY
                                        // and MaxY; the label velocity code then slides it left.
                                        this.levelTextProxySprite.Position = new Vector2(ScreenDimensions.MaxX + 1000, (ScreenDimensions.MaxY - ScreenDimensions.MidY) / 2 + ScreenDimensions.MidY);
                                        this.levelTextProxySprite.Velocity = new Vector2(-200, 0);
                                        this.levelLabel2.FontText = this.levelName;
                                        this.levelLabel2.Visible = true;
                                        this.levelText2ProxySprite.Enabled = true;
                                        this.levelText2ProxySprite.Position = new Vector2(ScreenDimensions.MaxX + 1500, ScreenDimensions.MidY);
                                        this.levelText2ProxySprite.Velocity = new Vector2(-200, 0);
                                    }
                                    // From 6 s: one shooter, timed obstacles and the floor.
                                    if (time.TotalSeconds > 6)
                                    {
                                        this.difficulty_shooters_max = 1;
                                        this.difficulty_shooters_frequency = 60;
                                        this.difficulty_shooters_shot_frequency = 270;
                                        this.difficulty_shooters_shot_speed = 500;

                                        this.difficulty_obstacles_enabled = true;
                                        this.difficulty_obstacle_distance_x = 1500;

                                        this.effect_obstacle_lasers = true;
                                        this.effect_obstacle_lasers_color = Color.Red;
                                        this.effect_obstacle_lasers_length = 100;

                                        this.effect_floor_color = Color.Gray;
                                        this.effect_floor_flash = false;
                                        this.effect_floor_visible = true;
                                    }
                                    // From 10 s the sun rises toward three-quarters across and a
                                    // quarter down; later blocks move it.
                                    if (time.TotalSeconds > 10)
                                    {
                                        this.effect_sun = true;
                                        this.effect_sun_color = Color.White;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.75F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.25F));
                                    }
                                    // Raises the minimum floor height to a quarter screen above
                                    // the bottom.
                                    if (time.TotalSeconds > 15)
                                    {
                                        this.difficulty_floor_min_height = ScreenDimensions.MaxY - (ScreenDimensions.Height / 4);
                                    }
                                    // Lowers the shooter limit to zero, and excess shooters are
                                    // struck by lightning.
                                    if (time.TotalSeconds > 16)
                                    {
                                        this.difficulty_shooters_max = 0;
                                    }
                                    // Lightning starts and the sun starts to sink.
                                    if (time.TotalSeconds > 20)
                                    {
                                        this.effect_lightning = true;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.75F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.4F));
                                    }
                                    // From 27 s: night colours, police lights, rain and
                                    // spotlights.
                                    if (time.TotalSeconds > 27)
                                    {
                                        this.background_sky.Color = Color.LightGray;
                                        this.effect_background_mid_color = Color.Gray;
                                        this.effect_floor_color = Color.DarkGray;
                                        this.difficulty_floor_max_height = ScreenDimensions.MidY + 100;
                                        this.difficulty_tunnel_minheight = 600;
                                        this.effect_girl_sitting = false;
                                        this.effect_lasershow_alt = true;
                                        this.effect_lasershow_alt_color = Color.Red;
                                        this.effect_lightning = false;
                                        this.effect_obstacle_lasers = true;
                                        this.effect_obstacle_lasers_color = Color.White;
                                        this.effect_obstacle_lasers_length = 200;
                                        this.effect_policecars = true;
                                        this.effect_rain = true;
                                        // 92.3 degrees, nearly straight down with a slight drift
                                        // left.
                                        this.effect_rain_angle = (float)(92.3 * (Math.PI / 180));
                                        this.effect_rain_color = Color.LightBlue;
                                        this.effect_rain_drop_length = 10;
                                        this.effect_rain_drop_thickness = 2;
                                        this.effect_rain_frequency = 80;
                                        this.effect_rain_speed = 400;
                                        this.effect_spotlights = true;
                                        this.effect_spotlights_color = Color.White;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.75F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.75F));
                                    }
                                    // From 38 s: two shooters firing twice as often, and a
                                    // narrower tunnel.
                                    if (time.TotalSeconds > 38)
                                    {
                                        this.difficulty_floor_min_height = ScreenDimensions.MaxY;
                                        this.difficulty_shooters_max = 2;
                                        this.difficulty_shooters_frequency = 60;
                                        this.difficulty_shooters_shot_frequency = 120;
                                        this.difficulty_shooters_shot_speed = 500;
                                        this.difficulty_tunnel_minheight = 500;
                                        this.effect_background_speed_x = -900;
                                    }
                                    // From 48 s: both laser shows, heavier and more slanted rain
                                    // and uplifted girls.
                                    if (time.TotalSeconds > 48)
                                    {
                                        this.difficulty_obstacles_enabled = true;
                                        this.effect_ceiling_flash = true;
                                        this.effect_ceiling_flash_color = Color.White;
                                        this.effect_lasershow = true;
                                        this.effect_lasershow_color = Color.Red;
                                        this.effect_lasershow_alt = true;
                                        this.effect_lasershow_alt_color = Color.Yellow;
                                        this.effect_obstacle_lasers = false;
                                        this.effect_policecars = false;
                                        this.effect_rain = true;
                                        // 100 degrees tilts the rain further left.
                                        this.effect_rain_angle = (float)(100 * (Math.PI / 180));
                                        this.effect_rain_color = Color.LightBlue;
                                        this.effect_rain_drop_length = 20;
                                        this.effect_rain_drop_thickness = 2;
                                        this.effect_rain_frequency = 40;
                                        this.effect_rain_speed = 500;
                                        this.effect_girl_uplift = true;
                                    }
                                    // From 59 s: shooters leave, obstacles are closer together and
                                    // the sky is black.
                                    if (time.TotalSeconds > 59)
                                    {
                                        this.difficulty_shooters_max = 0;

                                        this.difficulty_obstacle_distance_x = 1100;
                                        this.background_sky.Color = Color.Black;
                                        this.effect_background_mid_color = Color.RosyBrown;
                                        this.effect_floor_color = Color.Gray;
                                        this.effect_sun_color = Color.DarkOrchid;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.6F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.8F));
                                        this.effect_girl_uplift = false;
                                        this.effect_lasershow = false;
                                        this.effect_lasershow_alt = false;
                                        // A frequency of 100 means 500/100 = 5 drops per tick.
                                        this.effect_rain_frequency = 100;
                                        this.effect_spotlights = true;
                                        this.effect_spotlights_color = Color.White;
                                    }
                                    // From 69.4 s: a white sky, the equalizer, lightning and long
                                    // red obstacle lasers.
                                    if (time.TotalSeconds > 69.4)
                                    {
                                        this.background_sky.Color = Color.White;
                                        this.effect_background_mid_color = Color.White;

                                        this.difficulty_obstacles_enabled = true;
                                        this.difficulty_obstacle_distance_x = 800;
                                        this.difficulty_tunnel_minheight = 600;
                                        this.effect_background_speed_x = -1000;
                                        this.effect_ceiling_flash = true;
                                        this.effect_ceiling_flash_color = Color.Yellow;
                                        this.effect_equalizer_color = Color.Purple;
                                        this.effect_equalizer_visible = true;
                                        this.effect_girl_uplift = true;
                                        this.effect_lasershow_alt = true;
                                        this.effect_lasershow_alt_color = Color.LimeGreen;
                                        this.effect_lightning = true;
                                        this.effect_obstacle_lasers = true;
                                        this.effect_obstacle_lasers_color = Color.Red;
                                        this.effect_obstacle_lasers_length = 500;
                                        this.effect_rain = false;
                                        this.effect_sun_color = Color.Yellow;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.75F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.25F));
                                    }
                                    // From 80 s: floor and ceiling flash on beats and heavy dark
                                    // rain.
                                    if (time.TotalSeconds > 80)
                                    {
                                        this.effect_ceiling_flash = true;
                                        this.effect_ceiling_flash_color = Color.White;
                                        this.effect_floor_flash = true;
                                        this.effect_floor_flash_color = Color.LightGray;
                                        this.effect_rain = true;
                                        // 120 degrees gives strongly slanted rain; with a
                                        // frequency of 5, 100 drops spawn per tick.
                                        this.effect_rain_angle = (float)(120 * (Math.PI / 180));
                                        this.effect_rain_color = Color.DarkBlue;
                                        this.effect_rain_drop_length = 25;
                                        this.effect_rain_drop_thickness = 2;
                                        this.effect_rain_frequency = 5;
                                        this.effect_rain_speed = 700;
                                        this.effect_spotlights = false;
                                    }
                                    // From 91 s: an orange palette, rainbow equalizer, floating
                                    // and sitting girls.
                                    if (time.TotalSeconds > 91)
                                    {
                                        this.background_sky.Color = Color.OrangeRed;
                                        this.effect_background_mid_color = Color.DarkOrange;
                                        this.difficulty_obstacle_distance_x = 800;
                                        this.effect_equalizer_color = Color.Orange;
                                        this.effect_equalizer_alt_color = Color.Yellow;
                                        this.effect_equalizer_rainbow = true;
                                        this.effect_equalizer_visible = true;
                                        this.effect_floor_color = Color.DarkRed;
                                        this.effect_floor_flash = true;
                                        this.effect_floor_flash_color = Color.Red;
                                        this.effect_girl_floating = true;
                                        this.effect_girl_sitting = true;
                                        this.effect_girl_uplift = false;
                                        this.effect_lasershow_alt = false;
                                        this.effect_obstacle_lasers = true;
                                        this.effect_obstacle_lasers_color = Color.Black;
                                        this.effect_obstacle_lasers_length = 150;
                                        this.effect_rain = false;
                                        this.effect_sun_color = Color.Orange;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.75F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.65F));
                                    }
                                    // Obstacles every 700 px from 101.5 s.
                                    if (time.TotalSeconds > 101.5)
                                    {
                                        this.difficulty_obstacle_distance_x = 700;
                                    }
                                    // From 113 s: the locust swarm and both laser shows.
                                    if (time.TotalSeconds > 113)
                                    {
                                        this.effect_locusts = true;
                                        this.effect_locusts_color = Color.Black;
                                        this.effect_equalizer_visible = false;
                                        this.effect_lasershow = true;
                                        this.effect_lasershow_color = Color.Orange;
                                        this.effect_lasershow_alt = true;
                                        this.effect_lasershow_alt_color = Color.Yellow;
                                        this.effect_obstacle_lasers = false;
                                        this.effect_sun_color = Color.Red;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.65F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.75F));
                                    }
                                    if (time.TotalSeconds > 123)
                                    {
                                        this.effect_lightning = false;
                                    }
                                    // From 134 s: shooters return firing every 60 ticks on
                                    // average, and the palette returns to white.
                                    if (time.TotalSeconds > 134)
                                    {
                                        this.difficulty_shooters_max = 2;
                                        this.difficulty_shooters_frequency = 60;
                                        this.difficulty_shooters_shot_frequency = 60;
                                        this.difficulty_shooters_shot_speed = 500;
                                        this.background_sky.Color = Color.White;
                                        this.effect_background_mid_color = Color.White;
                                        this.effect_girl_uplift = false;
                                        this.effect_girl_sitting = false;
                                        this.effect_lasershow = false;
                                        this.effect_lasershow_alt = false;
                                        this.effect_locusts = false;
                                        this.difficulty_obstacle_distance_x = 800;
                                        this.effect_floor_color = Color.LightGray;
                                        this.effect_floor_flash = false;
                                        this.effect_rain = false;
                                        this.effect_spotlights = true;
                                        this.effect_spotlights_color = Color.White;
                                        this.effect_sun_color = Color.White;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.25F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.25F));
                                    }
                                    // From 144.5 s: the ceiling returns with red lasers and
                                    // lightning.
                                    if (time.TotalSeconds > 144.5)
                                    {
                                        this.effect_ceiling_visible = true;
                                        this.effect_lasershow = true;
                                        this.effect_lasershow_color = Color.Red;
                                        this.effect_lightning = true;
                                    }
                                    // From 155 s: the equalizer at 1.5 times screen height and
                                    // most effects on together.
                                    if (time.TotalSeconds > 155)
                                    {
                                        this.difficulty_shooters_max = 0;
                                        this.difficulty_obstacle_distance_x = 600;
                                        this.effect_background_speed_x = -1000;
                                        this.effect_equalizer_visible = true;
                                        this.effect_equalizer_height = ScreenDimensions.Height * 1.5F;
                                        this.effect_equalizer_color = Color.LightGoldenrodYellow;
                                        this.effect_equalizer_alt_color = Color.Yellow;
                                        this.effect_equalizer_rainbow = true;
                                        this.effect_girl_floating = false;
                                        this.effect_girl_sitting = true;
                                        this.effect_girl_uplift = true;
                                        this.effect_lasershow_alt = true;
                                        this.effect_lasershow_alt_color = Color.Red;
                                        this.effect_lightning = true;
                                        this.effect_locusts_color = Color.DarkGreen;
                                        this.effect_policecars = true;
                                        this.effect_spotlights = true;
                                        this.effect_spotlights_color = Color.White;
                                        this.effect_sun_target = new Vector2(ScreenDimensions.MinX + (ScreenDimensions.Width * 0.75F), ScreenDimensions.MinY + (ScreenDimensions.Height * 0.25F));
                                    }
                                    // From 165.5 s the mountain colour is re-drawn at random every
                                    // tick, since this block runs again each tick.
                                    if (time.TotalSeconds > 165.5)
                                    {
                                        this.difficulty_obstacle_distance_x = 500;
                                        this.effect_background_mid_color = new Color(Randomizer.NextFloat(0, 1), Randomizer.NextFloat(0, 1), Randomizer.NextFloat(0, 1));
                                        this.effect_locusts = true;
                                        this.effect_obstacle_lasers = true;
                                        this.effect_obstacle_lasers_color = Color.Red;
                                        this.effect_obstacle_lasers_length = 1000;
                                    }
                                    // The level ends once the song passes 179 s, as long as the
                                    // 600 s budget has not run out.
                                    if (time.TotalSeconds > 179 && this.timeUntilNextLevel > TimeSpan.Zero)
                                    {
                                        this.ResetLevel();
                                        this.gameMode = GameModeType.LevelComplete;
                                    }
                                    break;

                                    #endregion
                                }
                            // dinosaur level
                            case 2:
                                {
                                    #region level trex

                                    // Level 2: floor and ceiling on from the start with a 500 px
                                    // minimum tunnel.
                                    if (time.TotalSeconds > 0)
                                    {
                                        this.difficulty_floor_max_height = ScreenDimensions.MaxY - 100;
                                        this.difficulty_tunnel_minheight = 500;
                                        this.difficulty_world_speed_x = -800;
                                        this.effect_background_mid_color = Color.DarkGray;
                                        this.effect_background_speed_x = -800;
                                        this.effect_ceiling_color = Color.SandyBrown;
                                        this.effect_ceiling_visible = true;
                                        this.effect_floor_color = Color.Brown;
                                        this.effect_floor_visible = true;
                                    }
                                    // Pteranodons from 3 s to 14 s.
                                    if (time.TotalSeconds > 3)
                                    {
                                        this.effect_pteranodons = true;
                                    }
                                    if (time.TotalSeconds > 10)
                                    {
                                        this.effect_background_mid_color = Color.Gray;
                                    }
                                    if (time.TotalSeconds > 11)
                                    {
                                        this.effect_background_mid_color = Color.LightGray;
                                    }
                                    // From 14 s: laser shows and swinging girls, and the
                                    // pteranodons stop.
                                    if (time.TotalSeconds > 14)
                                    {
                                        this.effect_background_mid_color = Color.White;
                                        this.effect_lasershow = true;
                                        this.effect_lasershow_color = Color.Red;
                                        this.effect_lasershow_alt = true;
                                        this.effect_lasershow_alt_color = Color.White;
                                        this.effect_girl_swinging = true;
                                        this.effect_pteranodons = false;
                                    }
                                    // From 18 s the T-Rex is out, and the player's resting x moves
                                    // to MinX + 800 to give it room.
                                    if (time.TotalSeconds > 18)
                                    {
                                        this.difficulty_obstacle_distance_x = 1000;
                                        this.effect_ceiling_visible = false;
                                        this.effect_girl_swinging = false;
                                        this.effect_lasershow = false;
                                        this.effect_lasershow_alt = false;
                                        this.effect_obstacle_lasers = true;
                                        this.effect_obstacle_lasers_color = Color.LightGreen;
                                        this.effect_obstacle_lasers_length = 400;
                                        this.effect_pteranodons = false;
                                        this.effect_spotlights = true;
                                        this.effect_spotlights_color = Color.HotPink;
                                        this.effect_trex = true;
                                        // The player spring now pulls toward MinX + 800.
                                        this.playerPositionBaseX = ScreenDimensions.MinX + 800;
                                    }
                                    if (time.TotalSeconds > 28)
                                    {
                                        this.effect_girl_swinging = true;
                                    }
                                    // From 34 s the foreground shooter appears and fires at the
                                    // T-Rex's head.
                                    if (time.TotalSeconds > 34)
                                    {
                                        this.effect_foreground_shooter = true;
                                        this.effect_lasershow = true;
                                        this.effect_lasershow_color = Color.Orange;
                                    }
                                    if (time.TotalSeconds > 48)
                                    {
                                        this.effect_lasershow_alt = true;
                                        this.effect_lasershow_alt_color = Color.Purple;

                                    }
                                    // After 120 s the T-Rex leaves and the resting x returns to
                                    // its default.
                                    if (time.TotalSeconds > 120)
                                    {
                                        this.effect_trex = false;
                                        this.playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
                                    }
                                    // Level 2 ends after 199 s of song, under the same time-budget
                                    // condition.
                                    if (time.TotalSeconds > 199 && this.timeUntilNextLevel > TimeSpan.Zero)
                                    {
                                        this.ResetLevel();
                                        this.gameMode = GameModeType.LevelComplete;
                                    }
                                    break;

                                    #endregion
                                }
                        }

                        // update background mountains
                        if (this.background_mountains != null)
                        {
                            // The gap counter grows by -speed × 0.8 × dt: at -800 px/s and 1/60 s
                            // that is 10.67 px per tick.
                            this.background_mountain_distance -= this.difficulty_world_speed_x * BACKGROUND_SPEED_MULTIPLIER_MID * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            foreach (Sprite mountain in this.background_mountains)
                            {
                                if (!mountain.Enabled)
                                {
                                    // A disabled mountain launches once the gap reaches half a
                                    // mountain width. The gap then resets, so at most one mountain
                                    // launches per gap.
                                    if (background_mountain_distance >= (mountain.Width * 0.5F))
                                    {
                                        this.background_mountain_distance = 0;
                                        mountain.Color = this.effect_background_mid_color;
                                        mountain.Enabled = true;
                                        // Random height of 0.25 to 1.5 times 720/512 = 1.40625, so
                                        // ScaleY is between about 0.35 and 2.11.
                                        mountain.ScaleY = Randomizer.NextFloat(1 / 4F, 1.5F) * 720 / 512;
                                        if (!this.didShowFirstMountain)
                                        {
                                            // The first mountain of a level always uses the
                                            // tallest scale, 2.11.
                                            mountain.ScaleY = 1.5F * 720 / 512;
                                            this.didShowFirstMountain = true;
                                        }
                                        // Enters just past the right edge, with its centre a third
                                        // of its height above the bottom.
                                        mountain.Position = new Vector2(ScreenDimensions.MaxX + (mountain.Width / 2), ScreenDimensions.MaxY - (mountain.Height / 3));

                                        float speedFactor = Randomizer.NextFloat(1, 1.5F);
                                        // Each mountain moves at 0.8 times the background speed
                                        // times a random factor of 1 to 1.5.
                                        mountain.Velocity = new Vector2(this.effect_background_speed_x * BACKGROUND_SPEED_MULTIPLIER_MID * speedFactor, 0 * BACKGROUND_SPEED_MULTIPLIER_MID);
                                        mountain.Visible = true;
                                        // Faster mountains get a slightly smaller depth, so they
                                        // draw in front of slower ones.
                                        mountain.Depth = DEPTH_BACKGROUND_MID - (speedFactor * 0.0001F);
                                    }
                                }
                                else
                                {
                                    // Running mountains take the current colour each tick, so
                                    // timeline colour changes apply at once.
                                    mountain.Color = this.effect_background_mid_color;
                                    // Disabled once fully past the left edge, which frees it for
                                    // reuse.
                                    if (mountain.Position.X < ScreenDimensions.MinX - mountain.Width / 2)
                                    {
                                        mountain.Enabled = false;
                                        mountain.Visible = false;
                                    }
                                }
                            }
                        }

                        // squares explode at night
                        foreach (AnimatedSprite sprite in this.enemies)
                        {
                            if (sprite.Enabled)
                            {
                                // Frame 4 marks a shooter's shot; it pulses to 1.5x scale on
                                // beats.
                                if (sprite.FrameIndex == 4)
                                {
                                    if (shouldFlash)
                                    {
                                        sprite.Scale = 1.5F;
                                    }
                                    else
                                    {
                                        sprite.Scale = 1.0F;
                                    }

                                    // Visible shots shed a trail piece every other tick.
                                    if (sprite.Visible && this.tickCounter % 2 == 0)
                                    {
                                        Sprite newSprite = nextSpriteFromArray(this.shrapnels);

                                        if (newSprite != null)
                                        {
                                            newSprite.Color = sprite.Color;
                                            // Trail pieces start within a third of the shot's
                                            // height above or below it.
                                            newSprite.Position = sprite.Position + new Vector2(0, Randomizer.NextFloat(-sprite.Height/3, sprite.Height/3));
                                            newSprite.Scale = Randomizer.NextFloat(2.25F, 7.5F);
                                            float lifespanSeconds = Randomizer.NextFloat(2, 4);
                                            newSprite.Acceleration = new Vector2(Randomizer.NextFloat(-100, -10), 0);
                                            newSprite.AlphaVelocity = -newSprite.Alpha / (lifespanSeconds);
                                            // Velocity is the shot's own plus (-300, vertical
                                            // offset), divided by the lifespan. With a 2 s life, a
                                            // piece 10 px below moves at half of (shot + (-300,
                                            // 10)).
                                            newSprite.Velocity = sprite.Velocity + new Vector2(-300, newSprite.Position.Y - sprite.Position.Y);
                                            newSprite.Velocity /= lifespanSeconds;
                                        }
                                    }
                                }
                                // Frame 0 squares pulse between 0.3 and 0.4 scale on beats.
                                if (sprite.FrameIndex == 0)
                                {
                                    if (shouldFlash)
                                    {
                                        sprite.Scale = 0.4F;
                                    }
                                    else
                                    {
                                        sprite.Scale = 0.3F;
                                    }
                                }
                            }
                        }

                        // foreground shooter(s)
                        if (this.effect_foreground_shooter && !this.foregroundShooterSprite.Enabled)
                        {
                            // The first appearance in a level is at a fixed spot: mid-screen, 150
                            // px above the bottom.
                            if (!this.didShowFirstForegroundShooter)
                            {
                                this.didShowFirstForegroundShooter = true;
                                this.foregroundShooterSprite.Show(new Vector2(ScreenDimensions.MidX, ScreenDimensions.MaxY - 150));
                            }
                            // Later appearances are at a random spot within ±300 px of centre and
                            // up to 300 px above the bottom.
                            if (Randomizer.OneIn(300))
                            {
                                this.foregroundShooterSprite.Show(new Vector2(ScreenDimensions.MidX + Randomizer.NextFloat(-300, 300), ScreenDimensions.MaxY + Randomizer.NextFloat(-300, 0)));
                            }
                        }
                        // Firing needs the T-Rex enabled. this.trex exists only in level 2, the
                        // only level that turns this effect on, and the && stops before trex while
                        // the effect is off.
                        if (this.effect_foreground_shooter && this.trex.Enabled && this.foregroundShooterSprite.Enabled && this.foregroundShooterSprite.IsFiring)
                        {
                            if (shouldFlashQuickly)
                            {
                                // Each half-beat takes two shot sprites: a moving shot and a
                                // muzzle flash.
                                Sprite newSprite = nextSpriteFromArray(this.foregroundShooterShots);
                                if (newSprite != null)
                                {
                                    newSprite.Enabled = true;
                                    // The muzzle offset (-76, -101) is scaled with the shooter.
                                    newSprite.Position = this.foregroundShooterSprite.Position + new Vector2(-76, -101) * this.foregroundShooterSprite.Scale;
                                    newSprite.RotationVelocity = Randomizer.NextFloat(-1, 1);
                                    newSprite.Scale = this.foregroundShooterSprite.Scale;
                                    newSprite.ScaleVelocity = -newSprite.Scale / 3;
                                    // The shot shrinks to zero over 3 s (ScaleVelocity =
                                    // -scale/3), so dividing the gap by those 3 s makes it reach
                                    // the head exactly as it vanishes.
                                    newSprite.Velocity = (this.trex.HeadPosition + new Vector2(200, 0) - newSprite.Position) / 3;
                                    newSprite.Visible = true;
                                }
                                // The flash starts at five times the shooter's scale and shrinks
                                // to nothing in 0.25 s, since ScaleVelocity is -scale / 0.25.
                                Sprite newSprite2 = nextSpriteFromArray(this.foregroundShooterShots);
                                if (newSprite2 != null)
                                {
                                    newSprite2.Enabled = true;
                                    newSprite2.Position = this.foregroundShooterSprite.Position + new Vector2(-76, -101) * this.foregroundShooterSprite.Scale;
                                    newSprite2.RotationVelocity = Randomizer.NextFloat(-1, 1);
                                    newSprite2.Scale = this.foregroundShooterSprite.Scale * 5;
                                    newSprite2.ScaleVelocity = -newSprite2.Scale / 0.25F;
                                    newSprite2.Velocity = Vector2.Zero;
                                    newSprite2.Visible = true;

                                    // Laser sound and a light-green screen flash of 0.1 to 0.2 s.
                                    this.soundEffectLaser.Play(0.3F, Randomizer.NextFloat(-0.5F, 0.5F), 0);
                                    this.screenFader.Color = Color.LightGreen;
                                    this.screenFader.FadeOut(Randomizer.NextFloat(0.1F, 0.2F));
                                }
                            }
                        }

                        // update girl floater components
                        if (this.spritesGirlFloating != null)
                        {
                            foreach (AnimatedSprite sprite in this.spritesGirlFloating)
                            {
                                if (!sprite.Enabled)
                                {
                                    // Idle floaters launch only while the effect is on, after a
                                    // OneIn(60) draw per sprite per tick.
                                    if (this.effect_girl_floating && Randomizer.OneIn(60))
                                    {
                                        sprite.Enabled = true;
                                        sprite.FrameIndex = Randomizer.NextFloat(0, 14);
                                        // Enters just past the right edge at a random height.
                                        sprite.Position = new Vector2(ScreenDimensions.MaxX + (sprite.Width / 2), Randomizer.NextFloat(ScreenDimensions.MinY, ScreenDimensions.MaxY));
                                        // x speed between 1.25 and 1.1 times the world speed. Both
                                        // are negative, so floaters outrun the scroll.
                                        sprite.Velocity = new Vector2(Randomizer.NextFloat(this.difficulty_world_speed_x * 1.25F, this.difficulty_world_speed_x * 1.1F), Randomizer.NextFloat(-10, 10));
                                        sprite.Visible = true;
                                        // The coin flip chooses a large foreground floater or a
                                        // small background one.
                                        if (Randomizer.CoinFlip())
                                        {
                                            sprite.Depth = DEPTH_FOREGROUND;
                                            sprite.Scale = Randomizer.NextFloat(1.0F, 2.0F);
                                            // Foreground floaters are multiplied by the scale here
                                            // and again below, so their speed grows with its
                                            // square. At a base of -900 with scale 1.5 that gives
                                            // -2025, while a background floater at scale 0.5 gets
                                            // -450.
                                            sprite.Velocity *= sprite.Scale;
                                        }
                                        else
                                        {
                                            sprite.Depth = DEPTH_BACKGROUND_MID + 0.001F;
                                            sprite.Scale = Randomizer.NextFloat(0.4F, 0.6F);
                                        }
                                        sprite.Velocity *= sprite.Scale;
                                    }
                                }
                                else
                                {
                                    // Faces the direction of travel: moving straight left, atan2
                                    // gives π, so the rotation is 0.
                                    sprite.Rotation = (float)Math.Atan2(sprite.Velocity.Y, sprite.Velocity.X) - (float)Math.PI;
                                    // Disabled once 50 px past the left edge or below the bottom.
                                    if (sprite.Position.X < ScreenDimensions.MinX - 50 || sprite.Position.Y > ScreenDimensions.MaxY + 50)
                                    {
                                        sprite.Enabled = false;
                                        sprite.Visible = false;
                                    }
                                }
                            }
                        }

                        // update girl sitting component
                        if (this.spriteGirlSitting != null)
                        {
                            if (!this.spriteGirlSitting.Enabled)
                            {
                                // The sitting girl appears only while the floor is on and above
                                // the bottom edge, after a OneIn(60) draw.
                                if (this.effect_girl_sitting && this.wallProxyBottom.Enabled && this.wallProxyBottom.Position.Y < ScreenDimensions.MaxY && Randomizer.OneIn(60))
                                {
                                    this.spriteGirlSitting.Enabled = true;
                                    // A random still frame from 0 to 14, held until the draw below
                                    // starts it animating.
                                    this.spriteGirlSitting.FrameIndex = Randomizer.Instance.Next(15);
                                    this.spriteGirlSitting.FrameIndexVelocity = 0;
                                    // Rests on the floor line: the bottom of the sprite is 10 px
                                    // below the floor proxy's y.
                                    this.spriteGirlSitting.Position = new Vector2(ScreenDimensions.MaxX + (this.spriteGirlSitting.Width / 2), this.wallProxyBottom.Position.Y - (this.spriteGirlSitting.Height / 2) + 10);
                                    // Moves with the world, so it stays on the floor rocks.
                                    this.spriteGirlSitting.Velocity = new Vector2(this.difficulty_world_speed_x, this.difficulty_world_speed_y);
                                    this.spriteGirlSitting.Visible = true;
                                }
                            }
                            else
                            {
                                // Once on screen she starts animating after a OneIn(60) draw, at
                                // 1/7 to 1/3 frames per tick.
                                if (spriteGirlSitting.FrameIndexVelocity == 0 && Randomizer.OneIn(60))
                                {
                                    spriteGirlSitting.FrameIndexVelocity = Randomizer.NextFloat(1 / 7F, 1 / 3F);
                                }

                                // Disabled when fully past the left edge.
                                if (this.spriteGirlSitting.Position.X < ScreenDimensions.MinX - (this.spriteGirlSitting.Width / 2))
                                {
                                    this.spriteGirlSitting.Enabled = false;
                                    this.spriteGirlSitting.Visible = false;
                                }
                            }
                        }

                        // swinging enemy(ies)
                        if (this.effect_girl_swinging && this.enemySwingingSprites != null && Randomizer.OneIn(120))
                        {
                            // At most one swinging enemy starts per OneIn(120) draw, and none once
                            // both are out.
                            EnemySwingingSprite sprite = (EnemySwingingSprite)nextSpriteFromArray(this.enemySwingingSprites);
                            if (sprite != null)
                            {
                                // Scale 1 to 2; the depth below subtracts scale × 0.0001, so
                                // larger swingers draw in front.
                                sprite.Scale = Randomizer.NextFloat(1.0F, 2.0F);
                                sprite.Depth = DEPTH_FOREGROUND - (sprite.Scale * 0.0001F);
                                // Shown from a random x within ±720 px of centre, up to 200 px
                                // above the top edge.
                                sprite.Show(new Vector2(ScreenDimensions.MidX + Randomizer.NextFloat(-720, 720), ScreenDimensions.MinY - Randomizer.NextFloat(0, 200)));
                            }
                        }

                        // update girl uplift components
                        if (this.spritesGirlUplift != null)
                        {
                            foreach (AnimatedSprite sprite in this.spritesGirlUplift)
                            {
                                if (!sprite.Enabled)
                                {
                                    if (this.effect_girl_uplift && Randomizer.OneIn(120))
                                    {
                                        // Gravity of 200 bends the upward launch into an arc.
                                        sprite.Acceleration = new Vector2(0, 200);

                                        sprite.Enabled = true;
                                        sprite.FrameIndex = 0;
                                        sprite.FrameIndexVelocity = Randomizer.NextFloat(0.125F, 0.25F);
                                        // Launched from below the floor line, somewhere from
                                        // mid-screen to MaxX minus the world speed (MaxX + 800 at
                                        // -800 px/s), so some start off-screen right.
                                        sprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, ScreenDimensions.MaxX - this.difficulty_world_speed_x), this.wallProxyBottom.Position.Y + (sprite.Height / 2));
                                        // Launch velocity is -800 to -200 in x and 200 to 600 up,
                                        // offset by the world's y speed; it is scaled below.
                                        sprite.Velocity = new Vector2(Randomizer.NextFloat(-800, -200), Randomizer.NextFloat(this.difficulty_world_speed_y - 600, this.difficulty_world_speed_y - 200));
                                        sprite.Visible = true;
                                        // Foreground uplifts are 1 to 4 times size, background
                                        // ones 0.4 to 0.6.
                                        if (Randomizer.CoinFlip())
                                        {
                                            sprite.Depth = DEPTH_FOREGROUND;
                                            sprite.Scale = Randomizer.NextFloat(1.0F, 4.0F);
                                        }
                                        else
                                        {
                                            sprite.Depth = DEPTH_BACKGROUND_MID + 0.001F;
                                            sprite.Scale = Randomizer.NextFloat(0.4F, 0.6F);
                                        }
                                        sprite.Velocity *= sprite.Scale;

                                        // One launch in three (Next(3) == 0) is flipped: it starts
                                        // half a screen further left and flies right at half the x
                                        // speed.
                                        if ((Randomizer.Instance.Next(3) == 0))
                                        {
                                            sprite.FlipHorizontally = true;
                                            sprite.Position -= new Vector2(ScreenDimensions.Width / 2, 0);
                                            sprite.Velocity = new Vector2(sprite.Velocity.X * -0.5F, sprite.Velocity.Y);
                                        }
                                        else
                                        {
                                            sprite.FlipHorizontally = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Unflipped sprites face travel by subtracting π; flipped ones
                                    // use the raw angle.
                                    if (!sprite.FlipHorizontally)
                                    {
                                        sprite.Rotation = (float)Math.Atan2(sprite.Velocity.Y, sprite.Velocity.X) - (float)Math.PI;
                                    }
                                    else
                                    {
                                        sprite.Rotation = (float)Math.Atan2(sprite.Velocity.Y, sprite.Velocity.X);
                                    }
                                    
                                    // Culled only when past the edge they are moving toward, so
                                    // flipped ones that start left of the screen can still cross
                                    // it.
                                    if ((sprite.Position.X < ScreenDimensions.MinX - (sprite.Width / 2) && sprite.Velocity.X < 0) || (sprite.Position.X > ScreenDimensions.MaxX + (sprite.Width / 2) && sprite.Velocity.X > 0))
                                    {
                                        sprite.Enabled = false;
                                        sprite.Visible = false;
                                    }
                                }
                            }
                        }

                        // update lasershow
                        if (this.effect_lasershow)
                        {
                            if (shouldFlash)
                            {
                                // Each burst starts at a random point on the top edge and aims at
                                // a point 100 px in from one bottom corner.
                                Vector2 origin = new Vector2(Randomizer.NextFloat(ScreenDimensions.MinX, ScreenDimensions.MaxX), ScreenDimensions.MinY);
                                Vector2 target = Randomizer.CoinFlip() ? new Vector2(ScreenDimensions.MinX + 100, ScreenDimensions.MaxY) : new Vector2(ScreenDimensions.MaxX - 100, ScreenDimensions.MaxY);
                                for (int i = 0; i < 5; i++)
                                {
                                    Sprite newSprite = nextSpriteFromArray(this.lasershowbeams);
                                    if (newSprite != null)
                                    {
                                        // Each of the five beams starts 25 px further right than
                                        // the previous one and is centred halfway between the
                                        // unshifted origin and the target.
                                        Vector2 diff = (origin + new Vector2(i * 25, 0)) - target;
                                        // Reset again after nextSpriteFromArray's own reset; the
                                        // settings follow.
                                        newSprite.Reset();
                                        newSprite.Alpha = 1.0F;
                                        newSprite.AlphaVelocity = -1;
                                        newSprite.Color = this.effect_lasershow_color;
                                        newSprite.Enabled = true;
                                        newSprite.Position = (origin + target) / 2;
                                        newSprite.Rotation = (float)Math.Atan2(diff.Y, diff.X);
                                        newSprite.Scale = 1;
                                        // A one-pixel texture stretched to twice the beam's length
                                        // along its rotation.
                                        newSprite.ScaleX = diff.Length() * 2;
                                        newSprite.ScaleY = 5;
                                        // Shrinks and fades at the same time; ScaleVelocity -2 and
                                        // AlphaVelocity -1 end it quickly.
                                        newSprite.ScaleVelocity = -2;
                                        // Beams scroll with the world.
                                        newSprite.Velocity = new Vector2(this.difficulty_world_speed_x, this.difficulty_world_speed_y);
                                        newSprite.Visible = true;
                                    }
                                }
                            }
                        }
                        if (this.effect_lasershow_alt)
                        {
                            // Fires only on the half-beat, not on the beat, so the alt show
                            // alternates with the main show.
                            if (shouldFlashQuickly && !shouldFlash)
                            {
                                Vector2 origin = new Vector2(Randomizer.NextFloat(ScreenDimensions.MinX, ScreenDimensions.MaxX), ScreenDimensions.MinY);
                                Vector2 target = Randomizer.CoinFlip() ? new Vector2(ScreenDimensions.MinX + 100, ScreenDimensions.MaxY) : new Vector2(ScreenDimensions.MaxX - 100, ScreenDimensions.MaxY);
                                for (int i = 0; i < 5; i++)
                                {
                                    Sprite newSprite = nextSpriteFromArray(this.lasershowbeams);
                                    if (newSprite != null)
                                    {
                                        Vector2 diff = (origin + new Vector2(i * 25, 0)) - target;
                                        newSprite.Reset();
                                        newSprite.Alpha = 1.0F;
                                        newSprite.AlphaVelocity = -1;
                                        newSprite.Color = this.effect_lasershow_alt_color;
                                        newSprite.Enabled = true;
                                        newSprite.Position = (origin + target) / 2;
                                        newSprite.Rotation = (float)Math.Atan2(diff.Y, diff.X);
                                        newSprite.Scale = 1;
                                        newSprite.ScaleX = diff.Length() * 2;
                                        newSprite.ScaleY = 5;
                                        newSprite.ScaleVelocity = -2;
                                        newSprite.Velocity = new Vector2(this.difficulty_world_speed_x, this.difficulty_world_speed_y);
                                        newSprite.Visible = true;
                                    }
                                }
                            }
                        }

                        // lightning
                        if (this.effect_lightning && Randomizer.Instance.Next(60) == 0)
                        {
                            // One strike chance in 60 per tick, at a random point on the top edge.
                            this.LightningStrikeAt(new Vector2(Randomizer.NextFloat(ScreenDimensions.MinX, ScreenDimensions.MaxX), ScreenDimensions.MinY));
                        }

                        // locusts
                        if (this.locusts != null)
                        {
                            if (this.effect_locusts)
                            {
                                // Three locusts per tick while the swarm is on, until the pool of
                                // 300 is used up.
                                for (int i = 0; i < 3; ++i)
                                {
                                    AnimatedSprite sprite = (AnimatedSprite)nextSpriteFromArray(this.locusts);
                                    if (sprite != null)
                                    {
                                        sprite.Color = this.effect_locusts_color;
                                        sprite.Enabled = true;
                                        // The spawn height spans the screen's height.
                                        sprite.Position = new Vector2(ScreenDimensions.MaxX + (sprite.Width / 2), Randomizer.NextFloat(ScreenDimensions.MinY, ScreenDimensions.MaxY));
                                        sprite.Scale = Randomizer.NextFloat(0.5F, 1.0F);
                                        sprite.Acceleration = new Vector2(0, Randomizer.NextFloat(-10, 10));
                                        // x speed is twice the world speed times the scale, so a
                                        // 0.5 locust moves at world speed.
                                        sprite.Velocity = new Vector2(this.difficulty_world_speed_x * 2 * sprite.Scale, Randomizer.NextFloat(-20, 20));
                                        sprite.Visible = true;
                                    }
                                }
                            }
                            foreach (AnimatedSprite sprite in this.locusts)
                            {
                                if (sprite.Enabled)
                                {
                                    // Picks a random wing frame every tick for a flicker.
                                    sprite.FrameIndex = Randomizer.Instance.Next(0, 2);
                                    // Returns to the pool once fully past the left edge.
                                    if (sprite.Position.X < ScreenDimensions.MinX - (sprite.Width / 2))
                                    {
                                        sprite.Enabled = false;
                                        sprite.Visible = false;
                                    }
                                }
                            }
                        }

                        // obstacle lasers
                        if (this.effect_obstacle_lasers)
                        {
                            if (shouldFlash)
                            {
                                foreach (AnimatedSprite sprite in this.enemies)
                                {
                                    // Only squares (frame 0) emit lasers, each getting five beams
                                    // per beat while pool space lasts.
                                    if (sprite.Enabled && sprite.FrameIndex == 0)
                                    {
                                        Vector2 center = sprite.Position;
                                        for (int i = 0; i < 5; i++)
                                        {
                                            Sprite newSprite = nextSpriteFromArray(this.lasershowbeams);
                                            if (newSprite != null)
                                            {
                                                newSprite.Alpha = 1.0F;
                                                newSprite.AlphaVelocity = -1;
                                                newSprite.Color = this.effect_obstacle_lasers_color;
                                                newSprite.Enabled = true;
                                                newSprite.Rotation = Randomizer.NextFloat(0, (float)Math.PI * 2);
                                                // The far end of each beam is
                                                // effect_obstacle_lasers_length out along a random
                                                // angle; the beam is centred halfway to it.
                                                Vector2 target = center + new Vector2((float)(Math.Cos(newSprite.Rotation) * this.effect_obstacle_lasers_length), (float)(Math.Sin(newSprite.Rotation) * this.effect_obstacle_lasers_length));
                                                newSprite.Position = (center + target) / 2;
                                                newSprite.Scale = 1;
                                                // ScaleX is the length itself, so the beam runs from
                                                // the square to the far end.
                                                newSprite.ScaleX = this.effect_obstacle_lasers_length;
                                                newSprite.ScaleY = 5;
                                                newSprite.ScaleVelocity = -2;
                                                // Beams move with their square.
                                                newSprite.Velocity = sprite.Velocity;
                                                newSprite.Visible = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // police cars
                        if (this.effect_policecars)
                        {
                            // Asks each tick for the single car; a non-null result means the
                            // previous run had ended, so the car starts over.
                            PoliceCarSprite policeCarSprite = (PoliceCarSprite)nextSpriteFromArray(this.policeCarSprites);
                            if (policeCarSprite != null)
                            {
                                policeCarSprite.Reset();
                            }
                            // Red flash on each beat while police lights are on.
                            if (shouldFlash)
                            {
                                this.screenFader.Color = Color.Red;
                                this.screenFader.FadeOut(Randomizer.NextFloat(0.1F, 0.2F));
                            }
                        }
                        else if (this.policeCarSprites != null)
                        {
                            // When the effect ends, any car still running is told to exit.
                            foreach (PoliceCarSprite policeCarSprite in this.policeCarSprites)
                            {
                                if (policeCarSprite.Enabled)
                                {
                                    policeCarSprite.Exit();
                                }
                            }
                        }

                        // pteranodons
                        if (this.effect_pteranodons && Randomizer.OneIn(8))
                        {
                            // Pteranodons launch on a OneIn(8) draw, so many can be out at once.
                            Pteranodon sprite = (Pteranodon)nextSpriteFromArray(this.pteranodons);
                            if (sprite != null)
                            {
                                sprite.Enabled = true;
                                sprite.Acceleration = new Vector2(0, Randomizer.NextFloat(-20, 20));
                                sprite.Velocity = new Vector2(Randomizer.NextFloat(this.difficulty_world_speed_x * 1.25F, this.difficulty_world_speed_x * 1.1F), Randomizer.NextFloat(-100, 100));
                                sprite.Visible = true;
                                if (Randomizer.CoinFlip())
                                {
                                    sprite.Depth = DEPTH_FOREGROUND;
                                    sprite.Scale = Randomizer.NextFloat(1.5F, 3.0F);
                                }
                                else
                                {
                                    sprite.Depth = DEPTH_BACKGROUND_MID + 0.001F;
                                    sprite.Scale = Randomizer.NextFloat(0.4F, 0.8F);
                                }
                                // Speed and bob are scaled by scale / 1.5: a 3x flier moves twice
                                // as fast as the base, a 0.75x one half as fast.
                                sprite.Acceleration *= sprite.Scale / 1.5F;
                                sprite.Velocity *= sprite.Scale / 1.5F;
                                sprite.Position = new Vector2(ScreenDimensions.MaxX + (sprite.Width), Randomizer.NextFloat(ScreenDimensions.MinY, ScreenDimensions.MaxY));
                            }
                        }

                        // update rain
                        if (this.effect_rain)
                        {
                            // Integer division: 500 / 80 gives 6 drops per tick.
                            int numDrops = NUM_RAIN / this.effect_rain_frequency;
                            // Drop velocity is the world scroll plus the rain direction times rain
                            // speed. At 120 degrees, speed 700 and world -800 that is (-1150,
                            // 606).
                            Vector2 delta = new Vector2(this.difficulty_world_speed_x, 0) + new Vector2((float)Math.Cos(this.effect_rain_angle), (float)Math.Sin(this.effect_rain_angle)) * this.effect_rain_speed;
                            for (int i = 0; i < numDrops; ++i)
                            {
                                Sprite raindrop = nextSpriteFromArray(this.rain);
                                if (raindrop != null)
                                {
                                    raindrop.Color = this.effect_rain_color;
                                    raindrop.Enabled = true;
                                    raindrop.Rotation = this.effect_rain_angle;
                                    raindrop.ScaleX = this.effect_rain_drop_length;
                                    raindrop.ScaleY = this.effect_rain_drop_thickness;
                                    // Each drop varies the shared velocity by ±20%.
                                    raindrop.Velocity = delta * Randomizer.NextFloat(0.8F, 1.2F);
                                    raindrop.Visible = true;
                                    // The spawn x range reaches past MaxX by -vx × H / vy, so
                                    // drifting drops still cross the screen. With (-1150, 606) and
                                    // H = 720 that is about 1366 px.
                                    raindrop.Position =
                                        new Vector2(
                                            Randomizer.NextFloat(ScreenDimensions.MinX, ScreenDimensions.MaxX - ((raindrop.Velocity.X * ScreenDimensions.Height) / (raindrop.Velocity.Y))),
                                                                ScreenDimensions.MinY);
                                }
                            }
                        }
                        // Drops return to the pool once below the bottom edge.
                        foreach (Sprite raindrop in this.rain)
                        {
                            if (raindrop.Enabled)
                            {
                                if (raindrop.Position.Y > ScreenDimensions.MaxY)
                                {
                                    raindrop.Enabled = false;
                                    raindrop.Visible = false;
                                }
                            }
                        }

                        // send the background a message to start moving
                        if (this.background_sky != null)
                        {
                            // Handed to the sky so its own scrolling matches the world.
                            this.background_sky.WorldSpeedX = this.difficulty_world_speed_x;
                        }

                        // update spotlights
                        if (this.effect_spotlights)
                        {
                            // A spotlight launches only while the floor is on, after a OneIn(60)
                            // draw.
                            if (this.wallProxyBottom.Enabled && Randomizer.OneIn(60))
                            {
                                SpotlightSprite spotlight = null;
                                // Searches by hand for a disabled spotlight, leaving spotlight
                                // null if all three are busy.
                                for (int i = 0; i < this.spotlights.Count; ++i)
                                {
                                    spotlight = (SpotlightSprite)(this.spotlights[i]);
                                    if (!spotlight.Enabled)
                                    {
                                        break;
                                    }
                                    spotlight = null;
                                }
                                if (spotlight != null)
                                {
                                    spotlight.Alpha = 0.5F;
                                    spotlight.Color = this.effect_spotlights_color;
                                    spotlight.Enabled = true;
                                    // Enters one screen height past the right edge and 100 px
                                    // below the bottom, sized 100 by twice the screen height.
                                    spotlight.Position = new Vector2(ScreenDimensions.MaxX + ScreenDimensions.Height, ScreenDimensions.MaxY + 100);
                                    spotlight.ScaleX = 100;
                                    spotlight.ScaleY = ScreenDimensions.Height * 2;
                                    // Drifts left at half the world speed.
                                    spotlight.Velocity = new Vector2(this.difficulty_world_speed_x / 2, this.difficulty_world_speed_y);
                                    spotlight.Visible = true;
                                }
                            }
                        }
                        // Culled one screen height past the left edge, the same margin it entered
                        // with.
                        foreach (SpotlightSprite spotlight in this.spotlights)
                        {
                            if (spotlight.Position.X < ScreenDimensions.MinX - ScreenDimensions.Height)
                            {
                                spotlight.Enabled = false;
                                spotlight.Visible = false;
                            }
                        }

                        // wall
                        this.wallProxyTop.Enabled = this.effect_ceiling_visible;
                        // Enabling the proxies turns wall building on below; disabled proxies also
                        // gate the sitting girl and the spotlights.
                        this.wallProxyBottom.Enabled = this.effect_floor_visible;

                        // update rocks
                        foreach (Sprite sprite in this.rocks)
                        {
                            // Rocks are re-scaled, re-sped and recoloured every tick, so speed and
                            // colour changes reach rocks already on screen.
                            if (sprite.Enabled)
                            {
                                sprite.Scale = 1;
                                sprite.Velocity = new Vector2(this.difficulty_world_speed_x, this.difficulty_world_speed_y);
                                float redness = Randomizer.NextFloat(0.4F, 0.5F);
                                // Rocks above the middle line are ceiling, the rest floor; each
                                // group has its own colour and flash.
                                if (sprite.Position.Y < ScreenDimensions.MidY)
                                {
                                    if (shouldFlash && this.effect_ceiling_flash)
                                    {
                                        sprite.Color = this.effect_ceiling_flash_color;
                                    }
                                    else
                                    {
                                        sprite.Color = this.effect_ceiling_color;
                                    }
                                }
                                else
                                {
                                    if (shouldFlash && this.effect_floor_flash)
                                    {
                                        sprite.Color = this.effect_floor_flash_color;
                                    }
                                    else
                                    {
                                        sprite.Color = this.effect_floor_color;
                                    }
                                }
                            }
                        }
                        // NaN marks a column that no rock has written yet this tick.
                        for (int i = 0; i < ScreenDimensions.Width; ++i)
                        {
                            this.rocksMinY[i] = float.NaN;
                            this.rocksMaxY[i] = float.NaN;
                        }
                        foreach (Sprite sprite in this.rocks)
                        {
                            if (sprite.Enabled)
                            {
                                // The column index is the rock's x clamped into 0..Width-1, so
                                // rocks off either edge write the end columns.
                                int index = (int)MathHelper.Clamp(sprite.Position.X, 0, ScreenDimensions.Width - 1);
                                if (sprite.Position.Y < ScreenDimensions.MidY)
                                {
                                    // When several rocks land in one column, the last one in list
                                    // order wins.
                                    this.rocksMinY[index] = sprite.Position.Y;
                                }
                                else
                                {
                                    this.rocksMaxY[index] = sprite.Position.Y;
                                }
                            }
                        }
                        // Fills gaps by carrying the last known height rightward, starting from
                        // MinY and MaxY. A column with no rock to its left gets the screen edge.
                        float lastMinY = ScreenDimensions.MinY;
                        float lastMaxY = ScreenDimensions.MaxY;
                        for (int i = 0; i < ScreenDimensions.Width; ++i)
                        {
                            if (float.IsNaN(this.rocksMinY[i]))
                            {
                                this.rocksMinY[i] = lastMinY;
                            }
                            else
                            {
                                lastMinY = this.rocksMinY[i];
                            }
                            if (float.IsNaN(this.rocksMaxY[i]))
                            {
                                this.rocksMaxY[i] = lastMaxY;
                            }
                            else
                            {
                                lastMaxY = this.rocksMaxY[i];
                            }
                        }

                        // shrapnel smoken
                        foreach (Sprite shrapnel in this.smokingShrapnels)
                        {
                            // Each live smoking piece leaves one puff per tick while the puff pool
                            // has room.
                            if (shrapnel.Enabled)
                            {
                                Sprite puff = nextSpriteFromArray(this.puffs);
                                if (puff != null)
                                {
                                    puff.Color = Color.White;
                                    puff.Position = shrapnel.Position;
                                    puff.Velocity = new Vector2(Randomizer.NextFloat(-500, -400), 0);
                                    puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
                                    float lifespanSeconds = (float)Randomizer.Instance.NextDouble() * 2 + 1;

                                    puff.Alpha = 0.8F;
                                    puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
                                    puff.Scale = 1.5F;

                                    puff.AlphaVelocity = -puff.Alpha / (lifespanSeconds);
                                    puff.ScaleVelocity = 3.4F / (lifespanSeconds);
                                    puff.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2;
                                }
                            }
                        }

                        // update equalizer bars
                        VisualizationData visualizationData = new VisualizationData();
                        // Frequency values for the current song, one per bar.
                        MediaPlayer.GetVisualizationData(visualizationData);

                        if (this.effect_equalizer_visible)
                        {
                            for (int i = 0; i < this.equalizerBars.Count; i++)
                            {
                                // ScaleY = value × height × 2; at the default height of one
                                // screen, a value of 0.5 fills the whole screen height.
                                this.equalizerBars[i].ScaleY = visualizationData.Frequencies[i] * this.effect_equalizer_height * 2;
                                this.equalizerBars[i].Enabled = true;
                                this.equalizerBars[i].Visible = true;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < this.equalizerBars.Count; i++)
                            {
                                // Hidden bars are zeroed as well, so the colour step below turns
                                // them fully transparent.
                                this.equalizerBars[i].ScaleY = 0;
                                this.equalizerBars[i].Enabled = false;
                                this.equalizerBars[i].Visible = false;
                            }
                        }

                        // flash on beat
                        if (!this.effect_equalizer_rainbow)
                        {
                            // Multiplying a Color by a float scales its channels and alpha, so
                            // taller bars are brighter and a zero-height bar vanishes.
                            for (int i = 0; i < this.equalizerBars.Count; i++)
                            {
                                this.equalizerBars[i].Color = this.effect_equalizer_color * this.equalizerBars[i].ScaleY * 2;
                                this.equalizerBars[i].Rotation = 0;
                            }
                        }
                        else
                        {
                            // Rainbow mode picks one of the two colours per bar at random each
                            // tick.
                            for (int i = 0; i < this.equalizerBars.Count; i++)
                            {
                                this.equalizerBars[i].Color =
                                    Randomizer.CoinFlip() ?
                                                  this.effect_equalizer_color :
                                                  this.effect_equalizer_alt_color;
                            }

                        }

                        #endregion

                        #region board & gamepad

                        // The board accelerates only while A is held after the player has taken
                        // control.
                        bool shouldBoardAccelerate = false;
                        bool didPlayExplosionSound = false;
                        // -asin(0.5), which is -30 degrees in radians (about -0.524): the fixed
                        // thrust angle, up and to the right.
                        float boardAngle = -(float)Math.Asin(0.5F);

                        // update board behavior
                        if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.A == ButtonState.Pressed)
                        {
                            // The first press of A hands control to the player. Before that,
                            // gravity is off and the spring holds the girl at mid-height.
                            this.player_did_take_control = true;
                        }
                        if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.A == ButtonState.Pressed)
                        {
                            if (this.player_did_take_control)
                            {
                                // buttonAPressed is also read by the game-over edge detection, so
                                // an A still held at death must be released before it counts
                                // there.
                                this.buttonAPressed = true;
                                shouldBoardAccelerate = true;
                            }
                        }
                        else
                        {
                            this.buttonAPressed = false;
                        }
                        // The player turns toward -30 degrees by up to 6 degrees per tick and
                        // snaps onto it once within 6 degrees.
                        if (Math.Abs(boardAngle - player.Rotation) < (Math.PI * 6 / 180))
                        {
                            player.Rotation = boardAngle;
                        }
                        else
                        {
                            player.Rotation += ((boardAngle - player.Rotation) / Math.Abs(boardAngle - player.Rotation)) * (float)Math.PI / 30;
                        }

                        // update player behavior
                        if (!this.player_dead)
                        {
                            // The body runs once per logical player, each time on this.player.
                            for (int j = 0; j < LogicalGamer.NumPlayers; ++j)
                            {
                                bool playerShouldAccelerate = shouldBoardAccelerate;
                                Sprite playerBoard = player;

                                // interesting balance of jetpack smoke
                                {
                                    // Idle smoke every tick from the exhaust point; its y follows
                                    // the girl's tilt.
                                    Sprite newSprite = nextSpriteFromArray(this.puffs);
                                    if (newSprite != null)
                                    {
                                        newSprite.Color = Color.White;
                                        newSprite.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y - (float)Math.Sin(this.girl.Rotation) * 100);
                                        newSprite.Velocity = new Vector2(Randomizer.NextFloat(-500, -400), 0);
                                        newSprite.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
                                        float lifespanSeconds = (float)Randomizer.Instance.NextDouble() * 2 + 1;

                                        newSprite.Alpha = 0.8F;
                                        newSprite.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
                                        newSprite.Scale = 1.5F;

                                        newSprite.AlphaVelocity = -newSprite.Alpha / (lifespanSeconds);
                                        newSprite.ScaleVelocity = 3.4F / (lifespanSeconds);
                                        newSprite.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2;
                                    }
                                }

                                // Thrust needs normal flight (MinFrameIndex int.MinValue) and the
                                // button held.
                                if (this.girl.MinFrameIndex == int.MinValue && playerShouldAccelerate != false)
                                {
                                    for (int i = 0; i < 1; ++i)
                                    {
                                        Sprite newSprite = nextSpriteFromArray(this.puffs);
                                        if (newSprite != null)
                                        {
                                            newSprite.Color = Color.White;
                                            newSprite.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y - (float)Math.Sin(this.girl.Rotation) * 100);
                                            // Thrust smoke is blown opposite the thrust direction
                                            // at 750 px/s in x and 500 in y.
                                            newSprite.Velocity = new Vector2(-(float)Math.Cos(playerBoard.Rotation) * 750, -(float)Math.Sin(playerBoard.Rotation) * 500);
                                            newSprite.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
                                            float lifespanSeconds = (float)Randomizer.Instance.NextDouble() * 2 + 1;

                                            newSprite.Alpha = 0.9F;
                                            newSprite.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
                                            newSprite.Scale = 1.5F;

                                            newSprite.AlphaVelocity = -newSprite.Alpha / (lifespanSeconds);
                                            newSprite.ScaleVelocity = 3.4F / (lifespanSeconds);
                                            newSprite.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2;
                                        }
                                    }

                                    // At -30 degrees, thrust adds cos × 100 = 86.6 to x velocity
                                    // per 60 fps tick, clamped to ±200.
                                    float newXVelocity = player.Velocity.X + ((float)Math.Cos(playerBoard.Rotation) * 100) * frameRateScale;
                                    if (newXVelocity < -200)
                                    {
                                        newXVelocity = -200;
                                    }
                                    else if (newXVelocity > 200)
                                    {
                                        newXVelocity = 200;
                                    }

                                    // It adds sin × 200 = -100 to y velocity per tick (upward),
                                    // clamped to the level's y range.
                                    float newYVelocity = player.Velocity.Y + ((float)Math.Sin(playerBoard.Rotation) * 200) * frameRateScale;
                                    if (newYVelocity < this.difficulty_player_velocity_y_min)
                                    {
                                        newYVelocity = this.difficulty_player_velocity_y_min;
                                    }
                                    else if (newYVelocity > this.difficulty_player_velocity_y_max)
                                    {
                                        newYVelocity = this.difficulty_player_velocity_y_max;
                                    }
                                    player.Velocity = new Vector2(newXVelocity, newYVelocity);

                                    // The shot sound plays on every thrust tick at a random pitch.
                                    soundEffectShot.Play(0.3F, Randomizer.NextFloat(-0.5F, 0.5F), 0);

                                    // Camera jitter follows thrust: it is on while thrusting and
                                    // off otherwise.
                                    MyGame.GlobalCamera2D.JitterEnabled = true;
                                }
                                else
                                {
                                    MyGame.GlobalCamera2D.JitterEnabled = false;
                                }
                            }
                        }

                        // Damping: acceleration opposes velocity, twice as strongly in x as in y.
                        this.player.Acceleration = new Vector2(this.player.Velocity.X * -2, this.player.Velocity.Y * -1) * frameRateScale;
                        // Releasing thrust cancels upward motion at once; falling is untouched.
                        if (!shouldBoardAccelerate && this.player.Velocity.Y < 0)
                        {
                            this.player.Velocity = new Vector2(this.player.Velocity.X, 0);
                        }
                        // While controlled and time remains, a spring pulls x toward the resting x
                        // (a third of the gap per tick) and gravity pulls down.
                        if (this.player_did_take_control && this.timeUntilNextLevel > TimeSpan.Zero)
                        {
                            this.player.Velocity += new Vector2((this.playerPositionBaseX - this.player.Position.X) / 3, this.difficulty_player_gravity + this.difficulty_world_speed_y) * frameRateScale;
                        }
                        else
                        {
                            // Without control, or once time runs out, the y spring pulls toward
                            // MidY instead of gravity.
                            this.player.Velocity += new Vector2((this.playerPositionBaseX - this.player.Position.X) / 3, (ScreenDimensions.MidY - this.player.Position.Y) / 3) * frameRateScale;
                        }
                        // clamp velocities
                        float newX = this.player.Velocity.X, newY = this.player.Velocity.Y;
                        // Final clamps: x to ±200 and y to the level's limits, so the springs
                        // can't exceed them.
                        if (newX < -200)
                        {
                            newX = -200;
                        }
                        else if (newX > 200)
                        {
                            newX = 200;
                        }
                        if (newY < this.difficulty_player_velocity_y_min)
                        {
                            newY = this.difficulty_player_velocity_y_min;
                        }
                        else if (newY > this.difficulty_player_velocity_y_max)
                        {
                            newY = this.difficulty_player_velocity_y_max;
                        }
                        this.player.Velocity = new Vector2(newX, newY);

                        #endregion

                        #region walls

                        // Walls, random enemies and shooter logic run only while the level's time
                        // budget lasts.
                        if (this.timeUntilNextLevel > TimeSpan.Zero)
                        {
                            if (this.wallProxyBottom.Enabled || this.wallProxyTop.Enabled)
                            {
                                // are the wall proxies far enough away
                                if (this.distance_since_previous_wall_segment >= WALL_SEGMENT_WIDTH)
                                {
                                    // A segment is laid on the tick after the counter reaches
                                    // WALL_SEGMENT_WIDTH. At -800 px/s the counter gains 13.3 px
                                    // per tick, so a segment comes every other tick.
                                    this.distance_since_previous_wall_segment = 0;

                                    // adapt the floor and ceiling to a new target
                                    if (Randomizer.OneIn(this.difficulty_wall_variance))
                                    {
                                        // A OneIn(difficulty_wall_variance) draw sets a new pull:
                                        // the floor toward 100 px above the bottom ±100, the
                                        // ceiling toward 100 px below the top ±100.
                                        this.wallProxyBottom.Acceleration =
                                            new Vector2(0, ScreenDimensions.MaxY - 100 - this.wallProxyBottom.Position.Y + Randomizer.NextFloat(-100, 100));
                                        this.wallProxyTop.Acceleration =
                                            new Vector2(0, ScreenDimensions.MinY + 100 - this.wallProxyTop.Position.Y + Randomizer.NextFloat(-100, 100));
                                    }

                                    // The floor is kept between floor_max_height and MaxY; hitting
                                    // a limit reverses and halves its vertical speed, which makes
                                    // it bounce.
                                    if (this.wallProxyBottom.Position.Y < this.difficulty_floor_max_height)
                                    {
                                        this.wallProxyBottom.Position = new Vector2(0, this.difficulty_floor_max_height);
                                        this.wallProxyBottom.Velocity *= -0.5F;
                                    }
                                    else if (this.wallProxyBottom.Position.Y > ScreenDimensions.MaxY)
                                    {
                                        this.wallProxyBottom.Position = new Vector2(0, ScreenDimensions.MaxY);
                                        this.wallProxyBottom.Velocity *= -0.5F;
                                    }

                                    // The ceiling is kept between MinY and MidY with the same
                                    // bounce.
                                    if (this.wallProxyTop.Position.Y > ScreenDimensions.MidY)
                                    {
                                        this.wallProxyTop.Position = new Vector2(0, ScreenDimensions.MidY);
                                        this.wallProxyTop.Velocity *= -0.5F;
                                    }
                                    else if (this.wallProxyTop.Position.Y < ScreenDimensions.MinY)
                                    {
                                        this.wallProxyTop.Position = new Vector2(0, ScreenDimensions.MinY);
                                        this.wallProxyTop.Velocity *= -0.5F;
                                    }

                                    // A disabled ceiling is pinned to the top, so the tunnel check
                                    // and spawn ranges treat the whole upper screen as open.
                                    if (!this.wallProxyTop.Enabled)
                                    {
                                        this.wallProxyTop.Position = new Vector2(0, ScreenDimensions.MinY);
                                    }

                                    // If the gap is below the minimum, the ceiling is lifted to
                                    // exactly floor minus tunnel_minheight.
                                    if (this.wallProxyBottom.Position.Y - this.wallProxyTop.Position.Y < this.difficulty_tunnel_minheight)
                                    {
                                        this.wallProxyTop.Position = new Vector2(this.wallProxyTop.Position.X, this.wallProxyBottom.Position.Y - this.difficulty_tunnel_minheight);
                                    }

                                    // Pass 0 lays a floor rock and pass 1 a ceiling rock, each
                                    // only if its proxy is on.
                                    for (int i = 0; i < 2; ++i)
                                    {
                                        if ((i == 0 && this.wallProxyBottom.Enabled) || (i == 1 && this.wallProxyTop.Enabled))
                                        {
                                            Sprite wall = nextSpriteFromArray(this.rocks);
                                            if (wall != null)
                                            {
                                                // Random depth jitter of ±0.09 keeps overlapping
                                                // rock columns from fighting.
                                                wall.Depth = DEPTH_WALLS + Randomizer.NextFloat(-0.09F, 0.09F);
                                                wall.Enabled = true;
                                                wall.IsDestructible = false;
                                                // Rocks enter 64 px past the right edge. Floor rocks
                                                // sit 180 px below the floor line and ceiling rocks
                                                // 180 px above the ceiling line.
                                                wall.Position = new Vector2(ScreenDimensions.MaxX + (256 * 0.25F), i == 0 ? this.wallProxyBottom.Position.Y + (720 * 0.25F) : this.wallProxyTop.Position.Y - (720 * 0.25F));
                                                wall.Scale = 1;
                                                wall.Velocity = new Vector2(this.difficulty_world_speed_x, 0);
                                                wall.Visible = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The counter grows by the distance scrolled this tick.
                                    this.distance_since_previous_wall_segment -= this.difficulty_world_speed_x * (float)gameTime.ElapsedGameTime.TotalSeconds;
                                }

                                // new enemies
                                if (this.difficulty_enemies_enabled && Randomizer.Instance.Next((int)(this.difficulty_enemy_frequency / this.difficultyMultiplier)) == 0)
                                {
                                	System.Console.WriteLine("Generating enemy");
                                    // Random squares appear on a one-in-(frequency / multiplier)
                                    // draw per tick.
                                    AnimatedSprite newSprite = (AnimatedSprite)nextSpriteFromArray(this.enemies);
                                    if (newSprite != null)
                                    {
                                        // Colour index 0 to difficulty_num_colors - 1, chosen from
                                        // red, lime, blue and yellow.
                                        switch (Randomizer.Instance.Next(this.difficulty_num_colors))
                                        {
                                            case 0:
                                                newSprite.Color = Color.Red;
                                                break;
                                            case 1:
                                                newSprite.Color = Color.Lime;
                                                break;
                                            case 2:
                                                newSprite.Color = Color.MediumBlue;
                                                break;
                                            case 3:
                                                newSprite.Color = Color.Yellow;
                                                break;
                                        }

                                        newSprite.Depth = DEPTH_ENEMIES + Randomizer.NextFloat(-0.09F, 0.09F);
                                        newSprite.FrameIndex = ENEMY_FRAME_INDEX_SQUARE;
                                        newSprite.IsBumper = false;  // square
                                        // Spawns inside the tunnel, 10 px clear of ceiling and
                                        // floor, one width past the right edge.
                                        newSprite.Position = new Vector2(ScreenDimensions.MaxX + (newSprite.Width), Randomizer.NextFloat(this.wallProxyTop.Position.Y + 10, this.wallProxyBottom.Position.Y - 10));
                                        newSprite.Rotation = Randomizer.NextFloat(-(float)Math.PI, (float)Math.PI);
                                        newSprite.RotationVelocity = Randomizer.NextFloat(-(float)Math.PI, (float)Math.PI);
                                        newSprite.Scale = 0.35F;
                                        // ScaleMin holds the scale at its start value, while
                                        // ScaleMax and the velocity limits are left open.
                                        newSprite.ScaleMin = newSprite.Scale;
                                        newSprite.ScaleMax = float.PositiveInfinity;
                                        newSprite.Velocity = new Vector2(this.difficulty_world_speed_x, 0);
                                        newSprite.VelocityMin = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
                                        newSprite.VelocityMax = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

                                        if (newSprite.FrameIndex == ENEMY_FRAME_INDEX_CIRCLE)
                                        {
                                            Sprite proxy = nextSpriteFromArray(this.enemyProxies);
                                            if (proxy != null)
                                            {
                                                proxy.Position = newSprite.Position;
                                                proxy.Velocity = newSprite.Velocity;
                                                proxy.Visible = false;
                                                newSprite.ProxySprite = proxy;
                                                newSprite.Position += new Vector2(17, 50);
                                                newSprite.Velocity += new Vector2(-2 * 17, -2 * 50);
                                            }
                                            else
                                            {
                                                newSprite.Enabled = false;
                                                newSprite.Visible = false;
                                            }
                                        }
                                    }
                                }
                            }

                            // make shooters fire in the direction of the player when they're behind a certain alpha
                            int numVisibleShooters = 0;
                            // Counts live shooters and kills any that hit obstacles or exceed the
                            // level's limit.
                            foreach (ShooterSprite shooter in this.shooters)
                            {
                                if (shooter.Enabled && !shooter.IsDead)
                                {
                                    bool didCollide = false;

                                    numVisibleShooters++;
                                    // Once the count passes the limit, each extra shooter has one
                                    // chance in 120 per tick of a lightning strike that kills it.
                                    if (numVisibleShooters > this.difficulty_shooters_max && Randomizer.Instance.Next(120) == 0)
                                    {
                                        this.LightningStrikeAt(shooter.Position);
                                        didCollide = true;
                                    }

                                    foreach (Sprite enemy in this.enemies)
                                    {
                                        if (enemy.Enabled)
                                        {
                                            // Only non-bumper enemies count: a shooter is not
                                            // destroyed by its own shots.
                                            if (enemy.BoundingBox.Intersects(shooter.BoundingBox) && !enemy.IsBumper)
                                            {
                                                didCollide = true;
                                                shooter.Velocity = enemy.Velocity;
                                            }
                                        }
                                    }

                                    // Flying into a rock also kills a shooter, which first takes
                                    // on the rock's velocity.
                                    foreach (Sprite rock in this.rocks)
                                    {
                                        if (rock.Enabled)
                                        {
                                            if (rock.BoundingBox.Intersects(shooter.BoundingBox))
                                            {
                                                didCollide = true;
                                                shooter.Velocity = rock.Velocity;
                                            }
                                        }
                                    }

                                    // A killed shooter explodes with smoke 114 px below its centre
                                    // and no longer counts.
                                    if (didCollide)
                                    {
                                        shooter.Kill();
                                        this.explodeWithSmoke(shooter.Position + new Vector2(0, 114));
                                        numVisibleShooters--;
                                    }
                                }
                            }
                            if (this.difficulty_shooters_max > 0)
                            {
                                // Base odds divided by the player multiplier: 60 / 1 = 60, or 40
                                // with two players.
                                int odds = (int)(this.difficulty_shooters_frequency / this.difficultyMultiplier);
                                if (this.numVisibleSpritesInArray(this.shooters) == 0)
                                {
                                    // With no shooter visible the argument drops fivefold, 60 to
                                    // 12, so the first one arrives sooner.
                                    odds /= 5;
                                }
                                // Spawns only while fewer than the limit are visible.
                                if (Randomizer.OneIn(odds) && this.numVisibleSpritesInArray(this.shooters) < this.difficulty_shooters_max)
                                {
                                    ShooterSprite shooter = (ShooterSprite)nextSpriteFromArray(this.shooters);  // square
                                    if (shooter != null)
                                    {
                                        // Only levels 8-10 can yield type 2 (five-shot) shooters;
                                        // every other level, including 1 and 2, gets type 1.
                                        switch (this.level)
                                        {
                                            #region enemy types

                                            case 8:
                                                shooter.GirlIndex = 2;
                                                break;
                                            case 9:
                                                shooter.GirlIndex = Randomizer.Instance.Next(1, 3);
                                                break;
                                            case 10:
                                                shooter.GirlIndex = Randomizer.Instance.Next(1, 3);
                                                break;
                                            default:
                                                shooter.GirlIndex = 1;
                                                break;

                                            #endregion
                                        }
                                        // Guitar frame 1 to 3; when the shooter dies, the powerup
                                        // takes this frame.
                                        shooter.GuitarFrameIndex = Randomizer.Instance.Next(1, 4);
                                        shooter.IsDestructible = false;

                                        // Spawn height stays between the enabled wall lines, or
                                        // the screen edges where a wall is off.
                                        float minY = ScreenDimensions.MinY;
                                        float maxY = ScreenDimensions.MaxY;
                                        if (this.wallProxyBottom.Enabled)
                                        {
                                            maxY = this.wallProxyBottom.Position.Y;
                                        }
                                        if (this.wallProxyTop.Enabled)
                                        {
                                            minY = this.wallProxyTop.Position.Y;
                                        }

                                        // Enters 256 px past the right edge, at least one shooter
                                        // height inside the vertical range.
                                        shooter.Position = new Vector2(ScreenDimensions.MaxX + (256), Randomizer.NextFloat(minY + shooter.Height, maxY - shooter.Height));
                                        switch (Randomizer.Instance.Next(this.difficulty_num_colors))
                                        {
                                            case 0:
                                                shooter.ShotColor = Color.Lime;
                                                break;
                                            case 1:
                                                shooter.ShotColor = Color.Red;
                                                break;
                                            case 2:
                                                shooter.ShotColor = Color.MediumBlue;
                                                break;
                                            case 3:
                                                shooter.ShotColor = Color.Yellow;
                                                break;
                                        }
                                        // The shooter takes the colour of its shots.
                                        shooter.SetColor(shooter.ShotColor);
                                        shooter.SetDepth(DEPTH_ENEMIES + Randomizer.NextFloat(-0.009F, 0.009F));
                                        shooter.Strength = 20;
                                        // Each shooter needs a proxy to steer by; without a free
                                        // one it is put back at once.
                                        shooter.ProxySprite = nextSpriteFromArray(this.enemyProxies);
                                        if (shooter.ProxySprite != null)
                                        {
                                            shooter.ProxySprite.Visible = false;
                                            // The proxy is placed 100 to 500 px left of the
                                            // shooter, so the shooter flies in toward it.
                                            shooter.ProxySprite.Position = shooter.Position + new Vector2(Randomizer.NextFloat(-500, -100), Randomizer.NextFloat(-100, 100));
                                        }
                                        else
                                        {
                                            shooter.Enabled = false;
                                            shooter.Visible = false;
                                        }
                                    }
                                }
                            }
                        }

                        // obstacle mode
                        if (this.difficulty_obstacles_enabled)
                        {
                            // The obstacle counter grows by the distance scrolled.
                            this.difficulty_obstacle_distance_since_previous += -this.difficulty_world_speed_x * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (this.difficulty_obstacle_distance_since_previous > this.difficulty_obstacle_distance_x)
                            {
                                AnimatedSprite newSprite = (AnimatedSprite)nextSpriteFromArray(this.enemies);
                                if (newSprite != null)
                                {
                                    // The counter resets only when a sprite was free; otherwise
                                    // the next tick tries again.
                                    this.difficulty_obstacle_distance_since_previous = 0;
                                    newSprite.Color = Color.Black;
                                    newSprite.Depth = DEPTH_ENEMIES + Randomizer.NextFloat(-0.09F, 0.09F);
                                    newSprite.FrameIndex = ENEMY_FRAME_INDEX_SQUARE;
                                    newSprite.IsBumper = false;
                                    newSprite.IsDestructible = false;
                                    // Black obstacles appear inside the tunnel like random squares
                                    // and cannot be destroyed.
                                    newSprite.Position = new Vector2(ScreenDimensions.MaxX + (newSprite.Width), Randomizer.NextFloat(this.wallProxyTop.Position.Y + 10, this.wallProxyBottom.Position.Y - 10));
                                    newSprite.Rotation = Randomizer.NextFloat(-(float)Math.PI, (float)Math.PI);
                                    newSprite.RotationVelocity = Randomizer.NextFloat(-(float)Math.PI, (float)Math.PI);
                                    newSprite.Scale = 0.35F;
                                    newSprite.ScaleMin = newSprite.Scale;
                                    newSprite.ScaleMax = float.PositiveInfinity;
                                    newSprite.Velocity = new Vector2(this.difficulty_world_speed_x, 0);
                                    newSprite.VelocityMin = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
                                    newSprite.VelocityMax = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
                                }
                            }
                        }

                        // While the T-Rex roars, it hurls black squares from its own position,
                        // using the obstacle spacing.
                        if (this.effect_trex && this.trex.IsRoaring)
                        {
                            this.difficulty_obstacle_distance_since_previous += -this.difficulty_world_speed_x * (float)gameTime.ElapsedGameTime.TotalSeconds;
                            // Throws only when the girl is more than 300 px away in x.
                            if (this.difficulty_obstacle_distance_since_previous > this.difficulty_obstacle_distance_x && MathHelper.Distance(this.girl.Position.X, this.trex.Position.X) > 300)
                            {
                                AnimatedSprite newSprite = (AnimatedSprite)nextSpriteFromArray(this.enemies);
                                if (newSprite != null)
                                {
                                    this.difficulty_obstacle_distance_since_previous = 0;
                                    newSprite.Color = Color.Black;
                                    newSprite.Depth = DEPTH_ENEMIES + Randomizer.NextFloat(-0.09F, 0.09F);
                                    newSprite.FrameIndex = ENEMY_FRAME_INDEX_SQUARE;
                                    newSprite.IsBumper = false;
                                    newSprite.IsDestructible = false;
                                    newSprite.Position = this.trex.Position;
                                    newSprite.Rotation = Randomizer.NextFloat(-(float)Math.PI, (float)Math.PI);
                                    newSprite.RotationVelocity = Randomizer.NextFloat(-(float)Math.PI, (float)Math.PI);
                                    newSprite.Scale = 0.35F;
                                    newSprite.ScaleMin = newSprite.Scale;
                                    newSprite.ScaleMax = float.PositiveInfinity;
                                    // Aimed at the girl at 500 px/s, then vertical speed is capped
                                    // at ±100 and the vector is rescaled to 500. For example (600,
                                    // -200) normalizes to (474, -158), is capped to (474, -100)
                                    // and rescales to about (489, -103).
                                    newSprite.Velocity = this.girl.Position - this.trex.Position;
                                    newSprite.Velocity *= 500 / newSprite.Velocity.Length();
                                    newSprite.Velocity = new Vector2(newSprite.Velocity.X, MathHelper.Clamp(newSprite.Velocity.Y, -100, 100));
                                    newSprite.Velocity *= 500 / newSprite.Velocity.Length();
                                    newSprite.VelocityMin = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
                                    newSprite.VelocityMax = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
                                }
                            }
                        }

                        // new enemy shots
                        foreach (ShooterSprite shooter in this.shooters)
                        {
                            // Only fully faded-in, living shooters fire (Alpha exactly 1).
                            if (shooter.Enabled && shooter.Alpha == 1 && !shooter.IsDead)
                            {
                                // One firing chance in shot_frequency / multiplier per tick; 270
                                // gives roughly one shot every 4.5 s at 60 fps.
                                if (Randomizer.Instance.Next((int)(this.difficulty_shooters_shot_frequency / this.difficultyMultiplier)) == 0)
                                {
                                    switch (shooter.GirlIndex)
                                    {
                                        #region Type 1 shooter: one shot
                                        // Type 1: one bumper shot straight at the player.
                                        case (1):
                                            {
                                                AnimatedSprite newSprite = (AnimatedSprite)nextSpriteFromArray(this.enemies);
                                                if (newSprite != null)
                                                {
                                                    newSprite.Color = shooter.ShotColor;
                                                    newSprite.FrameIndex = 4;
                                                    newSprite.IsBumper = true;
                                                    newSprite.Position = shooter.Position;
                                                    newSprite.RotationVelocity = 0.5F;
                                                    newSprite.Scale = 1;
                                                    // Direction to the player, rescaled to the shot
                                                    // speed.
                                                    newSprite.Velocity = player.Position - newSprite.Position;
                                                    newSprite.Velocity *= this.difficulty_shooters_shot_speed / newSprite.Velocity.Length();

                                                    // Recoil: the shooter is pushed back by half the
                                                    // shot's velocity.
                                                    shooter.Velocity += -newSprite.Velocity / 2;

                                                    this.soundEffectLaser.Play(0.3F, Randomizer.NextFloat(-0.5F, 0.5F), 0);
                                                }
                                            break;
                                            }
                                        #endregion
                                        #region Type 2 shooter: three shots
                                        // Type 2: a spread of shots aimed above and below the
                                        // player.
                                        case (2):
                                            {
                                                // Offsets -100, -50, 0, 50 and 100 px give five
                                                // shots per volley.
                                                for (int i = -100; i <= 100; i += 50)
                                                {
                                                    AnimatedSprite newSprite = (AnimatedSprite)nextSpriteFromArray(this.enemies);
                                                    if (newSprite != null)
                                                    {
                                                        newSprite.Color = shooter.ShotColor;
                                                        newSprite.FrameIndex = 4;
                                                        newSprite.IsBumper = true;
                                                        newSprite.Position = shooter.Position;
                                                        newSprite.RotationVelocity = 0.5F;
                                                        newSprite.Scale = 1;
                                                        newSprite.Velocity = player.Position + new Vector2(0, i) - newSprite.Position; // note the vertical offset
                                                        newSprite.Velocity *= this.difficulty_shooters_shot_speed / newSprite.Velocity.Length();
                                                        // Outer shots are slower: (200 - 0.2 × |offset|) /
                                                        // 200 gives 0.9 for ±100 and 0.95 for ±50.
                                                        newSprite.Velocity *= (200 - Math.Abs(i * 0.2F)) / 200;

                                                        // Only the centre shot applies recoil.
                                                        if (i == 0)
                                                        {
                                                            shooter.Velocity += -newSprite.Velocity / 2;
                                                        }
                                                    }
                                                }
                                            // One laser sound per volley, not per shot.
                                            this.soundEffectLaser.Play(0.3F, Randomizer.NextFloat(-0.5F, 0.5F), 0);

                                            break;
                                            }
                                        #endregion
                                    }
                                }
                            }
                        }

                        // deal with shooters near proxy
                        if (this.trex == null || (this.trex != null && !this.trex.Enabled))
                        {
                        foreach (AnimatedSprite shooter in this.shooters)
                        {
                            if (shooter.Enabled && shooter.ProxySprite != null)
                            {
                                // The proxy's column gives the ceiling and floor heights that
                                // bound it.
                                float minSpriteY = this.rocksMinY[(int)MathHelper.Clamp(shooter.ProxySprite.Position.X, 0, ScreenDimensions.Width - 1)];
                                float maxSpriteY = this.rocksMaxY[(int)MathHelper.Clamp(shooter.ProxySprite.Position.X, 0, ScreenDimensions.Width - 1)];

                                // Shooters are reset to white each tick while the T-Rex is not
                                // out.
                                shooter.Color = Color.White;

                                // A OneIn(300) draw jumps the proxy to a random spot in the right
                                // half, between the rock lines.
                                if (Randomizer.OneIn(300))
                                {
                                    shooter.ProxySprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, ScreenDimensions.MaxX - (ScreenDimensions.Width * 300 / 1280)), Randomizer.NextFloat(minSpriteY, maxSpriteY));
                                }
                                else
                                {
                                    // random movement
                                    shooter.ProxySprite.Position += new Vector2(Randomizer.NextFloat(-10, 10), Randomizer.NextFloat(-10, 10));
                                    // The proxy may not wander into the left half of the screen.
                                    if (shooter.ProxySprite.Position.X < ScreenDimensions.MidX)
                                    {
                                        shooter.ProxySprite.Position = new Vector2(ScreenDimensions.MidX, shooter.ProxySprite.Position.Y);
                                    }
                                }
                                // Keeps the proxy at least one shooter height inside the rock
                                // lines.
                                shooter.ProxySprite.Position = new Vector2(shooter.ProxySprite.Position.X, MathHelper.Clamp(shooter.ProxySprite.Position.Y, minSpriteY + shooter.Height, maxSpriteY - shooter.Height));
                            }
                        }
        }

                        // allow some space between the shooters
                        foreach (AnimatedSprite shooter1 in this.shooters)
                        {
                            // Pairs of enabled shooters whose proxies sit closer than a shooter
                            // width get one proxy moved to a random spot.
                            if (shooter1.Enabled)
                            {
                                foreach (AnimatedSprite shooter2 in this.shooters)
                                {
                                    if (shooter2.Enabled && shooter2 != shooter1)
                                    {
                                        // Reads ProxySprite on both shooters, so every enabled
                                        // shooter is expected to hold a proxy at this point.
                                        if ((shooter1.ProxySprite.Position - shooter2.ProxySprite.Position).Length() < shooter1.Width)
                                        {
                                            shooter1.ProxySprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, ScreenDimensions.MaxX - shooter1.Width), Randomizer.NextFloat(ScreenDimensions.MinY + shooter1.Height, ScreenDimensions.MaxY - shooter1.Height));
                                        }
                                    }
                                }
                            }
                        }
                        foreach (ShooterSprite shooter1 in this.shooters)
                        {
                            // Overlapping living shooters are pushed apart by 1.1 times their
                            // separation.
                            if (shooter1.Enabled && !shooter1.IsDead)
                            {
                                foreach (ShooterSprite shooter2 in this.shooters)
                                {
                                    if (shooter2.Enabled && !shooter2.IsDead && shooter2 != shooter1)
                                    {
                                        if ((shooter1.Position - shooter2.Position).Length() < shooter1.Width)
                                        {
                                            shooter1.Velocity = (shooter1.Position - shooter2.Position) * 1.1F;
                                        }
                                    }
                                }
                            }
                        }

                        // aim at player (slowly)
                        foreach (ShooterSprite shooter in this.shooters)
                        {
                            // Shooters turn toward the player by at most π/100 per tick.
                            if (shooter.Enabled && !shooter.IsDead)
                            {
                                Vector2 direction = this.player.Position - shooter.Position;
                                direction.Normalize();
                                // Atan of y/x gives only -90 to 90 degrees, so a player on the far
                                // side aims the same as a mirrored one.
                                float angle = (float)Math.Atan(direction.Y / direction.X);
                                shooter.Rotation = MathHelper.Clamp(angle, shooter.Rotation - (float)Math.PI / 100, shooter.Rotation + (float)Math.PI / 100);
                            }
                        }

                        // detect player shots to stored shooters
                        foreach (ShooterSprite sprite in this.shooters)
                        {
                            // Player shots hit only fully faded-in, living shooters.
                            if (sprite.Enabled && sprite.Alpha == 1 && !sprite.IsDead)
                            {
                                foreach (AnimatedSprite shot in this.bullets)
                                {
                                    if (shot.Enabled && shot.Alpha == 1)
                                    {
                                        // AssociatedSprites lists shots already counted against
                                        // this shooter, so a piercing shot scores once per pass.
                                        if (sprite.Enabled && sprite.Alpha == 1 && !sprite.AssociatedSprites.Contains(shot))
                                        {
                                            if (shot.BoundingBox.Intersects(sprite.BoundingBox))
                                            {
                                                // A frame 1 shot flies on and is remembered; any
                                                // other shot is used up.
                                                if (shot.FrameIndex == 1)
                                                {
                                                    sprite.AssociatedSprites.Add(shot);
                                                }
                                                else
                                                {
                                                    shot.Enabled = false;
                                                    shot.Visible = false;
                                                }
                                                // Each hit costs one strength point: 20 for normal
                                                // shooters, 100 for the T-Rex shooter.
                                                sprite.Strength--;
                                                if (sprite.Strength > 0)
                                                {
                                                    // A surviving shooter gets a small burst, a hit
                                                    // reaction and a knock of a third of the shot's
                                                    // velocity.
                                                    this.explode(shot, 10, 50);
                                                    sprite.Hit();
                                                    sprite.Velocity = shot.Velocity / 3;
                                                    // didPlayExplosionSound limits explosion sounds to
                                                    // one per tick.
                                                    if (!didPlayExplosionSound)
                                                    {
                                                        didPlayExplosionSound = true;
                                                        this.soundEffectExplode.Play(0.5F, Randomizer.NextFloat(-0.5F, 0.5F), 0);
                                                    }
                                                }
                                                else
                                                {
                                                    // A destroyed shooter gets a 200-piece burst, 10000
                                                    // points and a kill that keeps the killing shot.
                                                    sprite.Velocity = shot.Velocity / 2;
                                                    this.explode2(sprite, 200, 400, 4);
                                                    this.score += 10000;
                                                    sprite.Kill(shot);
                                                    if (!didPlayExplosionSound)
                                                    {
                                                        didPlayExplosionSound = true;
                                                        this.soundEffectExplode.Play(0.7F, Randomizer.NextFloat(-0.5F, 0.5F), 0);
                                                    }

                                                    // A guitar powerup, when one is free, tumbles back
                                                    // and down from the kill.
                                                    AnimatedSprite powerup = (AnimatedSprite)nextSpriteFromArray(this.powerups);
                                                    if (powerup != null)
                                                    {
                                                        powerup.Alpha = 1.0F;
                                                        powerup.AlphaVelocity = 0;
                                                        powerup.FrameIndex = sprite.GuitarFrameIndex;
                                                        powerup.Acceleration = new Vector2(-150, 40);
                                                        powerup.Position = sprite.Position;
                                                        powerup.RotationVelocity = Randomizer.NextFloat(-2.5F, -1.5F);
                                                        powerup.Velocity = new Vector2(10, -10);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A shot that is gone or fading is dropped from the list,
                                        // so a later pass can count again.
                                        if (sprite.AssociatedSprites.Contains(shot))
                                        {
                                            sprite.AssociatedSprites.Remove(shot);
                                        }
                                    }
                                }
                            }
                        }

                        // update trex
                        if (this.trex != null)
                        {
                            // After its appearance, clearing effect_trex sends the T-Rex left; it
                            // is disabled once fully off-screen.
                            if (!this.effect_trex && this.trexDidAppear && !this.trex.IsDead)
                            {
                                this.trex.Acceleration = new Vector2(-100, 0);
                                if (this.trex.Position.X < ScreenDimensions.MinX - (this.trex.Width / 2))
                                {
                                    this.trex.Enabled = false;
                                    this.trex.Visible = false;
                                }
                            }
                            // First frame of effect_trex: the T-Rex appears, roars and shows the
                            // boss bar.
                            if (this.effect_trex && !this.trexDidAppear)
                            {
                                this.trex.Enabled = true;
                                this.trexDidAppear = true;
                                this.trex.Roar();
                                this.soundEffectTrex.Play();

                                this.bossStrengthBar.Enabled = true;
                                this.bossStrengthBar.Visible = true;
                                this.bossStrengthBarBackground.Enabled = true;
                                this.bossStrengthBarBackground.Visible = true;
                                this.bossIcon.Enabled = true;
                                this.bossIcon.Visible = true;
                            }

                            // While out, it roars on a OneIn(120) draw with a slightly varied
                            // pitch.
                            if (this.effect_trex && Randomizer.OneIn(120))
                            {
                                this.trex.Roar();
                                this.soundEffectTrex.Play(1, Randomizer.NextFloat(-0.2F, 0.2F), 0);
                            }
                            if (this.trexProxySprite.Enabled)
                            {
                                // The proxy jumps at one chance in 250 to a random spot within 300
                                // px of the left edge, 500 px below the top and 200 px above the
                                // bottom.
                                if (Randomizer.Instance.Next(250) == 0)
                                {
                                    this.trexProxySprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MinX, ScreenDimensions.MinX + 300), Randomizer.NextFloat(ScreenDimensions.MinY + 500, ScreenDimensions.MaxY - 200));
                                }
                                else
                                {
                                    this.trexProxySprite.Position += new Vector2(Randomizer.NextFloat(-10, 10), Randomizer.NextFloat(-10, 10));
                                    // Otherwise it jitters by ±10 px but can't pass MinX + 300.
                                    if (this.trexProxySprite.Position.X > ScreenDimensions.MinX + 300)
                                    {
                                        this.trexProxySprite.Position = new Vector2(ScreenDimensions.MinX + 300, this.trexProxySprite.Position.Y);
                                    }
                                }
                            }
                            if (this.trex.Enabled)
                            {
                                Vector2 headDirection = this.player.Position - this.trex.HeadPosition;
                                headDirection.Normalize();
                                // Head angle toward the player, in the same -90 to 90 degree range
                                // as the shooters.
                                float headAngle = (float)Math.Atan(headDirection.Y / headDirection.X);
                                // Turns by π/120 (1.5 degrees) per tick and snaps once within 3
                                // degrees.
                                if (Math.Abs(headAngle - this.trex.Rotation) < (Math.PI * 3 / 180))
                                {
                                    this.trex.Rotation = headAngle;
                                }
                                else
                                {
                                    this.trex.Rotation += ((headAngle - this.trex.Rotation) / Math.Abs(headAngle - this.trex.Rotation)) * (float)Math.PI / 120;
                                }
                            }
                            // At one chance in 500 per tick, every enabled shooter gets a new
                            // random shot colour.
                            if (this.trex.Enabled && Randomizer.Instance.Next(500) == 0)
                            {
                                foreach (ShooterSprite sprite in shooters)
                                {
                                    if (sprite.Enabled)
                                    {
                                        switch (Randomizer.Instance.Next(4))
                                        {
                                            case 0:
                                                sprite.ShotColor = Color.Lime;
                                                break;
                                            case 1:
                                                sprite.ShotColor = Color.Red;
                                                break;
                                            case 2:
                                                sprite.ShotColor = Color.MediumBlue;
                                                break;
                                            case 3:
                                                sprite.ShotColor = Color.Yellow;
                                                break;
                                        }
                                    }
                                }
                            }
                            // A spring pulls the T-Rex toward its proxy: a tenth of the x gap and
                            // a twentieth of the y gap per tick.
                            if (this.trex.Enabled && this.trexDidAppear && this.effect_trex)
                            {
                                this.trex.Velocity += new Vector2((trexProxySprite.Position.X - this.trex.Position.X) / 10, (trexProxySprite.Position.Y - this.trex.Position.Y) / 20);
                                // Its x is capped at MinX + 400.
                                if (this.trex.Position.X > ScreenDimensions.MinX + 400)
                                {
                                    this.trex.Position = new Vector2(ScreenDimensions.MinX + 400, this.trex.Position.Y);
                                }
                            }
                            // While leaving, the T-Rex keeps the exit acceleration set above.
                            if (this.trex.Enabled && this.effect_trex)
                            {
                                // Damping against its velocity, applied only while effect_trex
                                // holds.
                                this.trex.Acceleration = new Vector2(this.trex.Velocity.X * -2, this.trex.Velocity.Y * -2);
                            }
                            if (this.trex.Enabled)
                            {
                                // While the T-Rex is enabled, shooter proxies are pinned to its
                                // shooter point, and the shooter code after the switch snaps
                                // shooters onto them.
                                foreach (AnimatedSprite sprite in this.shooters)
                                {
                                    if (sprite.Enabled && sprite.ProxySprite != null)
                                    {
                                        sprite.Color = Color.White;
                                        sprite.ProxySprite.Position = this.trex.ShooterPosition;
                                    }
                                }
                            }
                        }

                        // wrap around the background_sky
                        if (this.background_sky != null && (this.background_sky.Position.X + (this.background_sky.Width / 2)) < ScreenDimensions.MaxX)
                        {
                            // Once the sky's right edge is inside the screen, it jumps back so its
                            // left edge is at MinX.
                            this.background_sky.Position = new Vector2(ScreenDimensions.MinX + (this.background_sky.Width / 2), this.background_sky.Position.Y);
                        }

                        // detect obstacle collisions
                        if (!this.player_dead)
                        {
                            // Collisions are checked only after the invincibility timer has run
                            // out.
                            if (this.player_invincible == TimeSpan.Zero)
                            {
                                bool shouldKillPlayer = false;

                                foreach (Sprite asprite in this.enemies)
                                {
                                    // Only enemies that are fully faded in can collide.
                                    if (asprite.Visible && (asprite as AnimatedSprite).Alpha == 1.0F)  // square
                                    {
                                        if (asprite.BoundingBox.Intersects(this.playerBoundingBox.BoundingBox))
                                        {
                                            // Squares and obstacles kill. Bumper shots push the
                                            // player by five times their velocity and explode.
                                            if (!asprite.IsBumper)
                                            {
                                                this.player_dead = true;
                                                shouldKillPlayer = true;
                                            }
                                            else
                                            {
                                                this.player.Velocity += asprite.Velocity * 5;
                                                asprite.Enabled = false;
                                                asprite.Visible = false;
                                                this.explode(asprite, 50, 500);
                                            }
                                        }
                                    }
                                }
                                // Touching any enabled rock kills.
                                foreach (Sprite sprite in this.rocks)
                                {
                                    if (sprite.Enabled)  // square
                                    {
                                        if (sprite.BoundingBox.Intersects(this.playerBoundingBox.BoundingBox))
                                        {
                                            this.player_dead = true;
                                            shouldKillPlayer = true;
                                        }
                                    }
                                }

                                if (shouldKillPlayer == true)
                                {
                                    // Death: died frames from 30, the girl falls with a spin, the
                                    // board tumbles, the music pauses and the player is disabled.
                                    girl.IsDead = true;
                                    girl.FrameIndex = GIRL_FRAMES_DIED_START;
                                    girl.FrameIndexVelocity = 0.5F;
                                    girl.Acceleration = new Vector2(0, 800);
                                    girl.RotationVelocity = 2;
                                    girl.Velocity = new Vector2(10, -10);
                                    board.Acceleration = new Vector2(-40, 100);
                                    board.RotationVelocity = Randomizer.NextFloat(-1.0F, -0.5F);
                                    board.Velocity = new Vector2(10, -130);
                                    player.Enabled = false;
                                    this.soundEffectGirlDied.Play(1.0F, Randomizer.NextFloat(0, 0.3F), 0);
                                    target.Visible = false;
                                    if (MediaPlayer.GameHasControl)
                                    {
                                        MediaPlayer.Pause();
                                    }
                                    // Keeps the music paused until the next life's resume.
                                    this.shouldResumeMediaPlayer = false;

                                    // Smoke burst 17% of the screen height below the player.
                                    this.explodeWithSmoke(player.Position + new Vector2(0, ScreenDimensions.Height * 0.17F));
                                }
                            }
                            else
                            {
                                // Invincibility counts down. The shield fades in the last second
                                // and turns off at zero, and the timer is pinned at zero so the
                                // collision check can run.
                                this.player_invincible -= gameTime.ElapsedGameTime;
                                this.playerShield.Position = this.player.Position;
                                if (this.player_invincible <= TimeSpan.FromSeconds(1))
                                {
                                    this.playerShield.AlphaVelocity = -1;
                                }
                                if (this.player_invincible <= TimeSpan.Zero)
                                {
                                    this.player_invincible = TimeSpan.Zero;
                                    this.playerShield.Enabled = false;
                                    this.playerShield.Visible = false;
                                }
                            }
                        }
                        else
                        {
                            // frame 74 is end position in the air
                            if (girl.FrameIndex > GIRL_FRAMES_DIED_END)
                            {
                                // Frames past 74 wrap back to the first died frame.
                                girl.FrameIndex = GIRL_FRAMES_DIED_START;
                            }
                            if (girl.FrameIndex == (GIRL_FRAMES_DIED_END + 15))
                            {
                                girl.FrameIndexVelocity = 0.25F;
                            }
                            // Stops on the last died frame while she keeps falling.
                            if (girl.FrameIndex == GIRL_FRAMES_DIED_END)
                            {
                                girl.FrameIndexVelocity = 0;
                            }

                            // Once she leaves the left or bottom edge, the next life starts, or
                            // the game ends.
                            if (this.girl.Position.X < ScreenDimensions.MinX || this.girl.Position.Y > ScreenDimensions.MaxY)
                            {
                                MyGame.GlobalCamera2D.ZoomTarget = 1.0F;
                                MyGame.GlobalCamera2D.RotationTarget = 0.0F;
                                this.startLife();
                            }

                            // The camera returns to neutral while she falls.
                            MyGame.GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                            MyGame.GlobalCamera2D.ZoomTarget = 1.0F;
                            MyGame.GlobalCamera2D.RotationTarget = 0.0F;
                            MyGame.GlobalCamera2D.Update(gameTime);
                        }

                        // disable offscreen bullets
                        foreach (Sprite bullet in this.bullets)
                        {
                            if (bullet.Enabled)
                            {
                                // Bullets are culled off the right, top or bottom edge; the left
                                // edge is not checked.
                                if (bullet.Position.X > ScreenDimensions.MaxX || bullet.Position.Y < ScreenDimensions.MinY || bullet.Position.Y > ScreenDimensions.MaxY)
                                {
                                    bullet.Enabled = false;
                                    bullet.Visible = false;
                                }
                            }
                        }

                        // disable offscreen enemies
                        foreach (Sprite sprite in this.enemies)
                        {
                            if (sprite.Enabled)
                            {
                                // Enemies are culled once fully past the left edge or a full
                                // height beyond the top or bottom.
                                if (sprite.Position.X + sprite.Width < ScreenDimensions.MinX || sprite.Position.Y + sprite.Height < ScreenDimensions.MinY || sprite.Position.Y - sprite.Height > ScreenDimensions.MaxY)
                                {
                                    sprite.Enabled = false;
                                    sprite.Visible = false;
                                }
                            }
                        }

                        // disable offscreen shooters
                        foreach (AnimatedSprite sprite in this.shooters)
                        {
                            if (sprite.Enabled)
                            {
                                if (sprite.Position.X + sprite.Width < ScreenDimensions.MinX || sprite.Position.Y + sprite.Height < ScreenDimensions.MinY || sprite.Position.Y - sprite.Height > ScreenDimensions.MaxY)
                                {
                                    sprite.Enabled = false;
                                    sprite.Visible = false;
                                }
                            }
                        }

                        // disable offscreen proxies
                        foreach (Sprite sprite in this.enemyProxies)
                        {
                            if (sprite.Enabled)
                            {
                                // Proxies get a 500 px margin on the left before culling.
                                if (sprite.Position.X + sprite.Width < ScreenDimensions.MinX - 500 || sprite.Position.Y + sprite.Height < ScreenDimensions.MinY || sprite.Position.Y - sprite.Height > ScreenDimensions.MaxY)
                                {
                                    sprite.Enabled = false;
                                    sprite.Visible = false;
                                }
                            }
                        }

                        // disable offscreen powerups
                        foreach (Sprite sprite in this.powerups)
                        {
                            if (sprite.Enabled)
                            {
                                if (sprite.Position.X + sprite.Width < ScreenDimensions.MinX || sprite.Position.Y + sprite.Height < ScreenDimensions.MinY || sprite.Position.Y - sprite.Height > ScreenDimensions.MaxY)
                                {
                                    sprite.Enabled = false;
                                    sprite.Visible = false;
                                }
                            }
                        }

                        // disable offscreen rocks
                        foreach (Sprite sprite in this.rocks)
                        {
                            if (sprite.Enabled)
                            {
                                // Rocks are culled only past the left edge.
                                if (sprite.Position.X + sprite.Width < ScreenDimensions.MinX)
                                {
                                    sprite.Enabled = false;
                                    sprite.Visible = false;
                                }
                            }
                        }

                        // keep player bounded to the screen and move around if he's dead
                        if (player.Position.Y < ScreenDimensions.MinY + player.Height)
                        {
                            // Keeps the player one player-height inside the top and bottom edges,
                            // alive or dead.
                            player.Position = new Vector2(player.Position.X, ScreenDimensions.MinY + player.Height);
                        }
                        else if (player.Position.Y > ScreenDimensions.MaxY - player.Height)
                        {
                            player.Position = new Vector2(player.Position.X, ScreenDimensions.MaxY - player.Height);
                        }

                        if (!player_dead)
                        {
                            // set player frame
                            int theFrame = (int)((this.board.Rotation + 0.19) * 78);
                            // Frame = (board rotation + 0.19) × 78, clamped to 0..29 and inverted.
                            // Level flight gives (0.19 × 78 = 14) → 15; a steep climb of -0.2
                            // gives 0 → 29.
                            if (theFrame < 0)
                            {
                                theFrame = 0;
                            }
                            else if (theFrame > 29)
                            {
                                theFrame = 29;
                            }
                            theFrame = 29 - theFrame;
                            // Frames are chosen only in normal flight.
                            if (girl.MinFrameIndex == int.MinValue && !girl.IsDead)
                            {
                                girl.FrameIndex = theFrame;
                                // At full climb (frame 29) the 30-frame loop from frame 75 plays
                                // instead.
                                if (girl.FrameIndex == 29)
                                {
                                    this.girlSkirtFrameCounter++;
                                    // (counter - 1) % 60 / 2 holds each loop frame for two ticks:
                                    // counters 1 and 2 show 75, 3 shows 76, and the cycle repeats
                                    // every 60 ticks.
                                    girl.FrameIndex = (this.girlSkirtFrameCounter - 1) % (60) / 2 + GIRL_FRAMES_BLOWING_START;
                                }
                                else
                                {
                                    // Any other tilt restarts the loop from its first frame next
                                    // time.
                                    this.girlSkirtFrameCounter = 0;
                                }
                            }

                            // update positions
                            girl.Position = this.player.Position;
                            // The girl, collision box and board follow the player; the board sits
                            // 15 px right and 140 px below.
                            girl.Rotation = this.board.Rotation;
                            this.playerBoundingBox.Position = this.player.Position + new Vector2(20, 25);
                            board.Position = girl.Position + new Vector2(15, 140);
                            float oldAngle = this.board.Rotation;
                            // Board tilt is asin(vy / 2000). With vy clamped to ±400 that stays
                            // within about ±0.2 rad.
                            this.board.Rotation = (float)Math.Asin(this.player.Velocity.Y / 200 / 10);
                            // Tilt may change by at most 0.13 rad per tick in either direction.
                            if (this.board.Rotation - oldAngle < (-13 / 100F))
                            {
                                this.board.Rotation = oldAngle - (13 / 100F);
                            }
                            if (this.board.Rotation - oldAngle > (13 / 100F))
                            {
                                this.board.Rotation = oldAngle + (13 / 100F);
                            }
                            // The target sits 50 to 500 px out along the girl's rotation minus 8
                            // degrees, re-randomized each tick.
                            float newAngle = girl.Rotation + ROCKETGIRL_ROCKET_ROTATION_OFFSET;
                            Vector2 delta = new Vector2(ROCKETGIRL_TARGET_OFFSET_X, ROCKETGIRL_TARGET_OFFSET_Y);
                            delta *= Randomizer.NextFloat(0.1F, 1.0F);
                            this.target.Position = girl.Position + new Vector2((float)Math.Cos(newAngle) * delta.Length(), (float)Math.Sin(newAngle) * delta.Length());
                            // The board is hidden during normal flight.
                            board.Visible = false;
                        }

                        if (this.levelTextProxySprite.Enabled)
                        {
                            // Speed is twice the label's distance from centre plus 100, so it
                            // rushes in, slows near MidX and leaves slowly. At 1000 px off, it
                            // moves at 2100 px/s.
                            this.levelTextProxySprite.Velocity = new Vector2(-Math.Abs(ScreenDimensions.MidX - this.levelTextProxySprite.Position.X) * 2 - 100, 0);
                            this.levelLabel.fontPosition = this.levelTextProxySprite.Position;
                        }
                        if (this.levelText2ProxySprite.Enabled)
                        {
                            // The second label slows around MidX + 200 instead.
                            this.levelText2ProxySprite.Velocity = new Vector2(-Math.Abs(ScreenDimensions.MidX + 200 - this.levelText2ProxySprite.Position.X) * 2 - 100, 0);
                            this.levelLabel2.fontPosition = this.levelText2ProxySprite.Position;
                        }

                        // extra life: spawn
                        if (!this.extraLife.Enabled && this.extraLifeCountForLevel > 0 && Randomizer.Instance.Next(1000) == 0)
                        {
                            // The 1up launches at one chance in 1000 per tick while
                            // extraLifeCountForLevel is positive, drifting left at 100 px/s.
                            this.extraLife.Enabled = true;
                            this.extraLife.Visible = true;
                            this.extraLife.Position = new Vector2(ScreenDimensions.MaxX + this.extraLife.Width, Randomizer.NextFloat(ScreenDimensions.MidY - 200, ScreenDimensions.MidY + 200));
                            this.extraLife.Velocity = new Vector2(-100, 0);
                        }

                        // extra life: collide
                        if (this.extraLife.Enabled)
                        {
                            // Pickup uses the player sprite's own box, not playerBoundingBox.
                            if (this.extraLife.BoundingBox.Intersects(this.player.BoundingBox))
                            {
                                this.ExtraLife();
                                this.extraLife.Enabled = false;
                                this.extraLife.Visible = false;
                                this.extraLifeCountForLevel--;
                                this.soundEffectPowerup.Play(0.4F, 0, 0);
                            }
                        }

                        // update camera
                        MyGame.GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX + (this.player.Position.X - this.playerPositionBaseX) - (this.playerPositionBaseX * (MyGame.GlobalCamera2D.Zoom - 1)), ScreenDimensions.MidY + (player.Position.Y - ScreenDimensions.MidY) / 5);
                        // The camera target keeps the player's offset from playerPositionBaseX,
                        // corrected for zoom, and follows one fifth of the vertical offset from
                        // MidY.
                        MyGame.GlobalCamera2D.Update(gameTime);

                        // get nearest enemy
                        float nearestEnemyDistance = float.MaxValue;
                        // Measures the distance to the nearest square or obstacle; bumper shots
                        // are ignored.
                        foreach (AnimatedSprite sprite in this.enemies)
                        {
                            if (sprite.Enabled && !sprite.IsBumper)
                            {
                                float dist = (sprite.Position - this.player.Position).Length();
                                if (dist < nearestEnemyDistance)
                                {
                                    nearestEnemyDistance = dist;
                                }
                            }
                        }

                        // set zoom and rotation in response to "proximity to enemy"
                        float overallIntensity = 1.0F - nearestEnemyDistance / 300;
                        // Intensity = 1 - distance / 300, floored at 0. At 150 px that is 0.5 and
                        // zoom 1.5; with no enemy it stays 0.
                        if (overallIntensity < 0)
                        {
                            overallIntensity = 0;
                        }
                        MyGame.GlobalCamera2D.ZoomTarget = 1.0F + overallIntensity;
                        // A OneIn(60) draw tilts the camera by up to ±intensity radians.
                        if (Randomizer.OneIn(60))
                        {
                            MyGame.GlobalCamera2D.RotationTarget = Randomizer.NextFloat(-overallIntensity, overallIntensity);
                        }

                        // score points for time survived
                        if (!this.player_dead && this.player_did_take_control)
                        {
                            // One point per tick survived after taking control.
                            this.score++;
                        }

                        #endregion
                    }
                    break;

                #endregion

                #region Level Complete

                // Level complete: the girl blasts off to the right trailing heavy smoke.
                case GameModeType.LevelComplete:
                    {
                        // Extra exhaust on even ticks, plus one strong puff every tick below.
                        if (this.tickCounter % 2 == 0)
                        {
                            Sprite newSprite = nextSpriteFromArray(this.puffs);
                            if (newSprite != null)
                            {
                                newSprite.Color = Color.White;
                                newSprite.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y);
                                newSprite.Velocity = new Vector2(Randomizer.NextFloat(-1000, -800), 0);
                                newSprite.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
                                float lifespanSeconds = (float)Randomizer.Instance.NextDouble() * 2 + 1;

                                newSprite.Alpha = 0.8F;
                                newSprite.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
                                newSprite.Scale = 2.0F;

                                newSprite.AlphaVelocity = -newSprite.Alpha / (lifespanSeconds);
                                newSprite.ScaleVelocity = 3.4F / (lifespanSeconds);
                                newSprite.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2;
                            }
                        }
                        for (int i = 0; i < 1; ++i)
                        {
                            Sprite newSprite = nextSpriteFromArray(this.puffs);
                            if (newSprite != null)
                            {
                                newSprite.Color = Color.White;
                                newSprite.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y);
                                newSprite.Velocity = new Vector2(-(float)Math.Cos(player.Rotation) * 1750, -(float)Math.Sin(player.Rotation) * 500);
                                newSprite.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
                                float lifespanSeconds = (float)Randomizer.Instance.NextDouble() * 2 + 1;

                                newSprite.Alpha = 0.9F;
                                newSprite.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
                                newSprite.Scale = 2.5F;

                                newSprite.AlphaVelocity = -newSprite.Alpha / (lifespanSeconds);
                                newSprite.ScaleVelocity = 3.4F / (lifespanSeconds);
                                newSprite.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2;
                            }
                        }
                        // Fixed 800 px/s to the right, with y pulled toward the middle.
                        this.player.Acceleration = new Vector2(100, this.player.Velocity.Y * -1);
                        this.player.Velocity = new Vector2(800, this.player.Velocity.Y);
                        this.player.Velocity += new Vector2(0, (ScreenDimensions.MidY - this.player.Position.Y) / 3);

                        // clamp velocities
                        float newX2 = this.player.Velocity.X, newY2 = this.player.Velocity.Y;
                        // Only y is clamped; x keeps its 800.
                        if (newY2 < this.difficulty_player_velocity_y_min)
                        {
                            newY2 = this.difficulty_player_velocity_y_min;
                        }
                        else if (newY2 > this.difficulty_player_velocity_y_max)
                        {
                            newY2 = this.difficulty_player_velocity_y_max;
                        }
                        this.player.Velocity = new Vector2(newX2, newY2);

                        // set player frame
                        int theFrame2 = (int)((this.board.Rotation + 0.19) * 78);
                        // Same tilt-to-frame mapping as in Playing.
                        if (theFrame2 < 0)
                        {
                            theFrame2 = 0;
                        }
                        else if (theFrame2 > 29)
                        {
                            theFrame2 = 29;
                        }
                        theFrame2 = 29 - theFrame2;
                        if (girl.MinFrameIndex == int.MinValue && !girl.IsDead)
                        {
                            girl.FrameIndex = theFrame2;
                            if (girl.FrameIndex == 29)
                            {
                                this.girlSkirtFrameCounter++;
                                // Here the loop step is (counter - 1) % 30, one frame per tick:
                                // counter 1 shows 75 and counter 30 shows 104.
                                girl.FrameIndex = (this.girlSkirtFrameCounter - 1) % (60 / 2) + GIRL_FRAMES_BLOWING_START;
                            }
                            else
                            {
                                this.girlSkirtFrameCounter = 0;
                            }
                        }

                        // update positions
                        girl.Position = this.player.Position;
                        girl.Rotation = this.board.Rotation;
                        this.playerBoundingBox.Position = this.player.Position + new Vector2(20, 25);
                        board.Position = girl.Position + new Vector2(15, 140);
                        float oldAngle2 = this.board.Rotation;
                        // Same tilt rule as in Playing: asin(vy / 2000), limited to 0.13 rad of
                        // change per tick.
                        this.board.Rotation = (float)Math.Asin(this.player.Velocity.Y / 200 / 10);
                        if (this.board.Rotation - oldAngle2 < (-13 / 100F))
                        {
                            this.board.Rotation = oldAngle2 - (13 / 100F);
                        }
                        if (this.board.Rotation - oldAngle2 > (13 / 100F))
                        {
                            this.board.Rotation = oldAngle2 + (13 / 100F);
                        }
                        float newAngle2 = girl.Rotation + ROCKETGIRL_ROCKET_ROTATION_OFFSET;
                        Vector2 delta2 = new Vector2(ROCKETGIRL_TARGET_OFFSET_X, ROCKETGIRL_TARGET_OFFSET_Y);
                        delta2 *= Randomizer.NextFloat(0.1F, 1.0F);
                        this.target.Position = girl.Position + new Vector2((float)Math.Cos(newAngle2) * delta2.Length(), (float)Math.Sin(newAngle2) * delta2.Length());
                        board.Visible = false;

                        // The camera eases back to neutral.
                        MyGame.GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                        MyGame.GlobalCamera2D.RotationTarget = 0.0f;
                        MyGame.GlobalCamera2D.ZoomTarget = 1.0F;
                        MyGame.GlobalCamera2D.Update(gameTime);

                        // The text is set once, even though the block runs every tick.
                        if (this.pauseLabel.FontText != GameLevelScreen.STRING_LEVEL_COMPLETE)
                        {
                            this.pauseLabel.FontText = GameLevelScreen.STRING_LEVEL_COMPLETE;
                            this.pauseLabel.Visible = true;
                        }

                        // Once she is 1600 px past the right edge, the banner clears and the
                        // screen deactivates.
                        if (this.player.Position.X > ScreenDimensions.MaxX + 1600)
                        {
                            this.pauseLabel.FontText = "";
                            this.pauseLabel.Visible = false;
                            this.Deactivate();
                        }
                        break;
                    }
                #endregion

                #region Game Over

                case GameModeType.GameOver:
                    {
                        // Input is ignored for the 3 s that GameOver set.
                        if (this.timeUntilNextLevel < TimeSpan.Zero)
                        {
                            bool didPress_A = false;
                            bool didPress_B = false;
                            bool didPress_X = false;
                            bool didPress_Y = false;

                            // A, B, X and Y count only on the press after a release; each keeps
                            // its own held flag.
                            if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.A == ButtonState.Pressed)
                            {
                                if (!this.buttonAPressed)
                                {
                                    this.buttonAPressed = true;
                                    didPress_A = true;
                                }
                            }
                            else
                            {
                                this.buttonAPressed = false;
                            }
                            if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.B == ButtonState.Pressed)
                            {
                                if (!this.buttonBPressed)
                                {
                                    this.buttonBPressed = true;
                                    didPress_B = true;
                                }
                            }
                            else
                            {
                                this.buttonBPressed = false;
                            }
                            if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.X == ButtonState.Pressed)
                            {
                                if (!this.buttonXPressed)
                                {
                                    this.buttonXPressed = true;
                                    didPress_X = true;
                                }
                            }
                            else
                            {
                                this.buttonXPressed = false;
                            }
                            if (GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.Y == ButtonState.Pressed)
                            {
                                if (!this.buttonYPressed)
                                {
                                    this.buttonYPressed = true;
                                    didPress_Y = true;
                                }
                            }
                            else
                            {
                                this.buttonYPressed = false;
                            }
                            // Start counts while held; the face buttons need a fresh press.
                            if (didPress_A || didPress_B || didPress_X || didPress_Y || GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)).Buttons.Start == ButtonState.Pressed)
                            {
                                this.Deactivate();
                            }
                        }
                        // The music fades by 0.01 per tick, from 0.8 to 0 in about 80 ticks (1.3 s
                        // at 60 fps), and then stops.
                        if (MediaPlayer.GameHasControl)
                        {
                            if (MediaPlayer.Volume > 0)
                            {
                                MediaPlayer.Volume -= 0.01F;
                            }
                            else
                            {
                                if (MediaPlayer.State == MediaState.Playing)
                                {
                                    MediaPlayer.Stop();
                                }
                            }
                        }
                        break;
                    }
                #endregion

                #region The End

                // Final scene: waits 3 s, then reports the ending and deactivates.
                case GameModeType.TheEnd:
                    {
                        if (this.timeUntilNextLevel <= TimeSpan.Zero)
                        {
                            this.DidReachEnding = true;
                            this.Deactivate();
                        }
                        // The girl eases to her resting x and mid-height with damping and no
                        // player input.
                        this.player.Acceleration = new Vector2(this.player.Velocity.X * -1, this.player.Velocity.Y * -2);
                        this.player.Velocity += new Vector2((this.playerPositionBaseX - this.player.Position.X) / 5, (ScreenDimensions.MidY - this.player.Position.Y) / 20);
                        girl.Position = this.player.Position;
                        board.Position = girl.Position + new Vector2(15, 140);
                        // The board tilt follows vertical speed with no per-tick limit here.
                        this.board.Rotation = (float)Math.Asin(this.player.Velocity.Y / 200 / 10);
                        // The music fades out the same way as in GameOver.
                        if (MediaPlayer.GameHasControl)
                        {
                            if (MediaPlayer.Volume > 0)
                            {
                                MediaPlayer.Volume -= 0.01F;
                            }
                            else
                            {
                                if (MediaPlayer.State == MediaState.Playing)
                                {
                                    MediaPlayer.Stop();
                                }
                            }
                        }
                        break;
                    }
                    #endregion
            }

            // Update objects continuously based on the above

            // enemy shooters

            if (this.trex == null || (this.trex != null && !this.trex.Enabled))
            {
                // Runs in every mode. Without an enabled T-Rex, each live shooter is pulled toward
                // its proxy by a twentieth of the gap per tick.
                foreach (ShooterSprite shooter in this.shooters)
                {
                    if (shooter.Enabled && shooter.ProxySprite != null && !shooter.IsDead)
                    {
                        shooter.Velocity += new Vector2((shooter.ProxySprite.Position.X - shooter.Position.X) / 20, (shooter.ProxySprite.Position.Y - shooter.Position.Y) / 20);
                    }
                }
            }
            else
            {
                // With the T-Rex out, shooters snap onto their proxies, which sit at its shooter
                // point.
                foreach (ShooterSprite shooter in this.shooters)
                {
                    if (shooter.Enabled && shooter.ProxySprite != null && !shooter.IsDead)
                    {
                        shooter.Position = shooter.ProxySprite.Position;
                    }
                }
            }
            // Damping of twice the velocity stops shooters from overshooting their proxies.
            foreach (ShooterSprite sprite in this.shooters)
            {
                if (sprite.Enabled && !sprite.IsDead)
                {
                    sprite.Acceleration = new Vector2(sprite.Velocity.X * -2, sprite.Velocity.Y * -2);
                }
            }

            // move off-screen power-up off the screen
            if (this.extraLife.Enabled && (this.extraLife.Position.X + (this.extraLife.Width / 2)) < ScreenDimensions.MinX)
            {
                this.extraLife.Enabled = false;
                this.extraLife.Visible = false;
            }

            // Updates every enabled component, so pooled sprites move only while enabled.
            foreach (Sprite component in components)
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
            // The score label is rebuilt only when the score changed, and the high score rises
            // with it.
            if (this.score != this.scorePrevious)
            {
                this.scoreLabel.FontText = this.score.ToString();
                this.scorePrevious = this.score;
                if (this.score > this.highScore)
                {
                    this.highScore = this.score;
                }
            }

            // "HI " plus the value, refreshed only on change.
            if (this.highScore != this.highScore_previous)
            {
                this.highScoreLabel.FontText = "HI " + this.highScore;
                this.highScore_previous = this.highScore;
            }
            // Base GameComponent update, run after the screen's own work.
            base.Update(gameTime);
        }

        #region properties
        /// <summary>
        /// Gets the high score.
        /// </summary>
        /// <value>The high score.</value>
        public int HighScore
        {
            // The best score seen this run or loaded at Activate; Deactivate saves it.
            get { return this.highScore; }
        }

        /// <summary>
        /// Gets a value indicating whether [player1 in normal mode].
        /// </summary>
        /// <value>
        /// <c>true</c> if [player1 in normal mode]; otherwise, <c>false</c>.
        /// </value>
        private bool Player1InNormalMode
        {
            // True during normal flight: startLife sets MinFrameIndex to int.MinValue, and death
            // sets IsDead.
            get { return girl.MinFrameIndex == int.MinValue && !girl.IsDead; }
        }

        /// <summary>
        /// Gets the score.
        /// </summary>
        /// <value>The score.</value>
        public int Score
        {
            get { return this.score; }
        }

        /// <summary>
        /// Gets the world speed.
        /// </summary>
        /// <value>The world speed.</value>
        public static Vector2 WorldSpeed
        {
            // Last world speed stored by Update; shared by all instances.
            get { return GameLevelScreen._worldSpeed; }
        }
        #endregion

        #region effects
        private bool effect_sun
        {
            // Write-only. It shows the sun whatever value is assigned and does nothing while there
            // is no sun.
            set
            {
                if (this.background_sun == null)
                {
                    return;
                }
                this.background_sun.Enabled = true;
                this.background_sun.Visible = true;
            }
        }

        private Color effect_sun_color
        {
            set
            {
                this.background_sun.Color = value;
            }
        }

        private Vector2 effect_sun_target
        {
            set
            {
                // Null-checked because only level 1 builds a sun.
                if (this.background_sun == null)
                {
                    return;
                }
                this.background_sun.TargetPosition = value;
            }
        }
        #endregion
    }
}
