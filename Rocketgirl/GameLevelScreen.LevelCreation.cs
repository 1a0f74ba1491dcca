/*
 * Builds each level of the game screen and restarts the player after a lost life, as part of the
 * GameLevelScreen class. startLevel removes the previous level's components and unloads their
 * content, then creates the sprites for the current value of level. It hands every uninitialized
 * component the per-level content manager, then starts the music and fades in. Deferred sprite
 * lists in componentsToBackgroundInitialize are initialized either inline, for earlier stages, or
 * on a pool thread, for the current one. startLife spends one life and puts the girl, player,
 * target and shield back at the left edge, and UnlockLevel records a level as unlocked in the
 * saved high-score data.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System.Threading;

namespace Rocketgirl
{
    public partial class GameLevelScreen : Microsoft.Xna.Framework.DrawableGameComponent
    {
        #region Level Creation

        /// <summary>
        /// Runs in a fixed order: tear down, clear per-level fields, build the case for level,
        /// initialize new components, then start play. levelComponents carries the list of built
        /// sprites from one call to the next, so the next call can remove exactly what this one
        /// added.
        /// </summary>
        void startLevel()
        {
            // When the player is using their own music, GameHasControl is false, so the game
            // neither stops nor later starts its song.
            if (MediaPlayer.GameHasControl)
                MediaPlayer.Stop();

            ResetLevel();

            // unload previous level content
            levelContentManager.Unload();

            // Only sprites recorded in levelComponents are removed, so components that persist
            // across levels stay in place.
            foreach (var item in levelComponents)
                components.Remove(item);

            levelComponents.Clear();

            // The level's background.
            backgroundBuildingsSprite = null;
            // These fields are nulled so that a level whose case does not create them leaves them
            // null, and code such as the null check in startLife can tell the sprite is absent.
            background_mountains = null;
            background_sky = null;
            background_sun = null;

            // Enemies
            enemySwingingSprites = null;
            foregroundShooterSprite = null;
            foregroundShooterShots = null;
            giantFlySprites = null;
            giantFliesWithGirls = null;
            jetpackGirlSprites = null;
            locusts = null;
            meteorSprite = null;
            poleDancers = null;
            policeCarSprites = null;
            rocketGirlPiggybackSprite = null;
            spriteGirlSitting = null;
            spritesGirlFloating = null;
            spritesGirlUplift = null;
            stegosaurusSprites = null;
            trex = null;

            // The name and announcement flag are cleared so the level labels start hidden and the
            // new name can be announced afresh.
            levelName = "";
            level_was_announced = false;

            levelLabel.Visible = false;
            levelLabel2.Visible = false;
            levelTextProxySprite.Enabled = false;
            levelText2ProxySprite.Enabled = false;


            // reset timer
            timeSinceLevelStart = TimeSpan.Zero;
            // One minute is only the fallback; cases 1 to 3 each replace it with 600 seconds, ten
            // minutes.
            timeUntilNextLevel = TimeSpan.FromMinutes(1);

            // Pending lists of earlier stages are initialized here on the calling thread before
            // this stage is built. For level 3 the loop checks stages 1 and 2; a list that was
            // already processed is empty, so the Count test skips it.
            for (int i = 1; i < level; i++)
            {
                if (componentsToBackgroundInitialize.ContainsKey(i) && componentsToBackgroundInitialize[i].Count > 0)
                    StartLevelBackgroundTask(componentsToBackgroundInitialize[i]);
            }

            difficulty_enemies_enabled = false;
            // Only levels 1, 2 and 3 have a case; any other value builds no level sprites and
            // keeps whatever backgroundMusic and difficulty values were set before.
            switch (level)
            {
                case 1:
                    backgroundMusic = levelContentManager.Load<Song>("songs\\fast forward 3min");

                    musicBPM = 90.01;
                    difficulty_num_colors = 4;
                    difficulty_enemy_frequency = 75;
                    difficulty_world_speed_x = -400f;
                    difficulty_tunnel_minheight = 600f;
                    timeUntilNextLevel = TimeSpan.FromSeconds(600f);

                    levelName = "welcome to awesome";
                    // The trial check runs after the normal name is set, so it overrides it.
                    if (PlatformSpecific.IsTrial)
                        levelName = "enjoy the preview";

                    background_mountains = new BackgroundMountainsSprite(Game, "background_mountains");
                    background_mountains.Depth = DEPTH_BACKGROUND_MID;
                    components.Add(background_mountains);

                    background_sky = new SkySprite(Game);
                    background_sky.CloudDepth = DEPTH_CLOUDS;
                    background_sky.Depth = DEPTH_BACKGROUND;
                    background_sky.Enabled = true;
                    background_sky.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                    background_sky.Visible = true;
                    components.Add(background_sky);

                    enemyRocketSprites = new List<Sprite>();
                    // The loop runs once, so level 1 gets a single enemy rocket.
                    for (int i = 0; i < 1; i++)
                    {
                        EnemyRocketSprite enemyRocketSprite = new EnemyRocketSprite(Game);
                        enemyRocketSprite.BaselineDepth = DEPTH_FOREGROUND;
                        enemyRocketSprites.Add(enemyRocketSprite);
                        components.Add(enemyRocketSprite);
                    }

                    f14Sprites = new List<Sprite>();
                    // Ten F14 sprites are created and kept in f14Sprites.
                    for (int i = 0; i < 10; i++)
                    {
                        Sprite f14Sprite = new F14Sprite(Game);
                        f14Sprites.Add(f14Sprite);
                        components.Add(f14Sprite);
                    }

                    spritesGirlFloating = new List<Sprite>();
                    // Each floating girl is built disabled and invisible and kept in
                    // spritesGirlFloating for other code to switch on.
                    for (int i = 0; i < NUM_GIRLS_FLOATING; i++)
                    {
                        AnimatedSprite spriteGirlFloating = new AnimatedSprite(Game);
                        // Frame count is 15, while MaxFrameIndex below is
                        // fixed at 14; with frames numbered from 1, frame index 14 is the
                        // fifteenth added frame.
                        for (int j = 1; j <= 15; j++)
                            spriteGirlFloating.AddFrame("enemy_floating_" + j.ToString("D4"));

                        spriteGirlFloating.Depth = DEPTH_FOREGROUND;
                        spriteGirlFloating.Enabled = false;
                        spriteGirlFloating.MinFrameIndex = 0;
                        spriteGirlFloating.MaxFrameIndex = 14;
                        spriteGirlFloating.Visible = false;
                        spritesGirlFloating.Add(spriteGirlFloating);
                        components.Add(spriteGirlFloating);
                    }

                    AnimatedSprite spriteGirlSitting1 = new AnimatedSprite(Game);
                    // This loop starts at 0 and includes 15, so it adds one more
                    // frame than the floating loop and MaxFrameIndex equal to 15 is
                    // the last of them.
                    for (int i = 0; i <= 15; i++)
                        spriteGirlSitting1.AddFrame("enemy_sitting" + i.ToString("D4"));

                    spriteGirlSitting1.Depth = DEPTH_ENEMIES;
                    spriteGirlSitting1.Enabled = false;
                    spriteGirlSitting1.MinFrameIndex = 0;
                    spriteGirlSitting1.MaxFrameIndex = 15;
                    spriteGirlSitting1.Visible = false;
                    // Only one sitting girl exists; the local is stored in the field once its
                    // setup is done.
                    spriteGirlSitting = spriteGirlSitting1;
                    components.Add(spriteGirlSitting1);

                    spritesGirlUplift = new List<Sprite>();
                    // Twenty uplift sprites are built, each loading its own thirty frames.
                    for (int i = 0; i < 20; i++)
                    {
                        AnimatedSprite spriteGirlUplift = new AnimatedSprite(Game);
                        // Frame count is 30 while MaxFrameIndex is fixed
                        // at 29.
                        for (int j = 1; j <= 30; j++)
                            spriteGirlUplift.AddFrame("enemy_uplifting_" + j.ToString("D4"));

                        spriteGirlUplift.DebugName = "spriteGirlUplift";
                        spriteGirlUplift.Depth = DEPTH_FOREGROUND;
                        spriteGirlUplift.Enabled = false;
                        spriteGirlUplift.MinFrameIndex = 0;
                        spriteGirlUplift.MaxFrameIndex = 29;
                        spriteGirlUplift.Visible = false;
                        spritesGirlUplift.Add(spriteGirlUplift);
                        components.Add(spriteGirlUplift);
                    }

                    locusts = new List<Sprite>();
                    for (int i = 0; i < NUM_LOCUSTS; i++)
                    {
                        AnimatedSprite locust = new AnimatedSprite(Game);
                        locust.AddFrame("locust1");
                        locust.AddFrame("locust2");
                        locust.Depth = DEPTH_LOCUSTS;
                        locust.Enabled = false;
                        locust.FrameIndex = 0;
                        // Each locust gets its own frame rate from Randomizer between 0.25 and 1,
                        // so the flock's two-frame flapping does not all run in step.
                        locust.FrameIndexVelocity = Randomizer.NextFloat(0.25f, 1f);
                        locust.MinFrameIndex = 0;
                        // With MinFrameIndex 0 and MaxFrameIndex 1 the locust animates only
                        // between its two frames.
                        locust.MaxFrameIndex = 1;
                        locust.Visible = false;

                        locusts.Add(locust);
                        components.Add(locust);
                    }

                    poleDancers = new List<Sprite>();
                    for (int i = 0; i < 3; i++)
                    {
                        PoleDancerSprite poleDancer = new PoleDancerSprite(Game);
                        poleDancer.Depth = DEPTH_ENEMIES;
                        poleDancers.Add(poleDancer);
                        components.Add(poleDancer);
                    }

                    policeCarSprites = new List<Sprite>();
                    for (int i = 0; i < 1; i++)
                    {
                        PoliceCarSprite policeCarSprite = new PoliceCarSprite(Game);
                        policeCarSprite.Depth = DEPTH_FOREGROUND;
                        policeCarSprites.Add(policeCarSprite);
                        components.Add(policeCarSprite);
                    }

                    background_sun = new SunSprite(Game);
                    background_sun.DebugName = "background_sun";
                    background_sun.Depth = DEPTH_BACKGROUND_REAR;
                    background_sun.Enabled = false;
                    // The sun is centred at x 960 and placed 128 scaled units below the bottom
                    // edge; with a Height of 1080 and a scale factor of 1 that is y 1208.
                    background_sun.Position = new Vector2(960, ScreenDimensions.Height + 128 * ScreenDimensions.GetScaleFactor(Game.GraphicsDevice));
                    background_sun.Scale = 2;
                    background_sun.Visible = false;
                    components.Add(background_sun);

                    break;

                case 2:
                    backgroundMusic = levelContentManager.Load<Song>("songs\\blvd");

                    musicBPM = 129.03;
                    difficulty_world_speed_x = -400f;

                    levelName = "dino party";

                    // This sound is loaded through Game.Content, not levelContentManager, so the
                    // Unload at the start of the next level does not release it.
                    soundEffectTrex = Game.Content.Load<SoundEffect>("Trex2");
                    
                    timeUntilNextLevel = TimeSpan.FromSeconds(600f);

                    background_sky = new SkySprite(Game);
                    background_sky.CloudDepth = DEPTH_CLOUDS;
                    background_sky.Color = Color.LightPink;
                    background_sky.Depth = DEPTH_BACKGROUND;
                    background_sky.Enabled = true;
                    background_sky.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                    background_sky.Visible = true;
                    components.Add(background_sky);

                    background_mountains = new BackgroundMountainsSprite(Game, "level2_volcano");
                    background_mountains.Depth = DEPTH_BACKGROUND_MID;
                    components.Add(background_mountains);

                    enemyRocketSprites = new List<Sprite>();
                    // Level 2 gets two enemy rockets, against one in level 1.
                    for (int i = 0; i < 2; i++)
                    {
                        EnemyRocketSprite enemyRocketSprite = new EnemyRocketSprite(Game);
                        enemyRocketSprite.BaselineDepth = DEPTH_FOREGROUND;
                        enemyRocketSprites.Add(enemyRocketSprite);
                        components.Add(enemyRocketSprite);
                    }

                    enemySwingingSprites = new List<Sprite>();
                    for (int i = 0; i < 2; i++)
                    {
                        EnemySwingingSprite enemySwingingSprite = new EnemySwingingSprite(Game);
                        enemySwingingSprite.DebugName = "enemy_swinging";
                        enemySwingingSprite.Depth = DEPTH_GIRL_SWINGING;
                        enemySwingingSprite.Enabled = false;
                        enemySwingingSprite.Visible = false;
                        enemySwingingSprites.Add(enemySwingingSprite);
                        components.Add(enemySwingingSprite);
                    }

                    foregroundShooterSprite = new ForegroundShooterSprite(Game);
                    foregroundShooterSprite.Depth = DEPTH_FOREGROUND;
                    foregroundShooterSprite.Enabled = false;
                    foregroundShooterSprite.Visible = false;
                    components.Add(foregroundShooterSprite);

                    foregroundShooterShots = new List<Sprite>();
                    // Ten shots are made for the foreground shooter, all idle at first.
                    for (int i = 0; i < 10; i++)
                    {
                        Sprite shot = new Sprite(Game, "foreground_shooter_shot");
                        shot.ShouldDisableAutomatically = true;
                        shot.Depth = 0.0751f;
                        shot.Enabled = false;
                        shot.Visible = false;
                        foregroundShooterShots.Add(shot);
                        components.Add(shot);
                    }

                    giantFlySprites = new List<Sprite>();
                    for (int i = 0; i < 4; i++)
                    {
                        var fly = new GiantFlySprite(Game);
                        fly.Depth = DEPTH_FOREGROUND;
                        components.Add(fly);
                        giantFlySprites.Add(fly);
                    }

                    giantFliesWithGirls = new List<Sprite>();
                    for (int i = 0; i < 5; i++)
                    {
                        var fly = new GiantFlyWithGirl(Game);
                        giantFliesWithGirls.Add(fly);
                        components.Add(fly);
                    }

                    meteorSprite = new MeteorSprite(Game);
                    meteorSprite.Depth = DEPTH_METEOR;
                    components.Add(meteorSprite);

                    pteranodons = new List<Sprite>();
                    // Fifty pteranodons and, below, twenty-five stegosaurs are created up front
                    // for level 2.
                    for (int i = 0; i < 50; i++)
                    {
                        var pteranodon = new Pteranodon(Game);
                        pteranodon.Depth = DEPTH_ENEMIES;
                        components.Add(pteranodon);
                        pteranodons.Add(pteranodon);
                    }

                    stegosaurusSprites = new List<Sprite>();
                    for (int i = 0; i < 25; i++)
                    {
                        StegosaurusSprite stegosaurus = new StegosaurusSprite(Game);
                        stegosaurus.Depth = DEPTH_ENEMIES;
                        components.Add(stegosaurus);
                        stegosaurusSprites.Add(stegosaurus);
                    }

                    trex = new TRexSprite(Game);
                    trex.DebugName = "trex";
                    trex.Depth = DEPTH_TREX;
                    trex.Enabled = false;
                    trex.Visible = false;
                    components.Add(trex);

                    // This sprite has no texture and stays invisible; it only gives the T-Rex a
                    // position, set below at x 300.
                    trexProxySprite = new Sprite(Game, null);
                    trexProxySprite.DebugName = "T-Rex proxy sprite";
                    trexProxySprite.Enabled = false;
                    trexProxySprite.Visible = false;
                    components.Add(trexProxySprite);

                    // setup trex
                    trex.Reset();
                    trex.Enabled = true;
                    trex.FlipHorizontally = true;
                    trex.Strength = BOSS_MAX_STRENGTH;
                    trex.Visible = true;
                    // At x -512 the T-Rex starts off the left edge, and trexDidAppear is cleared
                    // so its entrance can be handled again.
                    trex.Position = new Vector2(-512f, ScreenDimensions.MidY);
                    trexDidAppear = false;

                    trexProxySprite.Enabled = true;
                    trexProxySprite.Position = new Vector2(300, ScreenDimensions.MidY);

                    // set up shooter for trex
                    ShooterSprite shooterSprite = (ShooterSprite)nextSpriteFromArray(shooters);
                    shooterSprite.BoardVisible = false;
                    shooterSprite.Color = Color.Yellow;
                    shooterSprite.Depth = DEPTH_ENEMIES;
                    shooterSprite.GirlIndex = 2;
                    shooterSprite.IsTrexShooter = true;
                    shooterSprite.ShotColor = Color.Yellow;
                    shooterSprite.Strength = 100;
                    // The shooter and its proxy both take trex.ShooterPosition, so they start on
                    // the T-Rex.
                    shooterSprite.Position = trex.ShooterPosition;
                    shooterSprite.ProxySprite = nextSpriteFromArray(enemyProxies);
                    shooterSprite.ProxySprite.Position = trex.ShooterPosition;
                    shooterSprite.ProxySprite.Visible = false;

                    volcanoSprite = new VolcanoSprite(Game);
                    volcanoSprite.Depth = DEPTH_BACKGROUND_REAR;
                    // Reset runs here, before the Initialize call that the loop further down makes
                    // for every new component.
                    volcanoSprite.Reset();
                    components.Add(volcanoSprite);
                    break;


                case 3:
                    backgroundMusic = levelContentManager.Load<Song>("songs\\here it comes");

                    musicBPM = 143.02;
                    difficulty_num_colors = 4;
                    difficulty_enemy_frequency = 75;
                    difficulty_world_speed_x = -400f;
                    difficulty_tunnel_minheight = 600f;
                    timeUntilNextLevel = TimeSpan.FromSeconds(600f);

                    levelName = "city chase";

                    // Level 3 adds the buildings sprite, which draws at two depths: the mid
                    // background and the foreground.
                    backgroundBuildingsSprite = new BackgroundBuildingsSprite(Game);
                    backgroundBuildingsSprite.BuildingsDepth = DEPTH_BACKGROUND_MID;
                    backgroundBuildingsSprite.BuildingsForegroundDepth = DEPTH_FOREGROUND;
                    backgroundBuildingsSprite.Color = Color.White;
                    backgroundBuildingsSprite.Depth = DEPTH_BACKGROUND_MID;
                    backgroundBuildingsSprite.Enabled = true;
                    backgroundBuildingsSprite.Visible = true;
                    components.Add(backgroundBuildingsSprite);

                    background_mountains = new BackgroundMountainsSprite(Game, "palmtree_filtered");
                    background_mountains.Depth = DEPTH_BACKGROUND_MID;
                    components.Add(background_mountains);

                    background_sky = new SkySprite(Game);
                    background_sky.CloudDepth = DEPTH_CLOUDS;
                    background_sky.Depth = DEPTH_BACKGROUND;
                    background_sky.Enabled = true;
                    background_sky.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
                    background_sky.Visible = true;
                    components.Add(background_sky);

                    f14CloseupSprite = new F14CloseupSprite(Game);
                    f14CloseupSprite.DepthFront = DEPTH_FOREGROUND;
                    f14CloseupSprite.DepthBack = DEPTH_ENEMY_REAR;
                    // Reset is called before the component is initialized by the loop below.
                    f14CloseupSprite.Reset();
                    components.Add(f14CloseupSprite);

                    jetpackGirlSprites = new List<Sprite>();
                    for (int i = 0; i < 3; i++)
                    {
                        var jetpackGirlSprite = new JetpackGirlSprite(Game);
                        jetpackGirlSprite.Depth = DEPTH_ENEMIES_REAR;
                        jetpackGirlSprites.Add(jetpackGirlSprite);
                        components.Add(jetpackGirlSprite);
                    }

                    rocketGirlPiggybackSprite = new RocketGirlSprite(Game);
                    rocketGirlPiggybackSprite.Depth = DEPTH_PLAYER;
                    // The piggyback girl is created inactive; startLife checks this field for null
                    // because only level 3 creates it.
                    rocketGirlPiggybackSprite.IsActive = false;
                    components.Add(rocketGirlPiggybackSprite);

                    break;
            }

            // The world speed is per second and divided by 60 to get a per-frame step. With -400
            // that is about -6.67, and 70 divided by it is -10.5, which the int cast truncates to
            // -10.
            tunnelFramesPerSegment = (int)(70f / (difficulty_world_speed_x / 60f));

            // The bottom wall proxy is placed at the bottom-right corner of the screen.
            wallProxyBottom.Position = new Vector2(ScreenDimensions.Width, ScreenDimensions.Height);

            // Only components not yet initialized are handled, which is what this call added.
            // Persistent components are skipped and not recorded for removal.
            foreach (var spriteComponent in components)
            {
                if (!spriteComponent.DidInitialize)
                {
                    // The content manager is set before Initialize so the sprite loads through it,
                    // and the next startLevel's Unload releases those assets.
                    spriteComponent.AlternateContentManager = levelContentManager;
                    spriteComponent.Initialize();
                    levelComponents.Add(spriteComponent);
                }
            }
            
            gameMode = GameModeType.Playing;

            if (MediaPlayer.GameHasControl)
                MediaPlayer.Play(backgroundMusic);

            // The current stage's deferred sprites load on a pool thread so play and the fade
            // start without waiting for them. The pool thread walks a copy of its own, and the
            // stage's list is emptied here, so later stage starts skip it.
            if (componentsToBackgroundInitialize.ContainsKey(level))
            {
                // The pool thread gets a copy, so clearing the stage's own list right after does
                // not touch the list it walks.
                System.Threading.ThreadPool.QueueUserWorkItem(StartLevelBackgroundTask, new List<Sprite>(componentsToBackgroundInitialize[level]));
                componentsToBackgroundInitialize[level].Clear();
            }

            screenFader.Color = Color.Black;
            // The fader is set to black and runs a two-step FadeOut, so the new level shows from
            // behind black.
            screenFader.FadeOut(2);
        }

        /// <summary>
        /// Takes object so it fits the thread pool's callback shape; every item in the list must be
        /// an AnimatedSprite or the cast in the loop throws. The list is cleared afterwards.
        /// </summary>
        private void StartLevelBackgroundTask(object arg)
        {
            // Called from the stage loop in startLevel, arg is the dictionary's own list, so the
            // Clear below empties it. Called through the thread pool, arg is the copy.
            var componentsToInitialize = (List<Sprite>)arg;
            foreach (AnimatedSprite item in componentsToInitialize)
            {
                // The flag is set on each sprite before its Initialize call.
                item.ShouldInitialize = true;
                item.Initialize();
            }

            componentsToInitialize.Clear();
        }

        #endregion

        #region Life

        void startLife()
        {
            // lives counts the lives still in reserve after this one begins. Going from 1 to 0
            // animates guitarIcons[0]; going from 0 to -1 ends the game before any icon is
            // indexed.
            lives--;
            if (lives < 0)
            {
                GameOver();
                return;
            }

            // The icon for the life just spent slides right at 50 per second while fading over
            // half a second, so guitarIcons needs an entry for every starting reserve life.
            guitarIcons[lives].Velocity = new Vector2(50f, 0f);
            guitarIcons[lives].FadeOut(TimeSpan.FromSeconds(0.5));

            board.Acceleration = Vector2.Zero;
            board.RotationVelocity = 0f;
            // Board motion is zeroed before the fade-in so it does not keep drifting or spinning
            // from the last life.
            board.FadeIn(TimeSpan.FromSeconds(1));

            girl.MinFrameIndex = int.MinValue;
            girl.FrameIndex = 0f;
            // The girl starts one player-width off the left edge at mid height, and player and
            // target are placed from this position below, so it must be set first.
            girl.Position = new Vector2(-player.Width, ScreenDimensions.MidY);
            girl.Enabled = true;
            girl.IsDead = false;
            girl.Visible = true;
            girl.Acceleration = Vector2.Zero;
            // Both velocity and acceleration are zeroed so no motion carries over from the death.
            girl.Velocity = Vector2.Zero;

            player.Enabled = true;
            player.Position = girl.Position;
            player.Velocity = Vector2.Zero;

            target.Position = girl.Position + new Vector2(ROCKETGIRL_TARGET_OFFSET_X, ROCKETGIRL_TARGET_OFFSET_Y);
            target.Visible = true;

            // The field is null in levels 1 and 2 because startLevel clears it and only level 3
            // creates it.
            if (rocketGirlPiggybackSprite != null)
                rocketGirlPiggybackSprite.Alpha = 1f;

            player_dead = false;
            // Both flags are reset so the new life starts alive and the player has not yet taken
            // control.
            player_did_take_control = false;

            // The player is invincible for three seconds, and the shield is shown fully opaque for
            // that time.
            player_invincible = TimeSpan.FromSeconds(3);
            playerShield.Alpha = 1f;
            playerShield.AlphaVelocity = 0f;
            playerShield.Enabled = true;
            playerShield.Visible = true;

            // Resume is used rather than Play, so the level's song continues from its paused point
            // instead of restarting.
            if (MediaPlayer.GameHasControl)
                MediaPlayer.Resume();

            gameMode = GameModeType.Playing;
        }

        /// <summary>
        /// The parameter hides the level field, so the index written is the argument, not the
        /// current level. The whole high-score record is loaded, changed and saved on each call,
        /// and level must be a valid index into IsLevelUnlocked.
        /// </summary>
        void UnlockLevel(int level)
        {
            var highScoreData = HighScoreData.LoadHighScores();
            highScoreData.IsLevelUnlocked[level] = true;
            HighScoreData.SaveHighScores(highScoreData);
        }

        #endregion
    }
}
