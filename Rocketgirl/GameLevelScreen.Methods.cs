/*
 * Runs the level screen's lifecycle: it loads sounds and fonts, initializes every sprite once, and
 * draws the world sprites before the overlay labels. Effects such as explosions, smoke and puffs
 * take sprites from pools, where a disabled sprite counts as free. ResetLevel puts difficulty and
 * effect settings back to their starting values and hides the pools. GameOver and GameOverEnd
 * change gameMode and start a three-second timer. setPauseState toggles the pause dialog, the
 * music and the camera jitter, saving the jitter setting on pause and restoring it on resume.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Rocketgirl
{
	public partial class GameLevelScreen : DrawableGameComponent
	{
		/// <summary>
		/// Turns the screen off and writes the high score only when it beats stored entry 0, which
		/// is the only slot this code reads or writes. It then puts the shared camera back at
		/// screen centre with rotation 0 and zoom 1.
		/// </summary>
		private void Deactivate()
		{
			Enabled = false;
			Visible = false;
			HighScoreData highScores = HighScoreData.LoadHighScores ();
			if (highScore > highScores.HighScoreForLevel [0]) {
				highScores.HighScoreForLevel [0] = highScore;
				HighScoreData.SaveHighScores (highScores);
			}
			// Each target and its current value are set together, so the camera starts from this
			// state directly instead of moving toward it.
			MyGame.GlobalCamera2D.PositionTarget = new Vector2 (ScreenDimensions.MidX, ScreenDimensions.MidY);
			MyGame.GlobalCamera2D.Pos = MyGame.GlobalCamera2D.PositionTarget;
			MyGame.GlobalCamera2D.Rotation = 0;
			MyGame.GlobalCamera2D.RotationTarget = 0;
			MyGame.GlobalCamera2D.ZoomTarget = 1;
			MyGame.GlobalCamera2D.Zoom = MyGame.GlobalCamera2D.ZoomTarget;

			// MediaPlayer.GameHasControl is false while the user's own music is playing, so the
			// game only stops music it owns.
			if (MediaPlayer.GameHasControl)
				MediaPlayer.Stop ();
		}

		/// <summary>
		/// Adds a life, capped at NUM_MAXIMUM_LIVES, then restores every icon up to the new count.
		/// guitarIcons therefore needs at least NUM_MAXIMUM_LIVES entries.
		/// </summary>
		private void ExtraLife()
		{
			lives++;
			if (lives >= NUM_MAXIMUM_LIVES)
				lives = NUM_MAXIMUM_LIVES;

			for (int i = 0; i < lives; i++) {
				guitarIcons [i].Alpha = 1;
				guitarIcons [i].Enabled = true;
				// Icons sit 20 pixels apart from x=139 at y=102. With three lives they are at
				// x=139, 159 and 179. Zeroing the velocity and setting alpha to 1 brings back any
				// icon that had been animated away.
				guitarIcons [i].Position = new Vector2 (139 + i * 20, 102);
				guitarIcons [i].Velocity = Vector2.Zero;
				guitarIcons [i].Visible = true;
			}
		}
		
		private void GameOver()
		{

			// The level state is cleared before the mode and label change, so none of the level's
			// effects carry into the game-over display.
			ResetLevel ();
			gameMode = GameModeType.GameOver;
			timeUntilNextLevel = TimeSpan.FromSeconds (3);
			pauseLabel.FontText = "GAME OVER";
			// The trial message replaces the "GAME OVER" text that was set just above.
			if (didShowTrialWall)
				pauseLabel.FontText = "WANT MORE? Buy the full game today!";
			pauseLabel.Visible = true;

		}
		
		private void GameOverEnd()
		{
			// Ends the game with a blank visible label, freezes the girl and the board, and fades
			// the screen in over 2.
			gameMode = GameModeType.TheEnd;
			timeUntilNextLevel = TimeSpan.FromSeconds (3);
			pauseLabel.FontText = "";
			pauseLabel.Visible = true;

			girl.FrameIndexVelocity = 0;
			girl.Velocity = Vector2.Zero;
			girl.Acceleration = Vector2.Zero;
			// The board copies the girl's velocity and acceleration, which were just zeroed, so
			// the two stop together.
			board.Velocity = girl.Velocity;
			board.Acceleration = girl.Acceleration;
			board.Rotation = 0;
			board.RotationVelocity = 0;

			screenFader.FadeIn (2);
		}

		public override void Initialize()
		{
			// The didInitialize guard means later calls do no work, so sprites are initialized
			// only once.
			if (didInitialize) return;
			didInitialize = true;

			// blast through all the sprite loads first
			for (int i = 0; i < components.Count; i++)
			{
				Sprite sprite = components[i];
				// Update loading progress
				LoadingPercentComplete = (100 * i) / components.Count;
				if (sprite.TextureName != null)
				{
					LoadingItem = sprite.TextureName;
				}
				sprite.Initialize();
			}
			LoadingItem = "DONE";

			base.Initialize();
		}

		/// <summary>
		/// Queues a sprite under its level key, creating that level's list the first time the key
		/// appears. It also clears the sprite's ShouldInitialize flag.
		/// </summary>
		private void InitializeInBackground(AnimatedSprite sprite, int level)
		{
			if (!componentsToBackgroundInitialize.ContainsKey(level))
				componentsToBackgroundInitialize.Add(level, new List<Sprite>());

			sprite.ShouldInitialize = false;
			componentsToBackgroundInitialize[level].Add(sprite);
		}

		/// <summary>
		/// Draws the visible world sprites, each through its own Draw, and then the HUD labels into
		/// the overlay sprite batch.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ((MyGame)Game).spriteBatch;
			// The pause dialog is given the overlay batch on every frame before anything draws.
			pauseDialog.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;

			foreach (Sprite sprite in components) {
				if (sprite.Visible)
					sprite.Draw(gameTime);
			}

			// Draw overlaid stuff second
			SpriteBatch spriteBatchOverlay = ((MyGame)Game).spriteBatchOverlay;
			highScoreLabel.Draw(spriteBatchOverlay);
			levelLabel.Draw(spriteBatchOverlay);
			levelLabel2.Draw(spriteBatchOverlay);
			pauseLabel.Draw(spriteBatchOverlay);
			for (int i = 0; i < NUM_POWERUPS; i++)
				powerupLabels [i].Draw (spriteBatchOverlay);
			scoreLabel.Draw(spriteBatchOverlay);

			base.Draw(gameTime);
			// didDraw lets setPauseState resume music only after at least one frame has been
			// drawn.
			didDraw = true;
		}

		/// <summary>
		/// Spawns up to numShrapnel gold pieces and four smoke puffs at the sprite. When a pool
		/// runs out, nextSpriteFromArray returns null and those pieces are skipped.
		/// </summary>
		private void explode(Sprite sprite, int numShrapnel, float size)
		{
			for (int i = 0; i < numShrapnel; i++) {
				Sprite shrap = nextSpriteFromArray (shrapnels);
				if (shrap != null) {
					shrap.Alpha = 1;
					// At -1/7 per unit of time, alpha falls from 1 to 0 after 7 units.
					shrap.AlphaVelocity = -1.0f / 7.0f;
					shrap.Color = Color.Gold;
					shrap.Position = sprite.Position;
					shrap.RotationVelocity = Randomizer.NextFloat (-1, 1);
					shrap.Scale = Randomizer.NextFloat (4, 10);
					// Pieces keep half the source sprite's velocity plus a random spread of ±size.
					// Their acceleration works against that velocity at one fifth of its strength,
					// plus a push to the left of 10 to 100.
					shrap.Velocity = sprite.Velocity/2f + new Vector2 (Randomizer.NextFloat (-size, size), Randomizer.NextFloat (-size, size));
					shrap.Acceleration = -shrap.Velocity / 5f + new Vector2 (Randomizer.NextFloat (-100, -10), 0);
				}
			}

			for (int i = 0; i < 4; i++) {
				Sprite puff = nextSpriteFromArray (puffs);
				if (puff != null) {
					puff.Color = Color.White;
					puff.Position = sprite.Position + new Vector2 (Randomizer.NextFloat (-10, 10), Randomizer.NextFloat (-10, 10));
					puff.Velocity = new Vector2 (difficulty_world_speed_x, 0);
					puff.Velocity += new Vector2 (Randomizer.Instance.Next (-100, 100), Randomizer.Instance.Next (-100, 100));
					// duration is between 1 and 3. With duration 2, alpha falls by 0.4 per unit
					// and scale grows by 1.7, so a puff ends at scale 5.4 just as it becomes
					// invisible.
					float duration = (float)(Randomizer.Instance.NextDouble () * 2 + 1);
					puff.Alpha = 0.8f;
					puff.Rotation = (float)(Randomizer.Instance.NextDouble () * Math.PI * 2);
					puff.Scale = 2;
					puff.AlphaVelocity = -puff.Alpha / duration;
					puff.ScaleVelocity = 3.4f / duration;
					puff.RotationVelocity = (float)(Randomizer.Instance.NextDouble () - 0.5) * (float)(Math.PI * 2);
				}
			}
		}

		/// <summary>
		/// Shrapnel only, like explode but without puffs. The scale ranges from particleSize up to
		/// twice particleSize.
		/// </summary>
		private void explode2(Sprite sprite, int numShrapnel, float explosionSize, float particleSize)
		{
			for (int i = 0; i < numShrapnel; i++) {
				Sprite shrap = nextSpriteFromArray (shrapnels);
				if (shrap != null) {
					shrap.Alpha = 1;
					shrap.AlphaVelocity = -1.0f / 7.0f;
					shrap.Color = Color.Gold;
					shrap.Position = sprite.Position;
					shrap.RotationVelocity = Randomizer.NextFloat (-1, 1);
					shrap.Scale = Randomizer.NextFloat (particleSize, particleSize * 2);
					shrap.Velocity = sprite.Velocity / 2 + new Vector2 (Randomizer.NextFloat (-explosionSize, explosionSize), Randomizer.NextFloat (-explosionSize, explosionSize));
					shrap.Acceleration = -shrap.Velocity / 5f + new Vector2 (Randomizer.NextFloat (-100, -10), 0);
				}
			}
		}

		/// <summary>
		/// Throws up to five smoking pieces. Gravity comes from difficulty_player_gravity, with a
		/// slight pull to the left. Each piece obtained plays its own explosion sound at volume 0.4
		/// with a random pitch, so up to five sounds overlap.
		/// </summary>
		private void explodeWithSmoke(Vector2 position)
		{
			for (int i = 0; i < 5; i++) {
				Sprite shrapnel = nextSpriteFromArray (smokingShrapnels);
				if (shrapnel == null)
					continue;
				shrapnel.Acceleration = new Vector2 (-12.8f, difficulty_player_gravity);
				shrapnel.Alpha = 1;
				shrapnel.Enabled = true;
				shrapnel.FadeOut (TimeSpan.FromSeconds (2));
				shrapnel.Position = position;
				shrapnel.Velocity = new Vector2 (Randomizer.NextFloat (-150, 50), Randomizer.NextFloat (-500, 500));
				shrapnel.Visible = true;
				soundEffectExplode.Play (0.4f, Randomizer.NextFloat (-0.2f, 0.2f), 0);
			}
		}

		/// <summary>
		/// Expects level 1 or higher. Levels 1–9 use the fixed table, so level 2 gives 6 and level
		/// 4 gives 4. Later levels get a random index from 1 to 9, because the upper bound of Next
		/// is exclusive. That index is redrawn until it differs from the previous one. Both paths
		/// record the chosen index for the next call.
		/// </summary>
		private int getGestureIndexForLevel(int level)
		{
			int[] predeterminedIndexes = { 1, 6, 3, 4, 5, 2, 7, 8, 9 };
			int result;
			if (level <= predeterminedIndexes.Length)
				result = predeterminedIndexes [level - 1];
			else {
				// generate one that's not the last one shown
				do {
					result = Randomizer.Instance.Next (1, 10);
				} while (result == lastGestureIndexUsed);
			}

			lastGestureIndexUsed = result;
			return result;
		}

		/// <summary>
		/// Ignores null. Disabling a sprite also makes it free again for nextSpriteFromArray.
		/// </summary>
		private void HideAll(Sprite sprite)
		{
			if (sprite == null)
				return;
			sprite.Enabled = false;
			sprite.Visible = false;
		}

		private void HideAll(List<Sprite> sprites)
		{
			if (sprites == null)
				return;

			foreach (Sprite sprite in sprites) {
				sprite.Enabled = false;
				sprite.Visible = false;
			}
		}

		private void LightningStrikeAt(Vector2 destination)
		{
			// Maps screen coordinates into a range of -20 to 20. x=0 gives -20, x=Width gives 20
			// and MidX gives 0, and y is mapped the same way.
			lightningBolt.Destination = new Vector2 (destination.X / ScreenDimensions.Width * 40 - 20, destination.Y / ScreenDimensions.Height * 40 - 20);
			lightningBolt.Source = new Vector2 (Randomizer.NextFloat (-20, 20), 20);
			lightningBolt.Alpha = 1;
			// Fades at a random rate of 1 to 5 per unit, so the bolt lasts between 0.2 and 1 unit.
			lightningBolt.AlphaVelocity = Randomizer.NextFloat (-5, -1);
			lightningBolt.Enabled = true;
			lightningBolt.Position = new Vector2 (ScreenDimensions.MidX, ScreenDimensions.MidY);
			lightningBolt.Visible = true;
			soundEffectThunderClose.Play (Randomizer.NextFloat (0.5f, 1), Randomizer.NextFloat (-0.5f, 0.5f), 0);

			// A white screen fade-out of 0.1 to 0.3 gives the flash that goes with the thunder
			// sound.
			screenFader.Color = Color.White;
			screenFader.FadeOut (Randomizer.NextFloat (0.1f, 0.3f));
		}

		/// <summary>
		/// Loads the sounds and creates the HUD labels. Score and high score start visible and the
		/// others start hidden until game code shows them.
		/// </summary>
		protected override void LoadContent()
		{
			soundEffectExplode = Game.Content.Load<SoundEffect>("Shotgun blast");
			soundEffectGirlDied = Game.Content.Load<SoundEffect>("GirlDiedEcho");
			soundEffectLaser = Game.Content.Load<SoundEffect>("laserfire3");
			soundEffectPause = Game.Content.Load<SoundEffect>("pause2");
			soundEffectPowerup = Game.Content.Load<SoundEffect>("powerup");
			soundEffectShot = Game.Content.Load<SoundEffect>("Photon gun shot");
			soundEffectThunderClose = Game.Content.Load<SoundEffect>("thunder_14");
			soundEffectThunderDistant = Game.Content.Load<SoundEffect>("thunder03");

			SpriteFont segoeWp72 = Game.Content.Load<SpriteFont>("Segoe WP Semibold 72");
			levelLabel = new TextHelper(segoeWp72, "", new Vector2(ScreenDimensions.Width, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1, Color.White);
			levelLabel.Depth = DEPTH_LABELS;
			levelLabel.Visible = false;

			SpriteFont mediumFont = Game.Content.Load<SpriteFont>("MediumFont");
			pauseLabel = new TextHelper(mediumFont, STRING_PAUSE_TITLE,
				new Vector2(ScreenDimensions.Width, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1, Color.White);
			pauseLabel.Depth = DEPTH_PAUSE_LABEL;
			pauseLabel.fontPosition = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
			pauseLabel.Visible = false;

			levelLabel2 = new TextHelper(mediumFont, "", new Vector2(ScreenDimensions.Width, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1, Color.White);
			levelLabel2.Depth = DEPTH_LABELS;
			levelLabel2.Visible = false;

			SpriteFont scoreFont = Game.Content.Load<SpriteFont>("ScoreFont");
			for (int i = 0; i < NUM_POWERUPS; i++)
			{
				TextHelper powerupLabel = new TextHelper(scoreFont, STRING_PAUSE_TITLE, new Vector2(ScreenDimensions.Width, ScreenDimensions.MidY), TextAlignment.MiddleLeft, 1, Color.White);
				powerupLabel.Depth = DEPTH_POWERUPLABELS;
				// Power-up labels are placed 100 pixels apart starting at x=158, y=648. Draw reads
				// entries 0 to NUM_POWERUPS-1, and this loop appends those entries.
				powerupLabel.fontPosition = new Vector2(158 + i * 100, 648);
				powerupLabel.Visible = false;
				powerupLabels.Add(powerupLabel);
			}

			scoreLabel = new TextHelper(scoreFont, "", new Vector2(ScreenDimensions.Width, ScreenDimensions.MidY), TextAlignment.MiddleLeft, 1, Color.White);
			scoreLabel.Depth = DEPTH_LABELS;
			scoreLabel.fontPosition = new Vector2(128, 72);
			scoreLabel.Visible = true;

			highScoreLabel = new TextHelper(scoreFont, "", new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY), TextAlignment.MiddleCenter, 1, Color.White);
			highScoreLabel.Depth = DEPTH_LABELS;
			highScoreLabel.fontPosition = new Vector2(ScreenDimensions.MidX, 72);
			highScoreLabel.Visible = true;

			base.LoadContent();
		}

		/// <summary>
		/// Pool allocator. It scans in order for the first disabled sprite, then resets, enables
		/// and shows it before returning it. It returns null when every sprite is enabled or the
		/// list is empty.
		/// </summary>
		public static Sprite nextSpriteFromArray(List<Sprite> anArray)
		{
			foreach (Sprite theSprite in anArray) {
				if (!theSprite.Enabled) {
					theSprite.Reset ();
					theSprite.Enabled = true;
					theSprite.Visible = true;
					return theSprite;
				}
			}

			return null;
		}

		/// <summary>
		/// Counts by Visible, not Enabled, so it can differ from how many pool sprites are in use.
		/// </summary>
		public static int numVisibleSpritesInArray(List<Sprite> anArray)
		{
			int result = 0;
			foreach (Sprite theSprite in anArray) {
				if (theSprite.Visible)
					result++;
			}

			return result;
		}

		/// <summary>
		/// Puts the difficulty and effect values back to their starting state and hides every
		/// effect pool and single sprite. GameOver calls it.
		/// </summary>
		private void ResetLevel()
		{
			background_mountain_distance = 0;
			didShowFirstForegroundShooter = false;
			didShowFirstMountain = false;
			// A NumPlayers value of 1 gives 1, and any other value gives 1.5.
			difficultyMultiplier = LogicalGamer.NumPlayers == 1 ? 1 : 1.5f;
			difficulty_obstacle_distance_since_previous = 0;
			difficulty_obstacles_enabled = false;
			difficulty_player_gravity = 20;
			difficulty_player_velocity_y_min = -400;
			difficulty_player_velocity_y_max = 400f;
			difficulty_shooters_max = 0;
			difficulty_enemies_enabled = true;
			difficulty_floor_min_height = 720;
			// 720/7 is about 102.86, so the floor height ranges from about MidY+102.86 to 720.
			difficulty_floor_max_height = ScreenDimensions.MidY + 720f / 7;
			difficulty_trex_obstacle_max_y_speed = 0;
			difficulty_wall_variance = 60;
			difficulty_world_speed_x = 0;
			difficulty_world_speed_y = 0;
			distance_since_previous_wall_segment = 0;

			effect_ceiling_color = Color.Gray;
			effect_ceiling_flash = false;
			effect_ceiling_visible = false;
			effect_f14_flying_outward = false;
			effect_floor_color = Color.White;
			effect_floor_flash = false;
			effect_floor_visible = false;
			effect_enemy_rocket = false;
			effect_equalizer_alt_color = Color.White;
			effect_equalizer_color = Color.White;
			effect_equalizer_height = 720;
			effect_equalizer_rainbow = false;
			effect_equalizer_visible = false;
			effect_f14_closeup = false;
			effect_f14_flying_outward = false;
			effect_foreground_shooter = false;
			effect_giant_flies = false;
			effect_giant_flies_max = 1;
			effect_giant_flies_with_girls = false;
			effect_giant_flies_with_girls_max = 1;
			effect_girl_floating = false;
			effect_girl_jetpack = false;
			effect_girl_sitting = false;
			effect_girl_swinging = false;
			effect_girl_uplift_leftward = false;
			effect_girl_uplift_rightward = false;
			effect_lasershow = false;
			effect_lasershow_alt = false;
			effect_lightning = false;
			effect_locusts = false;
			effect_obstacle_lasers = false;
			effect_pole_dancers_far = false;
			effect_pole_dancers_foreground = false;
			effect_policecars = false;
			effect_pteranodons = false;
			effect_spotlights = false;
			effect_stegosaurus = false;
			effect_sun = false;
			effect_trex = false;
			extraLifeCountForLevel = 0;

			wallProxyBottom.Enabled = false;
			wallProxyTop.Enabled = false;

			playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
			playerShield.Visible = false;
			// Unlike the single sprites below, rainSprite is not checked for null here.
			rainSprite.Reset ();

			HideAll (spotlights);
			HideAll (backgroundBuildingsSprite);
			HideAll (background_mountains);
			// Single sprites are checked for null before they are hidden.
			if (background_sun != null) {
				background_sun.Enabled = false;
				background_sun.Visible = false;
			}
			HideAll (enemies);
			HideAll (enemyRocketSprites);
			HideAll (enemySwingingSprites);
			HideAll (equalizerBars);
			if (f14CloseupSprite != null) {
				f14CloseupSprite.Enabled = false;
				f14CloseupSprite.Visible = false;
			}
			HideAll (f14Sprites);
			if (foregroundShooterSprite != null) {
				foregroundShooterSprite.Enabled = false;
				foregroundShooterSprite.Visible = false;
			}
			HideAll (foregroundShooterShots);
			HideAll (giantFlySprites);
			HideAll (giantFliesWithGirls);
			HideAll (jetpackGirlSprites);
			HideAll (lasershowbeams);
			HideAll (locusts);
			HideAll (meteorSprite);
			HideAll (powerups);
			HideAll (rocks);
			HideAll (poleDancers);
			HideAll (policeCarSprites);
			HideAll (pteranodons);
			HideAll (shrapnels);
			HideAll (shooters);
			if (background_sky != null) {
				background_sky.Enabled = false;
				background_sky.Visible = false;
			}
			HideAll (spritesGirlFloating);
			if (spriteGirlSitting != null) {
				spriteGirlSitting.Enabled = false;
				spriteGirlSitting.Visible = false;
			}
			HideAll (spritesGirlUplift);
			HideAll (stars);
			HideAll (stegosaurusSprites);
			if (trex != null) {
				trex.Enabled = false;
				trex.Visible = false;
			}
			HideAll (volcanoSprite);
		}

		private void setPauseState(bool shouldPause)
		{
			if (pauseLabel != null) {
				// The label text is cleared on both pause and resume, so the label shown while
				// paused is blank.
				pauseLabel.FontText = "";
			}
			if (shouldPause) {
				isPaused = true;

				inputManager.Reset ();

				pauseDialog.Show (STRING_PAUSE_TITLE, STRING_PAUSE_ITEM0, STRING_PAUSE_ITEM1);

				if (pauseLabel != null) {
					pauseLabel.Visible = true;
				}

				if (MediaPlayer.GameHasControl)
					MediaPlayer.Pause ();

				// The jitter setting is saved before it is turned off, so resuming puts back
				// whatever the camera had before.
				wasJitteringBeforePause = MyGame.GlobalCamera2D.JitterEnabled;
				MyGame.GlobalCamera2D.JitterEnabled = false;
			} else {
				isPaused = false;
				if (pauseLabel != null)
					pauseLabel.Visible = false;

				// Music resumes only once a frame has been drawn and the game controls playback.
				if (MediaPlayer.GameHasControl && didDraw)
					MediaPlayer.Resume ();

				pauseDialog.Hide ();

				MyGame.GlobalCamera2D.JitterEnabled = wasJitteringBeforePause;
			}

		}
	}
}
