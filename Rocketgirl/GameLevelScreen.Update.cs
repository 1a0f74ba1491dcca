/*
 * Runs one frame of a music-driven level. Frames are skipped until activation has drawn once, and
 * an open upgrade or pause dialog takes the whole frame. Otherwise the code advances the timers
 * and runs a per-level script keyed to MediaPlayer.PlayPosition, which sets effect_* and
 * difficulty_* fields. Level-specific spawners and shared services then read those fields in the
 * same frame to take sprites from fixed pools via nextSpriteFromArray, skipping the spawn when it
 * returns null. After that come player physics, wall generation, collisions, off-screen culling,
 * camera and scoring. Shooter steering, the enabled components' own Update calls and the score
 * labels run last, on every frame that reaches them in any game mode.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Rocketgirl
{
	public partial class GameLevelScreen : Microsoft.Xna.Framework.DrawableGameComponent
	{
#region Update and Draw

		/// <summary>
		/// Per-frame entry point. Three early returns skip everything below, including the
		/// component updates and base.Update: activation that has not drawn yet, an open upgrade
		/// dialog, and pause. In those frames no sprite moves and the level script does not
		/// advance.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// While activating, nothing runs until a Draw has set didDraw. Once it has,
			// Activate_PostDraw runs and the rest of the update goes on in the same frame.
			if (gameMode == GameModeType.Activating)
				if (didDraw)
					Activate_PostDraw();
				else
					return;
			
			// The upgrade dialog owns the frame. The game state stays frozen until the dialog
			// closes and one of the two outcomes below is applied.
			if (isShowingUpgradeDialog)
			{
				// An enabled dialog is still open and only needs updating. A disabled dialog has
				// closed, so its DidCancel and SelectedIndex can now be read.
				if (upgradeDialog.Enabled)
				{
					upgradeDialog.Update(gameTime);
				}
				else
				{
					// Only the first option, chosen without cancelling, counts as accepting. It
					// sets ShouldUpgrade and leaves the screen through Deactivate. A cancel or any
					// other index falls through to hiding the dialog.
					if (!upgradeDialog.DidCancel && upgradeDialog.SelectedIndex == 0)
					{
						soundEffectPause.Play(0.5f, 0, 0);
						
						ShouldUpgrade = true;
						
						Deactivate();
					}
					else
					{
						soundEffectPause.Play(0.5f, 0, 0);
						
						// Hiding the dialog and clearing the flag lets the next frame take the
						// normal path instead of returning here again.
						upgradeDialog.Hide();
						
						isShowingUpgradeDialog = false;
						
						// Music is resumed only while the game owns playback, so playback the game
						// does not own is left alone.
						if (MediaPlayer.GameHasControl)
						{
							MediaPlayer.Resume();
						}
					}
				}
				
				// Returning here stops the timers, the script and all sprite updates for as long
				// as the dialog is up or has just closed.
				return;
			}
			else
			{
				// unpause
				if (gameMode != GameModeType.GameOver && ! isShowingUpgradeDialog)
				{
					// Start on gamer one's pad or Escape flips the pause state. A click sound
					// plays each time, so pausing and resuming sound alike.
					if (inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Start) || inputManager.DidPressKey(Keys.Escape))
					{
						soundEffectPause.Play(0.5f, 0, 0);
						
						setPauseState(!isPaused);
					}
					// Losing focus can only force a pause. Getting focus back does not unpause, so
					// the player has to resume explicitly.
					if (!Game.IsActive && !isPaused)
					{
						setPauseState(true);
					}
				}
				
				// While paused, the pause dialog is the only thing updated. The return below keeps
				// the level frozen, MediaPlayer included, because the script reads its play
				// position.
				if (isPaused)
				{
					// A disabled pause dialog has closed. Index 1 without cancel quits through
					// Deactivate. Every other close, cancel included, resumes play.
					if (!pauseDialog.Enabled)
					{
						// quit
						if (!pauseDialog.DidCancel && pauseDialog.SelectedIndex == 1)
						{
							soundEffectPause.Play(0.5f, 0, 0);
							Deactivate();
						}
						// resume
						else
						{
							soundEffectPause.Play(0.5f, 0, 0);
							setPauseState(false);
						}
					}
					else
					{
						pauseDialog.Update(gameTime);
					}
					return;
				}
				
				// update the game
				tickCounter++;
				
				// timeSinceLevelStart only grows. timeUntilNextLevel counts down past zero into
				// negative values, and later code compares it with TimeSpan.Zero to decide wall
				// generation, player control and game-over exit.
				timeSinceLevelStart += gameTime.ElapsedGameTime;
				
				timeUntilNextLevel -= gameTime.ElapsedGameTime;
				
				// Ratio of this frame's length to a 60 Hz frame, used to keep the player's
				// velocity changes independent of frame rate. Example: a 1/30 s frame gives 0.0333
				// / 0.01667 = 2.0, and a 1/60 s frame gives 1.0.
				var frameRateScale = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60);
				
				// Built before the level script below runs, so it holds the world speed the script
				// left on the previous frame.
				_worldSpeed = new Vector2(difficulty_world_speed_x, difficulty_world_speed_y);
				
				// Position and board rotation are published before this frame's movement, so
				// readers of these properties see the state at the start of the frame.
				PlayerPosition = player.Position;
				
				PlayerRotation = board.Rotation;
				
				switch(gameMode)
				{
					// GameModeType.Playing
					case GameModeType.Playing:
					
						// All script timing uses the song's play position, not game time. The
						// script therefore follows the music exactly and stops whenever the music
						// is paused.
						var mediaPlayerTimeSpan = MediaPlayer.PlayPosition;

						// Beats elapsed are minutes times BPM, and a beat fires during the first
						// tenth of each beat. Example: musicBPM 120 at 30.5 s gives 0.50833 × 120
						// = 61.0 beats, fraction 0.0, so true; at 30.7 s the count is 61.4, so
						// false. The window lasts several frames, so beat effects repeat within
						// it.
						var doBeat = ((mediaPlayerTimeSpan.TotalMinutes * musicBPM) % 1.0) < 0.1;
						
						// Same test at twice the tempo, true on beats and on half-beats. The
						// alternate laser show combines it with !doBeat to fire only on the
						// half-beats.
						var doBeat2 = ((mediaPlayerTimeSpan.TotalMinutes * (musicBPM * 2.0)) % 1.0) < 0.1;

						// Per-level script. Each block applies once its time has passed and keeps
						// being re-applied every frame after that, in source order. The state at
						// any moment is all passed blocks layered with later ones winning.
						// Example: at 20 s in level 1, the 6 s block sets difficulty_shooters_max
						// to 1 and the 16 s block then sets it to 0.
						switch(level)
						{
							// Level 1 timeline. Flags set by one block stay as they are until a
							// later block overwrites them.
							case 1:
								
								// Runs as soon as the music has moved past zero and sets the
								// opening scene. Later blocks override the colours and speeds.
								if (mediaPlayerTimeSpan.TotalSeconds > 0)
								{
									background_mountains.IsActive = true;
									
									background_sky.Color = Color.White;
									
									difficulty_floor_max_height = 620;
									difficulty_world_speed_x = -800f;
									
									// start background
									background_mountains.Color = Color.White;
									
									effect_background_speed_x = -800;
								}
								
								// level_was_announced latches, so the labels and their proxy
								// sprites are set up only once even though this condition stays
								// true for the rest of the level.
								if (mediaPlayerTimeSpan.TotalSeconds > 1.0f && ! level_was_announced)
								{
									level_was_announced = true;
									
									levelLabel.FontText = "LEVEL " + level;
									levelLabel.Visible = true;
									
									levelTextProxySprite.Enabled = true;
									// The first label starts at x 2280, right of the screen, and
									// halfway between MidY and the bottom. With a height of 1080
									// and MidY 540 that is (1080 − 540) / 2 + 540 = 810. Its
									// velocity is replaced every frame by the level-announcement
									// code further down.
									levelTextProxySprite.Position = new Vector2(2280f, ((ScreenDimensions.Height - ScreenDimensions.MidY) / 2) + ScreenDimensions.MidY);
									levelTextProxySprite.Velocity = new Vector2(-200f, 0);
									
									levelLabel2.FontText = this.levelName;
									levelLabel2.Visible = true;
									
									levelText2ProxySprite.Enabled = true;
									// The level name starts 500 px further right than the first
									// label at the same speed, so it arrives after it.
									levelText2ProxySprite.Position = new Vector2(2780f, ScreenDimensions.MidY);
									levelText2ProxySprite.Velocity = new Vector2(-200f, 0);
								}
								
								// From 6 s: one shooter at most, obstacles every 1500 px of world
								// travel, red lasers on obstacles and a flashing grey floor.
								if (mediaPlayerTimeSpan.TotalSeconds > 6.0f)
								{
									difficulty_shooters_max = 1;
									difficulty_shooters_frequency = 60;
									difficulty_shooters_shot_frequency = 270;
									difficulty_shooters_shot_speed = 500f;
									
									difficulty_obstacles_enabled = true;
									difficulty_obstacle_distance_x = 1500;
									
									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.Red;
									effect_obstacle_lasers_length = 100;
									
									effect_floor_color = Color.Gray;
									effect_floor_flash = true;
									effect_floor_flash_color = Color.Red;
									effect_floor_visible = true;
								}
								
								// From 10 s the sun is switched on with a target point. Later
								// blocks move that target, which is how the sun travels over the
								// level.
								if (mediaPlayerTimeSpan.TotalSeconds > 10.0f)
								{
									effect_sun = true;
									effect_sun_color = Color.White;
									effect_sun_target = new Vector2(960, 180);
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 15.0f)
								{
									difficulty_floor_min_height = 540;
								}
								
								// Shooters and floor flashing are withdrawn again, and stay
								// withdrawn until the 38 s block raises the shooter limit.
								if (mediaPlayerTimeSpan.TotalSeconds > 16.0f)
								{
									difficulty_shooters_max = 0;
									
									effect_floor_flash = false;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 20.0f)
								{
									effect_lightning = true;
									effect_sun_target = new Vector2(960, 288);
								}
								
								// Larger scene change at 27 s: darker palette, a lower floor
								// ceiling limit, a minimum tunnel height of 600, police cars,
								// spotlights and rain.
								if (mediaPlayerTimeSpan.TotalSeconds > 27.0f)
								{
									background_sky.Color = Color.LightGray;
									
									// fade background
									background_mountains.Color = Color.Gray;
								
									effect_floor_color = Color.DarkGray;
									
									// difficulty_floor_max_height is the smallest Y the floor
									// proxy may reach. The wall code pins the floor back when it
									// rises above it, so this lets the floor come up to 100 px
									// below screen middle.
									difficulty_floor_max_height = ScreenDimensions.MidY + 100;
									
									difficulty_tunnel_minheight = 600;
									
									effect_girl_sitting = false;
									
									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.Red;

									effect_lightning = false;
									
									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.White;
									effect_obstacle_lasers_length = 200;
									
									effect_policecars = true;
	
									// The block repeats every frame, so the guard sets these rain
									// parameters and calls Start only while rain is not already
									// being generated.
									if (! rainSprite.IsGeneratingRain)
									{
										rainSprite.effect_rain_angle = 1.6110731f;
										rainSprite.effect_rain_color = Color.LightBlue;
										rainSprite.effect_rain_drop_length = 10;
										rainSprite.effect_rain_drop_thickness = 2;
										rainSprite.effect_rain_frequency = 80;
										rainSprite.effect_rain_speed = 400f;
										rainSprite.Start();
									}
									
									effect_spotlights = true;
									effect_spotlights_color = Color.White;

									effect_sun_target = new Vector2(960, 540);
								}

								// From 38 s: the floor may not rise above 720, up to two shooters
								// fire more often, and the tunnel may narrow to 500.
								if (mediaPlayerTimeSpan.TotalSeconds > 38.0f)
								{
									difficulty_floor_min_height = 720;
									
									difficulty_shooters_max = 2;
									difficulty_shooters_frequency = 60;
									difficulty_shooters_shot_frequency = 120;
									difficulty_shooters_shot_speed = 500f;
									
									difficulty_tunnel_minheight = 500;
									
									effect_background_speed_x = -900;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 48.0f)
								{
									difficulty_obstacles_enabled = true;
									
									effect_ceiling_flash = true;
									effect_ceiling_flash_color = Color.White;
									
									effect_lasershow = true;
									effect_lasershow_color = Color.Red;
									
									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.Yellow;
									
									effect_obstacle_lasers = false;
									
									effect_policecars = false;

									// These parameters take effect only if rain is not running
									// when this block is reached. Otherwise the rain keeps
									// whatever settings it already has.
									if (! rainSprite.IsGeneratingRain)
									{
										// PI / 180 turns degrees into radians, so the angle is 100
										// degrees.
										rainSprite.effect_rain_angle = PI / 180 * 100;
										rainSprite.effect_rain_color = Color.LightBlue;
										rainSprite.effect_rain_drop_length = 20;
										rainSprite.effect_rain_drop_thickness = 2;
										rainSprite.effect_rain_frequency = 40;
										rainSprite.effect_rain_speed = 500f;
										rainSprite.Start();
									}

									effect_girl_uplift_rightward = true;
								}
								
								// At 59 s shooters stop and the sky goes black. Obstacles come
								// closer together, every 1100 px of travel.
								if (mediaPlayerTimeSpan.TotalSeconds > 59.0f)
								{
									difficulty_shooters_max = 0;
									
									difficulty_obstacle_distance_x = 1100;
									
									background_sky.Color = Color.Black;
									background_mountains.Color = Color.RosyBrown;
									
									effect_floor_color = Color.Gray;
									
									effect_sun_color = Color.DarkOrchid;

									effect_sun_target = new Vector2(768, 576);

									effect_girl_uplift_rightward = false;

									effect_lasershow = false;
									effect_lasershow_alt = false;
									
									// Restarting only when the value differs keeps Start from being
									// called every frame.
									if (rainSprite.effect_rain_frequency != 100)
									{
										rainSprite.effect_rain_frequency = 100;
										rainSprite.Start();
									}
									
									effect_spotlights = true;
									effect_spotlights_color = Color.White;
								}
								
								// At 69.4 s: bright palette, equalizer bars, leftward uplift girls
								// and long obstacle lasers. Any running rain is stopped.
								if (mediaPlayerTimeSpan.TotalSeconds > 69.4f)
								{
									background_sky.Color = Color.White;
									
									background_mountains.Color = Color.White;
										
									difficulty_obstacles_enabled = true;
									difficulty_obstacle_distance_x = 1000;
									
									difficulty_tunnel_minheight = 600;
									
									effect_background_speed_x = -1000;
									
									effect_ceiling_flash = true;
									effect_ceiling_flash_color = Color.Yellow;

									effect_equalizer_color = Color.Purple;
									effect_equalizer_alt_color = effect_equalizer_color;
									effect_equalizer_visible = true;

									effect_girl_uplift_leftward = true;

									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.LimeGreen;

									effect_lightning = true;

									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.Red;
									effect_obstacle_lasers_length = 500;

									if (rainSprite.IsGeneratingRain)
									{
										rainSprite.Stop();
									}

									effect_sun_color = Color.Yellow;

									effect_sun_target = new Vector2(960, 180);
								}
								
								// At 80 s the ceiling and floor flash on the beat and spotlights
								// are switched off.
								if (mediaPlayerTimeSpan.TotalSeconds > 80.0f)
								{
									effect_ceiling_flash = true;
									effect_ceiling_flash_color = Color.White;

									effect_floor_flash = true;
									effect_floor_flash_color = Color.LightGray;
									
									// Starts rain with these parameters only while no rain is
									// being generated.
									if (! rainSprite.IsGeneratingRain)
									{
										rainSprite.effect_rain_angle = PI / 180 * 120;
										rainSprite.effect_rain_color = Color.DarkBlue;
										rainSprite.effect_rain_drop_length = 25;
										rainSprite.effect_rain_drop_thickness = 2;
										rainSprite.effect_rain_frequency = 40;
										rainSprite.effect_rain_speed = 700f;
										rainSprite.Start();
									}

									effect_spotlights = false;
								}
								
								// At 91 s: warm palette, rainbow equalizer, floating and sitting
								// girls, and pole dancers in the foreground. Rain is stopped
								// again.
								if (mediaPlayerTimeSpan.TotalSeconds > 91.0f)
								{
									background_sky.Color = Color.OrangeRed;
									background_mountains.Color = Color.DarkOrange;

									difficulty_obstacle_distance_x = 1000;
									
									effect_equalizer_color = Color.Orange;
									effect_equalizer_alt_color = Color.Yellow;
									effect_equalizer_rainbow = true;
									effect_equalizer_visible = true;

									effect_floor_color = Color.DarkRed;

									effect_floor_flash = true;
									effect_floor_flash_color = Color.Red;
									
									effect_girl_floating = true;
									effect_girl_sitting = true;

									effect_girl_uplift_leftward = false;
									
									effect_lasershow_alt = false;

									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.Black;
									effect_obstacle_lasers_length = 150;

									effect_pole_dancers_foreground = true;

									if (rainSprite.IsGeneratingRain)
									{
										rainSprite.Stop();
									}

									effect_sun_color = Color.Orange;
									effect_sun_target = new Vector2(960, 467.99997f);
								}
								
								// A trial build hits a wall after 100 s. lives is set to 0 once,
								// and didShowTrialWall stops this from repeating.
								if (mediaPlayerTimeSpan.TotalSeconds > 100.0f && !didShowTrialWall && PlatformSpecific.IsTrial)
								{
									didShowTrialWall = true;
									lives = 0;
								}
								
								// From 101.5 s, enemy rockets appear with target scales between
								// 0.65 and 2.5.
								if (mediaPlayerTimeSpan.TotalSeconds > 101.5f)
								{
									difficulty_obstacle_distance_x = 900;
									
									effect_enemy_rocket = true;
									effect_enemy_rocket_minscale = 0.65f;
									effect_enemy_rocket_maxscale = 2.5f;
								}
								
								// At 113 s: locust swarm, both laser shows in warm colours, and
								// far pole dancers. The equalizer is hidden.
								if (mediaPlayerTimeSpan.TotalSeconds > 113.0f)
								{
									effect_locusts = true;
									effect_locusts_color = Color.Black;

									effect_equalizer_visible = false;

									effect_lasershow = true;
									effect_lasershow_color = Color.Orange;

									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.Yellow;
									
									effect_obstacle_lasers = false;
									
									effect_pole_dancers_far = true;

									effect_sun_color = Color.Red;
									effect_sun_target = new Vector2(832, 540);
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 123.0f)
								{
									effect_lightning = false;
								}
								
								// At 134 s: up to two shooters firing often, F14s flying outward,
								// and most decoration switched off.
								if (mediaPlayerTimeSpan.TotalSeconds > 134.0f)
								{
									difficulty_shooters_max = 2;
									difficulty_shooters_frequency = 60;
									difficulty_shooters_shot_frequency = 60;
									difficulty_shooters_shot_speed = 500f;
									
									background_sky.Color = Color.White;
									background_mountains.Color = Color.White;
									
									effect_enemy_rocket = false;
									
									effect_f14_flying_outward = true;

									effect_girl_sitting = false;

									effect_lasershow = false;
									effect_lasershow_alt = false;
									
									effect_locusts = false;
									
									difficulty_obstacle_distance_x = 1100;
									
									effect_floor_color = Color.LightGray;
									effect_floor_flash = false;
									
									effect_pole_dancers_far = false;
									effect_pole_dancers_foreground = false;
									
									effect_spotlights = true;
									effect_spotlights_color = Color.White;

									effect_sun_color = Color.White;
									effect_sun_target = new Vector2(320, 180);
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 144.5f)
								{
									effect_ceiling_visible = true;
									
									effect_lasershow = true;
									effect_lasershow_color = Color.Red;
									
									effect_lightning = true;
								}
								
								// At 155 s the equalizer is shown again at a height factor of
								// 1080, and police cars and spotlights come back.
								if (mediaPlayerTimeSpan.TotalSeconds > 155.0f)
								{
									difficulty_shooters_max = 0;
									
									difficulty_obstacle_distance_x = 1000;
									effect_background_speed_x = -1000;
									
									effect_equalizer_visible = true;
									effect_equalizer_height = 1080;
									effect_equalizer_color = Color.Purple;
									effect_equalizer_alt_color = effect_equalizer_color;
									effect_f14_flying_outward = false;
									effect_girl_floating = false;
									effect_girl_sitting = true;
									effect_girl_uplift_leftward = true;
									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.Red;
									
									effect_lightning = true;
									effect_policecars = true;
									
									effect_spotlights = true;
									effect_spotlights_color = Color.White;

									effect_sun_target = new Vector2(960, 180);
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 165.5f)
								{
									difficulty_obstacle_distance_x = 1000;
									// Because the block runs every frame, the mountains get a new
									// random colour every frame from 165.5 s on.
									background_mountains.Color = new Color(Randomizer.NextFloat(0.0f, 1.0f), Randomizer.NextFloat(0.0f, 1.0f), Randomizer.NextFloat(0.0f, 1.0f));
									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.Red;
									effect_obstacle_lasers_length = 1000;
								}
								
								// Level end. After 179 s, while time is still left, the level is
								// reset and the mode becomes LevelComplete. From the next frame
								// the LevelComplete case runs instead, so this script stops.
								if (mediaPlayerTimeSpan.TotalSeconds > 179.0f && timeUntilNextLevel > TimeSpan.Zero)
								{
									ResetLevel();
									
									gameMode = GameModeType.LevelComplete;
								}
								
								break;
							// Level 2 timeline, set in a floored and ceilinged cave with dinosaurs
							// and a volcano.
							case 2:
								// Opening scene: floor and ceiling visible, tunnel at least 500
								// high and world speed −800.
								if (mediaPlayerTimeSpan.TotalSeconds > 0)
								{
									background_mountains.IsActive = true;
									
									background_sky.Color = Color.White;
									
									difficulty_floor_max_height = 620;
									difficulty_tunnel_minheight = 500;
									difficulty_world_speed_x = -800f;
									
									// start background
									background_mountains.Color = Color.DarkGray;
									
									effect_background_speed_x = -800;
									
									effect_ceiling_color = Color.SandyBrown;
									effect_ceiling_visible = true;
									
									effect_floor_color = Color.Brown;
									effect_floor_visible = true;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 1.0f && ! level_was_announced)
								{
									level_was_announced = true;
									
									levelLabel.FontText = "LEVEL " + level;
									levelLabel.Visible = true;
									
									levelTextProxySprite.Enabled = true;
									levelTextProxySprite.Position = new Vector2(2280f, ((ScreenDimensions.Height - ScreenDimensions.MidY) / 2) + ScreenDimensions.MidY);
									levelTextProxySprite.Velocity = new Vector2(-200f, 0);
									
									levelLabel2.FontText = this.levelName;
									levelLabel2.Visible = true;
									
									levelText2ProxySprite.Enabled = true;
									levelText2ProxySprite.Position = new Vector2(2780f, ScreenDimensions.MidY);
									levelText2ProxySprite.Velocity = new Vector2(-200f, 0);
								}
								
								// From 3 s, obstacles every 1600 px. The 14 s block switches them
								// off again.
								if (mediaPlayerTimeSpan.TotalSeconds > 3.0f)
								{
									background_sky.Color = Color.LightPink;
									
									difficulty_obstacles_enabled = true;
									difficulty_obstacle_distance_x = 1600;
									
									effect_obstacle_lasers = false;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 7.0f)
								{
									effect_pteranodons = true;
								}
								
								// The 10 s and 11 s blocks lighten the mountains step by step. The
								// 14 s block then sets them to white.
								if (mediaPlayerTimeSpan.TotalSeconds > 10.0f)
								{
									background_mountains.Color = Color.Gray;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 11.0f)
								{
									background_mountains.Color = Color.LightGray;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 14.0f)
								{
									difficulty_obstacles_enabled = false;
									
									background_mountains.Color = Color.White;
									
									effect_lasershow = true;
									effect_lasershow_color = Color.Red;
									
									effect_pteranodons = false;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 16.0f)
								{
									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.White;
								}
								
								// At 18 s the T-rex appears. playerPositionBaseX moves to the
								// T-rex value, and the player's horizontal spring then pulls
								// toward that point.
								if (mediaPlayerTimeSpan.TotalSeconds > 18.0f)
								{
									difficulty_obstacle_distance_x = 2500;
									
									effect_ceiling_visible = false;
									
									effect_girl_swinging = false;
									
									effect_lasershow = false;
									effect_lasershow_alt = false;

									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.LightGreen;
									effect_obstacle_lasers_length = 400f;
									
									effect_pteranodons = false;
									
									effect_spotlights = true;
									effect_spotlights_color = Color.HotPink;
									
									effect_trex = true;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_TREX;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 28.0f)
								{
									difficulty_obstacle_distance_x = 1200;
											
									effect_girl_swinging = true;
								}
								
								// From 33 s the T-rex's obstacles may move vertically at up to
								// 100, and the foreground shooter is enabled.
								if (mediaPlayerTimeSpan.TotalSeconds > 33.0f)
								{
									difficulty_trex_obstacle_max_y_speed = 100;
									
									effect_foreground_shooter = true;

									effect_lasershow = true;
									effect_lasershow_color = Color.Orange;
								}
								
								// Between 46 s and 48 s the T-rex is off and the player base goes
								// back to default. After 48 s the next block turns both back on.
								if (mediaPlayerTimeSpan.TotalSeconds > 46.0f)
								{
									background_sky.Color = Color.Pink;
									
									difficulty_obstacle_distance_x = 1200;
									
									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.Purple;

									effect_trex = false;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 48.0f)
								{
									effect_trex = true;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_TREX;
								}
								
								// Show is called on every frame after 55 s, as with all script
								// blocks.
								if (mediaPlayerTimeSpan.TotalSeconds > 55.0f)
								{
									volcanoSprite.Show();
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 60.0f)
								{
									effect_stegosaurus = true;
									effect_lightning = true;
								}
								
								// At 78 s the floor may rise to 420, the T-rex leaves and the
								// volcano starts smoking.
								if (mediaPlayerTimeSpan.TotalSeconds > 78.0f)
								{
									effect_ceiling_visible = true;
									
									difficulty_floor_max_height = 420;
									
									effect_foreground_shooter = false;
									
									effect_lasershow_alt = false;

									effect_pteranodons = true;

									effect_trex = false;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
									
									volcanoSprite.Smoke();
								}
								
								// From 81 s: obstacles every 1000 px, at most one giant fly at a
								// time, and yellow obstacle lasers.
								if (mediaPlayerTimeSpan.TotalSeconds > 81.0f)
								{
									difficulty_obstacles_enabled = true;
									difficulty_obstacle_distance_x = 1000;
									
									effect_giant_flies = true;
									effect_giant_flies_max = 1;
									
									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.Yellow;
									effect_obstacle_lasers_length = 1000;
									
									effect_pteranodons = false;
								}
								
								// The 88 s and 90 s blocks change the smoke colour. From 90 s the
								// later assignment wins every frame.
								if (mediaPlayerTimeSpan.TotalSeconds > 88.0f)
								{
									volcanoSprite.SmokeColor = Color.DarkGray;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 90.0f)
								{
									volcanoSprite.SmokeColor = Color.OrangeRed;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 93.0f)
								{
									// one sick volcano
									if (! volcanoSprite.DidErupt)
									{
										volcanoSprite.Erupt();
										
										screenFader.Color = Color.LightYellow;
										screenFader.FadeOut(1);
									}
											
									background_sky.Color = Color.DarkRed;
									
									effect_background_speed_x = -1200;
									effect_ceiling_visible = false;
									effect_giant_flies = false;
									effect_giant_flies_with_girls = true;
									effect_giant_flies_with_girls_max = 1;
									effect_girl_swinging = false;
									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.Green;
									
									effect_lightning = true;
									
									effect_pteranodons = true;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 104.0f)
								{
									effect_lightning = false;
									
									effect_stegosaurus = false;
								}
								
								// At 106 s obstacles stop and the background speeds up to −1600.
								// Rain starts if none is falling, and up to two giant flies with
								// girls may appear.
								if (mediaPlayerTimeSpan.TotalSeconds > 106.0f)
								{
									difficulty_obstacles_enabled = false;
									
									effect_background_speed_x = -1600;
									
									effect_girl_swinging = true;
									
									effect_lightning = false;
									
									if (! rainSprite.IsGeneratingRain)
									{
										rainSprite.effect_rain_angle = 1.6110731f;
										rainSprite.effect_rain_color = Color.LightBlue;
										rainSprite.effect_rain_drop_length = 10;
										rainSprite.effect_rain_drop_thickness = 2;
										rainSprite.effect_rain_frequency = 48;
										rainSprite.effect_rain_speed = 400f;
										rainSprite.Start();
									}
									
									effect_giant_flies_with_girls = true;
									effect_giant_flies_with_girls_max = 2;
								}
								
								// At 108 s the world itself speeds up to −1200 and the T-rex
								// returns with the foreground shooter.
								if (mediaPlayerTimeSpan.TotalSeconds > 108.0f)
								{
									difficulty_floor_min_height = 620;
									
									difficulty_obstacle_distance_x = 2000;
									
									difficulty_world_speed_x = -1200;
									
									background_mountains.Color = Color.DarkGray;
									
									effect_floor_visible = true;
									
									effect_floor_flash = true;
									effect_floor_flash_color = Color.White;
									
									effect_foreground_shooter = true;
									
									effect_giant_flies_max = 1;
									
									effect_lightning = true;
									
									effect_pteranodons = false;
									
									background_sky.Color = Color.Red;
									
									effect_trex = true;
									playerPositionBaseX = PLAYER_POSITION_BASE_X_TREX;
								}
								
								// From 120 s the T-rex's obstacles may move vertically at up to
								// 500.
								if (mediaPlayerTimeSpan.TotalSeconds > 120.0f)
								{
									difficulty_trex_obstacle_max_y_speed = 500;
								}
								
								// At 136 s the T-rex and the foreground shooter leave, and the
								// player base goes back to default.
								if (mediaPlayerTimeSpan.TotalSeconds > 136.0f)
								{
									effect_foreground_shooter = false;
									
									effect_lightning = false;
									
									effect_trex = false;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
								}
								
								// At 138 s floor and ceiling disappear, enemy rockets come in,
								// rain is stopped, and world speed drops to −1000 while the
								// background runs at −2000.
								if (mediaPlayerTimeSpan.TotalSeconds > 138.0f)
								{
									background_sky.Color = Color.DarkGreen;
									
									background_mountains.Color = Color.Purple;
									
									difficulty_obstacles_enabled = true;
									difficulty_obstacle_distance_x = 2000;
									
									difficulty_world_speed_x = -1000;
									
									effect_background_speed_x = -2000;
									
									effect_ceiling_visible = false;
									
									effect_enemy_rocket = true;
									effect_enemy_rocket_minscale = 0.5f;
									effect_enemy_rocket_maxscale = 2.5f;
									
									effect_floor_visible = false;
								
									effect_girl_swinging = true;

									if (rainSprite.IsGeneratingRain)
									{
										rainSprite.Stop();
									}
									
									effect_giant_flies = false;

									effect_stegosaurus = false;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 158.0f)
								{
									effect_lightning = true;
									
									effect_pteranodons = true;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 168.0f)
								{
									effect_giant_flies_with_girls = true;
									effect_giant_flies_with_girls_max = 5;
								}
								
								// Level 2 ends at 180 s. Unlike level 1, this check does not also
								// test timeUntilNextLevel.
								if (mediaPlayerTimeSpan.TotalSeconds > 180.0f)
								{
									ResetLevel();
									
									gameMode = GameModeType.LevelComplete;
								}
					
								break;
							// Level 3 timeline, built around the F14 close-up sprite that chases,
							// fires and carries the girl.
							case 3:
								if (mediaPlayerTimeSpan.TotalSeconds > 0)
								{
									background_sky.Color = Color.White;
									
									difficulty_floor_max_height = 620;
									
									difficulty_tunnel_minheight = 500;
									
									difficulty_world_speed_x = -800f;
									
									background_mountains.Color = Color.LightSteelBlue;
									
									effect_background_speed_x = -800;
									
									effect_ceiling_visible = false;
										
									effect_floor_visible = false;
								}
								
								// Same once-only announcement as in the other levels, latched by
								// level_was_announced.
								if (mediaPlayerTimeSpan.TotalSeconds > 1.0f && ! level_was_announced)
								{
									level_was_announced = true;
									
									levelLabel.FontText = "LEVEL " + level;
									levelLabel.Visible = true;
									
									levelTextProxySprite.Enabled = true;
									levelTextProxySprite.Position = new Vector2(2280f, ((ScreenDimensions.Height - ScreenDimensions.MidY) / 2) + ScreenDimensions.MidY);
									levelTextProxySprite.Velocity = new Vector2(-200f, 0);
									
									levelLabel2.FontText = this.levelName;
									levelLabel2.Visible = true;
									
									levelText2ProxySprite.Enabled = true;
									levelText2ProxySprite.Position = new Vector2(2780f, ScreenDimensions.MidY);
									levelText2ProxySprite.Velocity = new Vector2(-200f, 0);
								}
								
								// begin close-up
								if (mediaPlayerTimeSpan.TotalSeconds > 11.0f)
								{
									// During the close-up the background runs at −2000, obstacle
									// lasers reach 1000 and the player base moves to the T-rex
									// position. CanTilt is off for this segment.
									difficulty_obstacle_distance_x = 2000f;
									
									effect_background_speed_x = -2000;
									
									effect_f14_closeup = true;
									
									f14CloseupSprite.CanTilt = false;
									
									effect_obstacle_lasers = true;
									effect_obstacle_lasers_color = Color.Red;
									effect_obstacle_lasers_length = 1000;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_TREX;
								}
								
								// cease close-up
								if (mediaPlayerTimeSpan.TotalSeconds > 26.0f)
								{
									difficulty_obstacles_enabled = true;
									difficulty_obstacle_distance_x = 1500;
									
									effect_f14_closeup = false;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
									
									// Rain is configured and started here only when none is
									// falling. Later blocks reuse or stop the same rain sprite.
									if (! rainSprite.IsGeneratingRain)
									{
										rainSprite.effect_rain_angle = 1.6110731f;
										rainSprite.effect_rain_color = Color.LightBlue;
										rainSprite.effect_rain_drop_length = 10;
										rainSprite.effect_rain_drop_thickness = 2;
										rainSprite.effect_rain_frequency = 80;
										rainSprite.effect_rain_speed = 400f;
										rainSprite.Start();
									}
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 28.0f)
								{
									background_mountains.IsActive = true;
								}
								
								// The 40 s block turns on one jetpack girl and the 52 s block
								// turns her off, so she appears only between those times.
								if (mediaPlayerTimeSpan.TotalSeconds > 40.0f)
								{
									effect_girl_jetpack = true;
									effect_girl_jetpack_count = 1;
								}
								
								// At 50 s the second close-up begins with tilting allowed, along
								// with yellow lasers and spotlights. Heavy diagonal rain starts if
								// no rain is falling.
								if (mediaPlayerTimeSpan.TotalSeconds > 50.0f)
								{
									background_mountains.IsActive = false;
									
									background_sky.Color = Color.White;
									
									difficulty_obstacles_enabled = false;

									difficulty_obstacle_distance_x = 1800;
									
									effect_f14_closeup = true;
									
									f14CloseupSprite.CanTilt = true;
									
									effect_lasershow = true;
									effect_lasershow_color = Color.Yellow;
									
									if (! rainSprite.IsGeneratingRain)
									{
										// The negative angle of 45 degrees, in radians, slants
										// this rain the other way from the other rain set-ups.
										rainSprite.effect_rain_angle = -(PI / 180 * 45);
										rainSprite.effect_rain_color = Color.DarkBlue;
										rainSprite.effect_rain_drop_length = 20;
										rainSprite.effect_rain_drop_thickness = 2;
										rainSprite.effect_rain_frequency = 120;
										rainSprite.effect_rain_speed = 1000;
										rainSprite.Start();
									}
									
									effect_spotlights = true;
									effect_spotlights_color = Color.White;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_TREX;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 52.0f)
								{
									effect_girl_jetpack = false;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 60.0f)
								{
									background_sky.Color = Color.Gray;
									
									effect_lightning = true;
								}
								
								// cease close-up
								if (mediaPlayerTimeSpan.TotalSeconds > 94.0f)
								{
									effect_f14_closeup = false;
									
									effect_lightning = false;
									
									effect_lasershow = false;
									
									effect_lasershow_alt = false;
									
									effect_spotlights = false;
									
									background_sky.Color = Color.White;
									
									playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
								}
								
								// From 100 s obstacles and mountains return, the world slows to
								// −600 and rain is stopped.
								if (mediaPlayerTimeSpan.TotalSeconds > 100.0f)
								{
									background_mountains.IsActive = true;
									
									difficulty_obstacles_enabled = true;
									
									difficulty_world_speed_x = -600;
									
									if (rainSprite.IsGeneratingRain)
									{
										rainSprite.Stop();
									}
								}
								
								// begin close-up
								if (mediaPlayerTimeSpan.TotalSeconds > 110.0f)
								{
									effect_f14_closeup = true;
									
									f14CloseupSprite.CanTilt = false;
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 115.0f)
								{
									background_mountains.IsActive = false;
									
									background_sky.Color = Color.SkyBlue;
									
									difficulty_obstacles_enabled = false;
								}
								
								// From 121 s the girl tries to ride the F14. If neither the
								// piggyback sprite nor the girl is dead, the piggyback sprite
								// mirrors the girl once IsPiggyback is true. Until then Jump is
								// requested on every frame.
								if (mediaPlayerTimeSpan.TotalSeconds > 121.0f)
								{
									difficulty_world_speed_x = -1000;
									
									// girl piggies back off the pigeon
									if (! rocketGirlPiggybackSprite.IsDead && ! girl.IsDead)
									{
										if (f14CloseupSprite.IsPiggyback)
										{
											// The piggyback sprite copies scale, position,
											// rotation and frame from the hidden girl, so it
											// stands in for her without a visible jump.
											rocketGirlPiggybackSprite.IsActive = true;
											
											rocketGirlPiggybackSprite.Scale = girl.Scale;
											
											girl.Visible = false;

											rocketGirlPiggybackSprite.Position = girl.Position;
											
											rocketGirlPiggybackSprite.Rotation = girl.Rotation;
											
											rocketGirlPiggybackSprite.FrameIndex = girl.FrameIndex;
										}
										else
										{
											f14CloseupSprite.Jump();
										}
									}
									else
									{
										// If either one is dead, the girl is shown again so her
										// death animation can be seen.
										girl.Visible = true;
									}
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 123.0f)
								{
									effect_lightning = true;
									
									effect_lasershow = true;
									
									effect_lasershow_alt = true;
									effect_lasershow_alt_color = Color.Purple;
									
									effect_spotlights = true;
								}
								
								// From 135 s obstacles and one jetpack girl return. The rain
								// restarts with whatever settings it last had, since no parameters
								// are set here. The 150 s block raises the jetpack limit to two.
								if (mediaPlayerTimeSpan.TotalSeconds > 135.0f)
								{
									background_mountains.IsActive = true;
									
									difficulty_obstacles_enabled = true;
									
									effect_girl_jetpack = true;
									effect_girl_jetpack_count = 1;
									
									if (! rainSprite.IsGeneratingRain)
									{
										rainSprite.Start();
									}
								}
								
								if (mediaPlayerTimeSpan.TotalSeconds > 150.0f)
								{
									effect_girl_jetpack_count = 2;
								}
								
								// Level 3 ends at 180 s. The LevelComplete case below handles what
								// follows it.
								if (mediaPlayerTimeSpan.TotalSeconds > 180.0f)
								{
									ResetLevel();
									
									gameMode = GameModeType.LevelComplete;
								}
					
								break;
						}
						
						// Second pass per level. It reads the flags the script just set and spawns
						// or retires that level's own decorations and enemies.
						switch(level)
						{
							case 1:
							
								// F14s spawn in the right half of the screen at scale 0.1 and
								// grow. They drift left at half world speed: with −800 that is
								// −400.
								if (effect_f14_flying_outward)
								{
									if (Randomizer.OneIn(120))
									{
										var f14Sprite = (F14Sprite)nextSpriteFromArray(f14Sprites);
										
										if (f14Sprite != null)
										{
											f14Sprite.MinDepth = DEPTH_FOREGROUND;
											f14Sprite.MaxDepth = DEPTH_BACKGROUND_MID;
											f14Sprite.Enabled = true;
											
											f14Sprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, 1920), ScreenDimensions.MidY + Randomizer.NextFloat(-144, 360));
											f14Sprite.Scale = 0.1f;
											
											f14Sprite.ScaleVelocity = 0.5f;
											
											f14Sprite.Velocity = new Vector2(difficulty_world_speed_x / 2, 0);
											
											f14Sprite.Visible = true;
										}
									}
								}
								
								// The pool is scanned every frame. Disabled sprites may be spawned
								// while the flag is on. Enabled sprites are turned to match their
								// motion and retired once they pass x −50 or drop below the
								// screen.
								if (spritesGirlFloating != null)
								{
									foreach (AnimatedSprite sprite in spritesGirlFloating)
									{
										if (! sprite.Enabled)
										{
											if (effect_girl_floating)
											{
												if (Randomizer.OneIn(60))
												{
													sprite.Enabled = true;
													
													sprite.FrameIndex = Randomizer.NextFloat(0, 14);
													
													sprite.Position = new Vector2(ScreenDimensions.Width + sprite.Width / 2, Randomizer.NextFloat(0, ScreenDimensions.Height));
													
													// Horizontal speed falls between 1.25 and 1.1 times
													// world speed. With −800 that is −1000 to −880
													// before scaling by size.
													sprite.Velocity = new Vector2(Randomizer.NextFloat(difficulty_world_speed_x * 1.25f, difficulty_world_speed_x * 1.1f), Randomizer.NextFloat(-10, 10));
													
													sprite.Visible = true;
													
													// Half the spawns go to the foreground, larger at
													// scale 1–2. The rest go to the rear background,
													// smaller at 0.4–0.6.
													if (Randomizer.CoinFlip())
													{
														sprite.Depth = DEPTH_FOREGROUND;
														sprite.Scale = Randomizer.NextFloat(1.0f, 2.0f);
														
														sprite.Velocity *= sprite.Scale;
													}
													else
													{
														sprite.Depth = DEPTH_BACKGROUND_REAR;
														sprite.Scale = Randomizer.NextFloat(0.4f, 0.6f);
													}
													
													// Velocity is multiplied by Scale, so larger sprites
													// move faster.
													sprite.Velocity *= sprite.Scale;
												}
											}
										}
										else
										{
											// The angle of motion minus a half turn. A sprite
											// moving straight left has atan2 = PI, which gives 0,
											// so it is drawn unrotated.
											sprite.Rotation = (float)Math.Atan2(sprite.Velocity.Y, sprite.Velocity.X) - PI;
											
											if (sprite.Position.X < -50 || sprite.Position.Y > ScreenDimensions.Height + 50)
											{
												sprite.Enabled = false;
												sprite.Visible = false;
											}
										}
									}
								}
								
								if (spriteGirlSitting != null)
								{
									if (! spriteGirlSitting.Enabled)
									{
										// The sitting girl needs an enabled floor proxy with its Y
										// on screen. She is placed on the floor line: proxy Y
										// minus half her height plus 10. She then scrolls with the
										// world.
										if (effect_girl_sitting && wallProxyBottom.Enabled && wallProxyBottom.Position.Y < ScreenDimensions.Height && Randomizer.OneIn(60))
										{
											spriteGirlSitting.Enabled = true;
											
											spriteGirlSitting.FrameIndex = Randomizer.Instance.Next(15);
											
											spriteGirlSitting.FrameIndexVelocity = 0;
											
											spriteGirlSitting.Position = new Vector2(ScreenDimensions.Width + spriteGirlSitting.Width / 2, wallProxyBottom.Position.Y - spriteGirlSitting.Height / 2 + 10);
											
											spriteGirlSitting.Velocity = new Vector2(difficulty_world_speed_x, difficulty_world_speed_y);
											
											spriteGirlSitting.Visible = true;
										}
									}
									else
									{
										// A zero frame velocity means she has not started
										// animating yet. A random delay then gives her a nonzero
										// animation speed once, and this check stops that from
										// being repeated.
										if (spriteGirlSitting.FrameIndexVelocity == 0 && Randomizer.OneIn(60))
										{
											spriteGirlSitting.FrameIndexVelocity = Randomizer.NextFloat(0.14285715f, 0.33333334f);
										}
										
										// Retired once she has moved fully past the left edge, by
										// half her width.
										if (spriteGirlSitting.Position.X < - spriteGirlSitting.Width / 2)
										{
											spriteGirlSitting.Enabled = false;
											spriteGirlSitting.Visible = false;
										}
									}
								}

								if (spritesGirlUplift != null)
								{
									foreach (AnimatedSprite sprite in spritesGirlUplift)
									{
										if (! sprite.Enabled)
										{
											// Either uplift direction enables spawning. The
											// direction itself is applied after the common set-up
											// below.
											if (effect_girl_uplift_leftward || effect_girl_uplift_rightward)
											{
												if (Randomizer.OneIn(120))
												{
													// Constant downward acceleration of 200 makes each
													// uplift girl rise, slow down and fall back in an
													// arc.
													sprite.Acceleration = new Vector2(0, 200);
													
													sprite.Enabled = true;
													
													// The start frame is picked from the first half of
													// the animation range.
													sprite.FrameIndex = Randomizer.Instance.Next(sprite.MaxFrameIndex / 2);

													sprite.FrameIndexVelocity = Randomizer.NextFloat(0.125f, 0.5f);
													
													// X is chosen between MidX and the width minus world
													// speed. With a width of 1920 and world speed −800
													// that reaches 2720, so some start off the right
													// edge. Y starts half a sprite height below the
													// floor line.
													sprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, ScreenDimensions.Width - difficulty_world_speed_x),
																					wallProxyBottom.Position.Y + sprite.Height / 2);
													
													// Vertical speed is random between world y minus
													// 800 and world y minus 200.
													// That is upward when world y is 0.
													sprite.Velocity = new Vector2(Randomizer.NextFloat(-800f, -200f), Randomizer.NextFloat(difficulty_world_speed_y - 800f, difficulty_world_speed_y - 200f));
													
													sprite.Visible = true;
													
													if (Randomizer.CoinFlip())
													{
														sprite.Depth = DEPTH_FOREGROUND;
														sprite.Scale = Randomizer.NextFloat(1f, 2f);
													}
													else
													{
														sprite.Depth = DEPTH_BACKGROUND_REAR;
														sprite.Scale = Randomizer.NextFloat(0.4f, 0.8f);
													}
													
													// The size-scaled velocity makes foreground girls
													// rise and travel faster than rear ones.
													sprite.Velocity *= sprite.Scale;
													
													// The leftward variant mirrors the sprite, starts
													// 640 px further left and reverses its horizontal
													// velocity at half strength. Example: vx −400
													// becomes +200.
													if (effect_girl_uplift_leftward)
													{
														sprite.FlipHorizontally = true;
														sprite.Position -= new Vector2(640, 0);
														sprite.Velocity = new Vector2(sprite.Velocity.X * -0.5f, sprite.Velocity.Y);
													}
													else
													{
														sprite.FlipHorizontally = false;
													}
												}
											}
										}
										else
										{
											// Flipped sprites use the raw motion angle. Unflipped
											// ones subtract PI, the same rule as the floating
											// girls.
											if (! sprite.FlipHorizontally)
											{
												sprite.Rotation = (float)Math.Atan2(sprite.Velocity.Y, sprite.Velocity.X) - PI;
											}
											else
											{
												sprite.Rotation = (float)Math.Atan2(sprite.Velocity.Y, sprite.Velocity.X);
											}
											
											// A sprite is culled only past the edge it is heading
											// toward. A sprite still moving right from the left
											// side of the screen is kept.
											if ((sprite.Position.X < -sprite.Width / 2 && sprite.Velocity.X < 0) || (sprite.Position.X > ScreenDimensions.Width + sprite.Width / 2 && sprite.Velocity.X > 0))
											{
												sprite.Enabled = false;
												sprite.Visible = false;
											}
										}
									}
								}
								
								if (locusts != null)
								{
									if (effect_locusts)
									{
										// Three locusts per frame are taken while the swarm is on,
										// so a limited pool fills quickly. After that
										// nextSpriteFromArray yields null and the spawn is
										// skipped.
										for (var i = 0; i < 3; ++i)
										{
											var locust = (AnimatedSprite)nextSpriteFromArray(locusts);
											
											if (locust != null)
											{
												locust.Color = effect_locusts_color;
												
												locust.Enabled = true;
												
												// The spawn height spans the screen's height.
												locust.Position = new Vector2(ScreenDimensions.Width + locust.Width / 2, Randomizer.NextFloat(0, ScreenDimensions.Height));
												
												locust.Scale = Randomizer.NextFloat(0.5f, 1.0f);
												
												locust.Acceleration = new Vector2(0, Randomizer.NextFloat(-10, 10));
												
												// Horizontal speed is twice world speed times size.
												// With −800 and scale 0.75 that is −1200, so smaller
												// locusts lag behind.
												locust.Velocity = new Vector2(difficulty_world_speed_x * 2 * locust.Scale, Randomizer.NextFloat(-20, 20));
												
												locust.Visible = true;
											}
										}
									}

									foreach (AnimatedSprite locust in locusts)
									{
										if (locust.Enabled)
										{
											// A random frame of 0 or 1 every frame makes the wings
											// flicker. Locusts past the left edge are retired.
											locust.FrameIndex = Randomizer.Instance.Next(0, 2);
											
											if (locust.Position.X < -locust.Width / 2)
											{
												locust.Enabled = false;
												locust.Visible = false;
											}
										}
									}
								}
								
								if (effect_pole_dancers_far)
								{
									if (Randomizer.OneIn(120))
									{
										var poleDancer = nextSpriteFromArray(poleDancers);
										
										if (poleDancer != null)
										{
											poleDancer.Depth = DEPTH_ENEMIES;
											
											poleDancer.Enabled = true;
											
											poleDancer.FlipHorizontally = Randomizer.CoinFlip();
											
											// Far dancers stand 128 px above the floor proxy line
											// at half scale and scroll at world speed.
											poleDancer.Position = new Vector2(ScreenDimensions.Width + 128, wallProxyBottom.Position.Y) - new Vector2(0, 128);
											
											poleDancer.Scale = 0.5f;
											
											poleDancer.Velocity = new Vector2(difficulty_world_speed_x, difficulty_world_speed_y);
											
											poleDancer.Visible = true;
										}
									}
								}
								
								if (effect_pole_dancers_foreground)
								{
									if (Randomizer.OneIn(90))
									{
										var poleDancer = nextSpriteFromArray(poleDancers);
										
										if (poleDancer != null)
										{
											poleDancer.Enabled = true;
											
											poleDancer.FlipHorizontally = Randomizer.CoinFlip();
											
											poleDancer.Rotation = Randomizer.NextFloat(-0.1f, 0.1f);
											
											poleDancer.Scale = Randomizer.NextFloat(1.2f, 2.6f);
											
											poleDancer.Position = new Vector2(ScreenDimensions.Width + poleDancer.Width / 2, Randomizer.NextFloat(0, ScreenDimensions.Height));
											
											// Foreground speed is world speed times (scale + 0.2).
											// At scale 2, 2.2 × −800 = −1760, so bigger dancers
											// pass faster for a parallax effect.
											poleDancer.Velocity = new Vector2(difficulty_world_speed_x, difficulty_world_speed_y) * (poleDancer.Scale + 0.2f);
											
											// Depth is lowered by a tiny scale-dependent amount,
											// so dancers of different sizes get distinct depths
											// ordered by scale.
											poleDancer.Depth = DEPTH_FOREGROUND - poleDancer.Scale * 0.0001f;
											
											poleDancer.Visible = true;
										}
									}
								}
								
								if (effect_policecars)
								{
									// While police cars are on, one pooled car is fetched and
									// Reset on every frame. A red screen flash fades out on each
									// beat.
									var policecar = (PoliceCarSprite)nextSpriteFromArray(policeCarSprites);
									
									if (policecar != null)
									{
										policecar.Reset();
									}
									
									if (doBeat)
									{
										screenFader.Color = Color.Red;
										screenFader.FadeOut(Randomizer.NextFloat(0.1f, 0.2f));
									}
								}
								else
								{
									// When the flag is off, every enabled car is asked to Exit.
									// The cars carry out their own departure.
									if (policeCarSprites != null)
									{
										foreach (PoliceCarSprite policecar in policeCarSprites)
										{
											if (policecar.Enabled)
											{
												policecar.Exit();
											}
										}
									}
								}
								
								// Visualization data is read every frame, even while the bars are
								// hidden.
								var equalizerData = new VisualizationData();
								
								MediaPlayer.GetVisualizationData(equalizerData);
								
								if (effect_equalizer_visible)
								{
									for (var i = 0; i < equalizerBars.Count; ++i)
									{
										// Bar height is frequency × effect_equalizer_height × 2.
										// Example: 0.25 × 1080 × 2 = 540. Index i reads
										// Frequencies directly, so the bar count must not exceed
										// that array's length.
										equalizerBars[i].ScaleY = equalizerData.Frequencies[i] * effect_equalizer_height * 2.0f;
										
										equalizerBars[i].Enabled = true;
										
										equalizerBars[i].Visible = true;
									}
								}
								else
								{
									// Hidden bars are flattened and disabled, so no stale heights
									// remain when the bars are shown again.
									for (var i = 0; i < equalizerBars.Count; ++i)
									{
										equalizerBars[i].ScaleY = 0;
										
										equalizerBars[i].Enabled = false;
										
										equalizerBars[i].Visible = false;
									}
								}
								
								if (! effect_equalizer_rainbow)
								{
									for (var i = 0; i < equalizerBars.Count; ++i)
									{
										// Colour times a float scales every channel, alpha
										// included, and saturates. A bar at ScaleY 0 is fully
										// transparent, and any bar of 0.5 or more shows the full
										// colour.
										equalizerBars[i].Color = effect_equalizer_color * equalizerBars[i].ScaleY * 2.0f;
										
										equalizerBars[i].Rotation = 0;
									}
								}
								else
								{
									for (var i = 0; i < equalizerBars.Count; ++i)
									{
										// In rainbow mode each bar picks one of the two colours at
										// random every frame.
										equalizerBars[i].Color = Randomizer.CoinFlip() ? effect_equalizer_color : effect_equalizer_alt_color;
									}
								}
								
								break;
							case 2:
								// The first time the foreground shooter is allowed, it appears at
								// a fixed point. After that it reappears at random spots while it
								// is not enabled.
								if (effect_foreground_shooter && ! foregroundShooterSprite.Enabled)
								{
									if (! didShowFirstForegroundShooter)
									{
										didShowFirstForegroundShooter = true;
										
										foregroundShooterSprite.Show(new Vector2(ScreenDimensions.MidX, 570));
									}
									
									if (Randomizer.OneIn(300))
									{
										foregroundShooterSprite.Show(new Vector2(ScreenDimensions.MidX + Randomizer.NextFloat(-300, 300), ScreenDimensions.Height + Randomizer.NextFloat(-300, 0)));
									}
								}
								
								// It fires only while the T-rex is enabled, because its shots aim
								// at trex.HeadPosition. Fire happens on beats and half-beats.
								if (effect_foreground_shooter && trex.Enabled && foregroundShooterSprite.Enabled && foregroundShooterSprite.IsFiring)
								{
									if (doBeat2)
									{
										// 2 bullet lines
										var sprite = nextSpriteFromArray(foregroundShooterShots);
										
										if (sprite != null)
										{
											sprite.Enabled = true;
											
											// The muzzle offset (−76, −101) is scaled with the
											// shooter, so shots leave from the same spot on the
											// sprite at any size.
											sprite.Position = foregroundShooterSprite.Position + new Vector2(-76, -101) * foregroundShooterSprite.Scale;
											
											sprite.RotationVelocity = Randomizer.NextFloat(-1, 1);
											
											sprite.Scale = foregroundShooterSprite.Scale;
											
											// Velocity and shrink rate are both divided by 3. The
											// shot therefore covers its path to a point 200 px
											// right of the T-rex head in the same span in which
											// its scale falls to zero.
											sprite.ScaleVelocity = -sprite.Scale / 3;
											
											sprite.Velocity = (trex.HeadPosition + new Vector2(200f, 0) - sprite.Position) / 3;
											
											sprite.Visible = true;
										}
										
										sprite = nextSpriteFromArray(foregroundShooterShots);
										
										if (sprite != null)
										{
											sprite.Enabled = true;
											
											sprite.Position = foregroundShooterSprite.Position + new Vector2(-76, -101) * foregroundShooterSprite.Scale;
											
											sprite.RotationVelocity = Randomizer.NextFloat(-1, 1);
											
											// The second sprite is a stationary muzzle flash at
											// five times scale, shrinking to zero four times
											// faster. It comes with the laser sound and a
											// light-green screen flash.
											sprite.Scale = foregroundShooterSprite.Scale * 5;
											
											sprite.ScaleVelocity = -sprite.Scale / 0.25f;
											
											sprite.Velocity = Vector2.Zero;
											
											sprite.Visible = true;
											
											soundEffectLaser.Play(0.3f, Randomizer.NextFloat(-0.5f, 0.5f), 0);
											
											screenFader.Color = Color.LightGreen;
											
											screenFader.FadeOut(Randomizer.NextFloat(0.1f, 0.2f));
										}
									}
								}
								
								if (effect_giant_flies)
								{
									// Giant flies spawn on a random chance, but only while fewer
									// than effect_giant_flies_max are visible.
									if (Randomizer.OneIn(60) && numVisibleSpritesInArray(giantFlySprites) < effect_giant_flies_max)
									{
										var giantFlySprite = (GiantFlySprite)nextSpriteFromArray(giantFlySprites);
										
										if (giantFlySprite != null)
										{
											giantFlySprite.Reset();
										}
									}
								}
								else
								{
									// When the flag goes off, enabled flies are told to Exit.
									if (giantFlySprites != null)
									{
										foreach (GiantFlySprite giantFlySprite in giantFlySprites)
										{
											if (giantFlySprite.Enabled)
											{
												giantFlySprite.Exit();
											}
										}
									}
								}
								
								// Same capped spawning for flies carrying girls. The script raises
								// this cap from 1 to 2 and then 5.
								if (effect_giant_flies_with_girls && Randomizer.OneIn(60) && numVisibleSpritesInArray(giantFliesWithGirls) < effect_giant_flies_with_girls_max)
								{
									var giantFlyWithGirl = (GiantFlyWithGirl)nextSpriteFromArray(giantFliesWithGirls);
									
									if (giantFlyWithGirl != null)
									{
										giantFlyWithGirl.Show();
									}
								}
								
								if (effect_girl_swinging && enemySwingingSprites != null)
								{
									if (Randomizer.OneIn(120))
									{
										var enemySwingingSprite = (EnemySwingingSprite)nextSpriteFromArray(enemySwingingSprites);
										
										if (enemySwingingSprite != null)
										{
											// Depth is set from the random scale before Show, the
											// same scale-ordered depth rule as the pole dancers.
											enemySwingingSprite.Scale = Randomizer.NextFloat(1.0f, 2.0f);
											
											enemySwingingSprite.Depth = DEPTH_FOREGROUND - enemySwingingSprite.Scale * 0.0001f;
											
											// Swinging enemies drop in from above the top edge,
											// within 720 px either side of screen middle.
											enemySwingingSprite.Show(new Vector2(ScreenDimensions.MidX + Randomizer.NextFloat(-720, 720), 0 - Randomizer.NextFloat(0, 200)));
										}
									}
								}
								
								if (effect_pteranodons)
								{
									// Pteranodon spawns are tried far more often than other
									// spawns. How many fly at once is limited only by the pool.
									if (Randomizer.OneIn(8))
									{
										var pteranodon = (Pteranodon)nextSpriteFromArray(pteranodons);
										
										if (pteranodon != null)
										{
											pteranodon.Enabled = true;
											
											pteranodon.Acceleration = new Vector2(0, Randomizer.NextFloat(-20, 20));
											
											pteranodon.Velocity = new Vector2(Randomizer.NextFloat(difficulty_world_speed_x * 1.25f, difficulty_world_speed_x * 1.1f), Randomizer.NextFloat(-100, 100));
											
											pteranodon.Visible = true;
											
											if (Randomizer.CoinFlip())
											{
												pteranodon.Depth = DEPTH_FOREGROUND;
												pteranodon.Scale = Randomizer.NextFloat(1.5f, 3.0f);
											}
											else
											{
												pteranodon.Depth = DEPTH_BACKGROUND_REAR;
												pteranodon.Scale = Randomizer.NextFloat(0.4f, 0.8f);
											}
											
											// Acceleration and velocity are scaled by Scale / 1.5.
											// Scale 3 doubles them and scale 0.6 gives 0.4 times,
											// so nearer ones move faster.
											pteranodon.Acceleration *= pteranodon.Scale / 1.5f;
											
											pteranodon.Velocity *= pteranodon.Scale / 1.5f;
											
											pteranodon.Position = new Vector2(ScreenDimensions.Width + pteranodon.Width, Randomizer.NextFloat(0, ScreenDimensions.Height));
										}
									}
								}
								
								if (effect_stegosaurus)
								{
									if (Randomizer.OneIn(60))
									{
										var stegosaurusSprite = (StegosaurusSprite)nextSpriteFromArray(stegosaurusSprites);
										
										if (stegosaurusSprite != null)
										{
											stegosaurusSprite.Enabled = true;
											
											stegosaurusSprite.FrameIndex = 0;
											
											// A new stegosaurus starts just right of the screen at
											// the floor height of column 0, taken from the rock
											// profile built on the previous frame.
											stegosaurusSprite.Position = new Vector2(ScreenDimensions.Width + stegosaurusSprite.Width / 2, rocksMaxY[0]);
											
											stegosaurusSprite.Scale = Randomizer.NextFloat(1.0f, 2.0f);
											
											stegosaurusSprite.Depth = DEPTH_STEGOSAURUS - stegosaurusSprite.Scale * 0.0001f;
											
											stegosaurusSprite.Velocity = new Vector2(Randomizer.NextFloat(-300, -150) * stegosaurusSprite.Scale, 0) * stegosaurusSprite.Scale;
											
											stegosaurusSprite.Visible = true;
											
											// Animation speed grows with size.
											stegosaurusSprite.FrameIndexVelocity = 1f * stegosaurusSprite.Scale;
										}
									}
								}
								
								if (stegosaurusSprites != null)
								{
									foreach (Sprite stegosaurusSprite in stegosaurusSprites)
									{
										if (stegosaurusSprite.Enabled)
										{
											// Each stegosaurus follows the floor profile under its
											// own column, clamped to the screen: floor Y − 200 +
											// scale × 50. Example: floor at 900 and scale 2 gives
											// 800.
											stegosaurusSprite.Position = new Vector2(stegosaurusSprite.Position.X, rocksMaxY[(int)MathHelper.Clamp(stegosaurusSprite.Position.X, 0, ScreenDimensions.Width - 1)] - 200 + stegosaurusSprite.Scale * 50);
										}
									}
								}
								
								break;
							case 3:
								// Level 3's F14 close-up is shown while the flag is on. It fires
								// at the player, sets where the player is anchored and drops
								// obstacles from its missile point.
								if (effect_f14_closeup)
								{
									if (! f14CloseupSprite.Enabled)
									{
										f14CloseupSprite.Show();
									}
									
									if (f14CloseupSprite.Enabled)
									{
										if (f14CloseupSprite.IsFiringThisFrame)
										{
											// It fires only when the gun is left of the player or
											// the mode is TowardCamera. IsFiringThisFrame is
											// cleared so each firing request yields one shot.
											if (f14CloseupSprite.GunPosition.X < player.Position.X || f14CloseupSprite.FiringMode == F14CloseupSprite.F14CloseupSpriteFiringMode.TowardCamera)
											{
												f14CloseupSprite.IsFiringThisFrame = false;
												
												var f14CloseupSpriteShot = (AnimatedSprite)nextSpriteFromArray(enemies);
												
												if (f14CloseupSpriteShot != null)
												{
													f14CloseupSpriteShot.Reset();
													
													f14CloseupSpriteShot.Color = Color.Yellow;
													
													f14CloseupSpriteShot.FadeOut(TimeSpan.FromSeconds(3));
													
													f14CloseupSpriteShot.FrameIndex = 4;
													
													f14CloseupSpriteShot.IsBumper = true;
													
													f14CloseupSpriteShot.Position = f14CloseupSprite.GunPosition;
													
													f14CloseupSpriteShot.RotationVelocity = 1.5f;
													
													switch(f14CloseupSprite.FiringMode)
													{
														case F14CloseupSprite.F14CloseupSpriteFiringMode.Forward:
															
															f14CloseupSpriteShot.Scale = 1;
															
															f14CloseupSpriteShot.Velocity = player.Position - f14CloseupSpriteShot.Position;
															// Forward shots fly straight at the player, with the
															// offset rescaled to a speed of 1600.
															f14CloseupSpriteShot.Velocity = f14CloseupSpriteShot.Velocity * (1600 / f14CloseupSpriteShot.Velocity.Length());
															
															break;
														case F14CloseupSprite.F14CloseupSpriteFiringMode.TowardCamera:
															
															f14CloseupSpriteShot.ShouldDisableAutomatically = true;
															
															f14CloseupSpriteShot.Scale = f14CloseupSprite.Scale;
															f14CloseupSpriteShot.ScaleMax = 2.0f;
															f14CloseupSpriteShot.ScaleVelocity = 2.0f;
															
															f14CloseupSpriteShot.Velocity = player.Position - f14CloseupSpriteShot.Position;
															// TowardCamera shots use the raw offset times
															// ScaleVelocity (2), so speed grows with distance:
															// 300 px away gives 600. They also grow up to scale
															// 2 and disable themselves.
															f14CloseupSpriteShot.Velocity *= f14CloseupSpriteShot.ScaleVelocity;
															
															break;
													}
												}
											}
										}
									
										// While the F14 chases, the player's spring target moves
										// to the T-rex base X. Otherwise it goes back to the
										// default.
										if (f14CloseupSprite.IsChasing)
										{
											playerPositionBaseX = PLAYER_POSITION_BASE_X_TREX;
										}
										else
										{
											playerPositionBaseX = PLAYER_POSITION_BASE_X_DEFAULT;
										}
										
										if (f14CloseupSprite.IsGeneratingObstacles)
										{
											// While the F14 makes obstacles, the general obstacle
											// spawner is switched off so both do not feed the same
											// distance counter.
											difficulty_obstacles_enabled = false;
											
											// Distance scrolled this frame is −world speed ×
											// seconds. Example: 800 × 1/60 ≈ 13.3 px.
											difficulty_obstacle_distance_since_previous += -difficulty_world_speed_x * (float)gameTime.ElapsedGameTime.TotalSeconds;
											
											// An obstacle drops once enough distance has scrolled
											// and the girl is more than 300 px from the F14
											// horizontally. The counter is reset only when a
											// pooled sprite was available.
											if (difficulty_obstacle_distance_since_previous > difficulty_obstacle_distance_x && MathHelper.Distance(girl.Position.X, f14CloseupSprite.Position.X) > 300)
											{
												var enemySprite = (AnimatedSprite)nextSpriteFromArray(enemies);
												
												if (enemySprite != null)
												{
													difficulty_obstacle_distance_since_previous = 0;
													
													enemySprite.Color = Color.Black;
													enemySprite.Depth = DEPTH_ENEMIES + Randomizer.NextFloat(-0.09f, 0.09f);
													enemySprite.FrameIndex = 0;
													enemySprite.IsBumper = false;
													enemySprite.IsDestructible = false;
													enemySprite.Position = f14CloseupSprite.MissilePosition;
													enemySprite.Rotation = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
													enemySprite.RotationVelocity = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
													enemySprite.Scale = 0.35f;
													enemySprite.ScaleMin = enemySprite.Scale;
													enemySprite.ScaleMax = float.PositiveInfinity;
													enemySprite.Velocity = new Vector2((float)Math.Cos(f14CloseupSprite.Rotation), (float)Math.Sin(f14CloseupSprite.Rotation));
													enemySprite.Velocity = enemySprite.Velocity * (500 / enemySprite.Velocity.Length());
													enemySprite.Velocity = new Vector2(enemySprite.Velocity.X, MathHelper.Clamp(enemySprite.Velocity.Y, -100, 100));
													// Direction comes from the F14's rotation. It is
													// scaled to 500, the vertical part is clamped to
													// ±100, and it is rescaled to 500. Example at 45°:
													// (354, 354) becomes (354, 100), length 368, then
													// about (481, 136).
													enemySprite.Velocity = enemySprite.Velocity * (500 / enemySprite.Velocity.Length());
												}
											}
										}
										else
										{
											// Normal obstacles come back only once the girl is
											// left of screen middle.
											if (girl.Position.X < ScreenDimensions.MidX)
											{
												difficulty_obstacles_enabled = true;
											}
										}
									}
								}
								else
								{
									// When the flag is off, a visible F14 is sent away through
									// Exit.
									if (f14CloseupSprite != null && f14CloseupSprite.Enabled)
									{
										f14CloseupSprite.Exit();
									}
								}
								
								if (effect_girl_jetpack)
								{
									if (Randomizer.OneIn(120))
									{
										// Jetpack girls are capped by effect_girl_jetpack_count,
										// which the script sets to 1 and later to 2.
										if (numVisibleSpritesInArray(jetpackGirlSprites) < effect_girl_jetpack_count)
										{
											var jetpackGirlSprite = (JetpackGirlSprite)nextSpriteFromArray(jetpackGirlSprites);
								
											if (jetpackGirlSprite != null)
											{
												jetpackGirlSprite.Show();
											}
										}
									}
								}
								else
								{
									if (jetpackGirlSprites != null)
									{
										foreach (JetpackGirlSprite jetpackGirlSprite in jetpackGirlSprites)
										{
											// When the flag is off, every active jetpack girl is
											// asked to Exit.
											if (jetpackGirlSprite.IsActive)
											{
												jetpackGirlSprite.Exit();
											}
										}
									}
								}
								
								if (backgroundBuildingsSprite != null)
								{
									// The building backdrop is given the current world speed so it
									// scrolls with the level.
									backgroundBuildingsSprite.WorldSpeedX = difficulty_world_speed_x;
								}
								
								break;
						}
						
						// update common services
						
						// sprites
						foreach (AnimatedSprite sprite in enemies)
						{
							// Runs for every level. Frame 4 enemies are shots, and frame 0 enemies
							// are obstacles.
							if (sprite.Enabled)
							{
								// shrapnel
								if (sprite.FrameIndex == 4 && sprite.Visible && tickCounter % 2 == 0)
								{
									var shrapnel = nextSpriteFromArray(shrapnels);
									
									if (shrapnel != null)
									{
										shrapnel.Color = sprite.Color;
										
										// Shrapnel starts within a third of the shot's height
										// above or below its centre.
										shrapnel.Position = sprite.Position + new Vector2(0, Randomizer.NextFloat(-sprite.Height / 3, sprite.Height / 3));
										
										shrapnel.Scale = Randomizer.NextFloat(2.25f, 7.5f);
										
										// One random divisor from 2 to 4 sets both the fade and
										// the slowdown. AlphaVelocity is −Alpha / divisor, so with
										// 3 the fragment fades from its alpha to zero in 3 time
										// units, and the launch velocity is cut to a third.
										var alphaVelocityDivisor = Randomizer.NextFloat(2.0f, 4.0f);
										
										shrapnel.Acceleration = new Vector2(Randomizer.NextFloat(-100, -10), 0);
										
										shrapnel.AlphaVelocity = -shrapnel.Alpha / alphaVelocityDivisor;
										
										// Velocity is the shot's own plus 300 backward, plus the
										// vertical offset from the shot's centre, so fragments fan
										// out from the middle.
										shrapnel.Velocity = sprite.Velocity + new Vector2(-300, shrapnel.Position.Y - sprite.Position.Y);
										
										shrapnel.Velocity /= alphaVelocityDivisor;
									}
								}
								
								// Frame-0 enemies (obstacles) pulse on the beat by switching
								// between two scales.
								if (sprite.FrameIndex == 0)
								{
									if (doBeat)
									{
										sprite.Scale = 0.4f;
									}
									else
									{
										sprite.Scale = 0.3f;
									}
								}
							}
						}
						
						// Enemy rockets enter from the left edge at scale 3 and aim for screen
						// centre with target scale 1. The script sets the limits
						// effect_enemy_rocket_minscale and maxscale.
						if (effect_enemy_rocket)
						{
							if (Randomizer.OneIn(120))
							{
								var sprite = (EnemyRocketSprite)nextSpriteFromArray(enemyRocketSprites);
								
								if (sprite != null)
								{
									sprite.Enabled = true;
									
									sprite.Scale = 3;
									
									sprite.ShouldExit = false;
									
									sprite.Position = new Vector2(-sprite.Width / 2, Randomizer.NextFloat(0, ScreenDimensions.Height));
									
									sprite.TargetPosition = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
									
									sprite.TargetScale = 1;
									sprite.TargetScaleMin = effect_enemy_rocket_minscale;
									sprite.TargetScaleMax = effect_enemy_rocket_maxscale;
									
									sprite.Visible = true;
								}
							}
							
							foreach (Sprite sprite in enemyRocketSprites)
							{
								if (sprite.Enabled)
								{
									// Each enabled rocket emits one exhaust puff per frame, as
									// long as the puff pool has a free sprite.
									var puff = nextSpriteFromArray(puffs);
									
									if (puff != null)
									{
										puff.Color = Color.White;
										
										puff.Depth = sprite.Depth;
										
										// The exhaust offset scales with the rocket, and its
										// vertical part moves with the rocket's rotation.
										puff.Position = sprite.Position + sprite.Scale * new Vector2(-175, 38 - (float)Math.Sin(sprite.Rotation) * 100);
										
										puff.Velocity = new Vector2(Randomizer.NextFloat(-800, -600), 0);
										
										// Integer jitter from -100 up to 99 on
										// both axes.
										puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
										
										// Lifespan is 1 to 3. Alpha fades from 0.5 to zero over it
										// while scale grows by 3.4. Example: lifespan 2 gives
										// AlphaVelocity −0.25 and ScaleVelocity 1.7.
										var lifespan = (float)Randomizer.Instance.NextDouble() * 2 + 1;
										
										puff.Alpha = 0.5f;
										
										puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
										puff.Scale = 1.5f * sprite.Scale;
										
										puff.AlphaVelocity = -puff.Alpha / lifespan;
										puff.ScaleVelocity = 3.4f / lifespan;
										puff.RotationVelocity = ((float)Randomizer.Instance.NextDouble() - 0.5f) * (float)Math.PI * 2;
									}
								}
							}
						}
						else
						{
							// With the flag off, enabled rockets get ShouldExit. Those already
							// leaving are skipped, so the flag is set once per rocket.
							if (enemyRocketSprites != null)
							{
								foreach (EnemyRocketSprite sprite in enemyRocketSprites)
								{
									if (sprite.Enabled && ! sprite.ShouldExit)
									{
										sprite.ShouldExit = true;
									}
								}
							}
						}
						
						// On each beat, five beams fan out from a random top point toward one of
						// two fixed bottom points. Each beam's top end moves 25 px further right.
						if (effect_lasershow)
						{
							if (doBeat)
							{
								var a = new Vector2(Randomizer.NextFloat(0, ScreenDimensions.Width), 0);
								var b = Randomizer.CoinFlip() ? new Vector2(100, ScreenDimensions.Height) : new Vector2(1180, ScreenDimensions.Height);
								
								for (var i = 0; i < 5; ++i)
								{
									var sprite = nextSpriteFromArray(lasershowbeams);
									
									if (sprite != null)
									{
										// vector goes from the bottom point b to the shifted top
										// point. Its angle sets the rotation, and twice its length
										// sets ScaleX.
										var vector = a + new Vector2(i * 25, 0) - b;
										
										sprite.Reset();
										
										sprite.Alpha = 1;
										sprite.AlphaVelocity = -1;
										
										sprite.Color = effect_lasershow_color;
										
										sprite.Enabled = true;
										
										// The beam is centred on the a–b midpoint.
										sprite.Position = (a + b) / 2;
										sprite.Rotation = (float)Math.Atan2(vector.Y, vector.X);
										
										sprite.Scale = 1;
										sprite.ScaleX = vector.Length() * 2;
										sprite.ScaleY = 5;
										// Beams start fully opaque and fade out while shrinking.
										// They drift at world speed so they scroll with the scene.
										sprite.ScaleVelocity = -2;
										
										sprite.Velocity = new Vector2(difficulty_world_speed_x, difficulty_world_speed_y);
										
										sprite.Visible = true;
									}
								}
							}
						}
						
						// Same fan as above in the alternate colour, fired only on half-beats so
						// the two shows take turns.
						if (effect_lasershow_alt)
						{
							if (doBeat2 && ! doBeat)
							{
								var a = new Vector2(Randomizer.NextFloat(0, ScreenDimensions.Width), 0);
								var b = Randomizer.CoinFlip() ? new Vector2(100, ScreenDimensions.Height) : new Vector2(1180, ScreenDimensions.Height);
								
								for (var i = 0; i < 5; ++i)
								{
									var sprite = nextSpriteFromArray(lasershowbeams);
									
									if (sprite != null)
									{
										var vector = a + new Vector2(i * 25, 0) - b;
										
										sprite.Reset();
										
										sprite.Alpha = 1;
										sprite.AlphaVelocity = -1;
										
										sprite.Color = effect_lasershow_alt_color;
										
										sprite.Enabled = true;
										
										sprite.Position = (a + b) / 2;
										sprite.Rotation = (float)Math.Atan2(vector.Y, vector.X);
										
										sprite.Scale = 1;
										sprite.ScaleX = vector.Length() * 2;
										sprite.ScaleY = 5;
										sprite.ScaleVelocity = -2;
										
										sprite.Velocity = new Vector2(difficulty_world_speed_x, difficulty_world_speed_y);
										
										sprite.Visible = true;
									}
								}
							}
						}
						
						if (effect_lightning)
						{
							// Random lightning strikes along the top edge while lightning is on.
							// LightningStrikeAt draws the strike.
							if (Randomizer.Instance.Next(60) == 0)
							{
								LightningStrikeAt(new Vector2(Randomizer.NextFloat(0, ScreenDimensions.Width), 0));
							}
						}
						
						// On each beat, every enabled obstacle (frame 0) sends out five beams at
						// random angles, each effect_obstacle_lasers_length long.
						if (effect_obstacle_lasers)
						{
							if (doBeat)
							{
								foreach (AnimatedSprite enemySprite in enemies)
								{
									if (enemySprite.Enabled)
									{
										if (enemySprite.FrameIndex == 0)
										{
											var point1 = enemySprite.Position;
											
											for (var i = 0; i < 5; ++i)
											{
												var sprite = nextSpriteFromArray(lasershowbeams);
												
												if (sprite != null)
												{
													sprite.Alpha = 1;
													sprite.AlphaVelocity = -1;
													
													sprite.Color = effect_obstacle_lasers_color;
													
													sprite.Enabled = true;
													
													sprite.Rotation = Randomizer.NextFloat(0, (float)Math.PI * 2);
													
													// point2 lies one laser length along the beam's
													// angle. Centring on the midpoint puts one end on
													// the obstacle. Example: length 100 at angle 0 gives
													// point2 = point1 + (100, 0) and centre point1 +
													// (50, 0).
													var point2 = point1 + new Vector2((float)Math.Cos(sprite.Rotation) * effect_obstacle_lasers_length, (float)Math.Sin(sprite.Rotation) * effect_obstacle_lasers_length) * 1f;
													
													sprite.Position = (point1 + point2) / 2;
													
													sprite.Scale = 1;
													sprite.ScaleX = effect_obstacle_lasers_length;
													sprite.ScaleY = 5;
													sprite.ScaleVelocity = -2;
													
													// Beams inherit the obstacle's velocity so they stay
													// attached while fading.
													sprite.Velocity = enemySprite.Velocity;
													
													sprite.Visible = true;
												}
											}
										}
									}
								}
							}
						}
						
						if (background_sky != null)
						{
							// The sky gets the world speed so its scroll follows the script's
							// speed changes.
							background_sky.WorldSpeedX = difficulty_world_speed_x;
						}
						
						if (effect_spotlights)
						{
							if (Randomizer.OneIn(60))
							{
								// find a spotlight
								SpotlightSprite spotlight = null;
								
								// Linear search for the first disabled spotlight. Enabled entries
								// reset spotlight to null, so a null after the loop means all are
								// in use, and an empty list gives null too.
								for (var index = 0; index < spotlights.Count; ++index)
								{
									spotlight = (SpotlightSprite)spotlights[index];
									
									if (! spotlight.Enabled)
									{
										break;
									}
									else
									{
										spotlight = null;
									}
								}
								
								// spotlight found
								if (spotlight != null)
								{
									spotlight.Alpha = 0.5f;
									
									spotlight.Color = effect_spotlights_color;
									
									spotlight.Enabled = true;
									
									// New spotlights start off the right edge, very tall and thin,
									// and move at half world speed.
									spotlight.Position = new Vector2(2000, 820);
									
									spotlight.ScaleX = 100;
									spotlight.ScaleY = 720 * 2;
									
									spotlight.Velocity = new Vector2(difficulty_world_speed_x / 2, difficulty_world_speed_y);
									
									spotlight.Visible = true;
								}
							}
						}
						
						foreach (SpotlightSprite spotlight in spotlights)
						{
							// Spotlights are retired once they pass x −720, far enough left that
							// the tall beam is off screen.
							if (spotlight.Position.X < -720)
							{
								spotlight.Enabled = false;
								
								spotlight.Visible = false;
							}
						}
						
						// wall proxies
						wallProxyTop.Enabled = effect_ceiling_visible;
						
						// The proxies follow the script's visibility flags. The wall generator and
						// the spawn ranges below read Enabled, not the flags.
						wallProxyBottom.Enabled = effect_floor_visible;
						
						// rocks
						foreach (Sprite rock in rocks)
						{
							// Rocks are recoloured every frame by half of the screen. Upper rocks
							// use ceiling colours and lower rocks use floor colours, and each
							// switches to its flash colour on beats when flashing is on.
							if (rock.Enabled)
							{
								rock.Scale = 1;
								
								rock.Velocity = new Vector2(difficulty_world_speed_x, difficulty_world_speed_y);
								
								Randomizer.NextFloat(0.4f, 0.5f);
								
								if (rock.Position.Y < ScreenDimensions.MidY)
								{
									if (doBeat && effect_ceiling_flash)
									{
										rock.Color = effect_ceiling_flash_color;
									}
									else
									{
										rock.Color = effect_ceiling_color;
									}
								}
								else
								{
									if (doBeat && effect_floor_flash)
									{
										rock.Color = effect_floor_flash_color;
									}
									else
									{
										rock.Color = effect_floor_color;
									}
								}
							}
						}
						
						// rock heights
						for (var i = 0; i < ScreenDimensions.Width; ++i)
						{
							// Rebuilds the per-column cave profile. Each column is cleared to NaN
							// and then marked with the inner edge of any enabled rock standing at
							// that column.
							rocksMinY[i] = float.NaN;
							rocksMaxY[i] = float.NaN;
						}

						foreach (Sprite rock in rocks)
						{
							if (rock.Enabled)
							{
								// X is clamped so a rock just off either edge marks the first or
								// last column.
								var index = (int)MathHelper.Clamp(rock.Position.X, 0, ScreenDimensions.Width - 1);

								if (rock.Position.Y < ScreenDimensions.MidY)
								{
									// Ceiling rocks record their bottom edge in rocksMinY and
									// floor rocks their top edge in rocksMaxY. If two rocks share
									// a column, the later one in the pool wins.
									rocksMinY[index] = rock.Position.Y + rock.Height / 2;
								}
								else
								{
									rocksMaxY[index] = rock.Position.Y - rock.Height / 2;
								}
							}
						}
						
						// Forward fill: an unmarked column takes the last marked value to its
						// left, and leading columns take 0 for the ceiling and Height for the
						// floor. Example: floor tops of 800 at column 100 and 850 at 300 give
						// Height for columns 0–99, 800 for 100–299 and 850 from 300 on.
						var minY = 0f;
						var maxY = ScreenDimensions.Height;
						
						for (var i = 0; i < 1280; ++i)
						{
							if (! float.IsNaN(rocksMinY[i]))
							{
								minY = rocksMinY[i];
							}
							else
							{
								rocksMinY[i] = minY;
							}

							if (! float.IsNaN(rocksMaxY[i]))
							{
								maxY = rocksMaxY[i];
							}
							else
							{
								rocksMaxY[i] = maxY;
							}
						}
						
						// shrapnel smoke puffs
						foreach (Sprite sprite in smokingShrapnels)
						{
							// Each enabled smoking fragment leaves one white puff per frame with
							// the same fade and grow rules as the rocket exhaust.
							if (sprite.Enabled)
							{
								var puff = nextSpriteFromArray(puffs);
								
								if (puff != null)
								{
									puff.Color = Color.White;
									
									puff.Position = sprite.Position;
									
									puff.Velocity = new Vector2(Randomizer.NextFloat(-500, -400), 0);
									
									puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
									
									var lifespan = (float)Randomizer.Instance.NextDouble() * 2 + 1;
									
									puff.Alpha = 0.8f;

									puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
									puff.Scale = 1.5f;
									
									puff.AlphaVelocity = -puff.Alpha / lifespan;
									puff.ScaleVelocity = 3.4f / lifespan;
									puff.RotationVelocity = ((float)Randomizer.Instance.NextDouble() - 0.5f) * (float)Math.PI * 2;
								}
							}
						}
					
						// player
						var didTakeControlThisFrame = false;
						
						var desiredRotationRate = PI / 30; // 6 degrees
						
						var desiredRotation = - (float)Math.Asin(0.5); // 30 degrees down
						
						// Only gamer one's pad drives the thrust below, even inside the per-player
						// loop.
						var gamepadState = GamePad.GetState(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
						
						// did take player control
						if (gamepadState.Buttons.A == ButtonState.Pressed)
						{
							// Holding A once sets player_did_take_control, and nothing in this
							// method clears it. Before that, the player is held at screen middle
							// and no score is counted.
							player_did_take_control = true;
						}
						
						// The latch is set just above, so this is true on every frame A is held.
						if (gamepadState.Buttons.A == ButtonState.Pressed && player_did_take_control)
						{
							didTakeControlThisFrame = true;
						}
						
						// Rotation turns toward −30° by at most PI/30 per frame. Example: from 0
						// it goes to −0.1047, and after five frames it reaches −0.5236 and stays
						// there.
						player.Rotation = MathHelper.Clamp(desiredRotation, player.Rotation - desiredRotationRate, player.Rotation + desiredRotationRate);
						
						// trail puffs
						if (! player_dead)
						{
							// Runs once per logical player, but every pass uses the same player,
							// girl and gamepad state.
							for (var gamerIndex = 0; gamerIndex < LogicalGamer.NumPlayers; gamerIndex++)
							{
								var puff = nextSpriteFromArray(puffs);
								
								if (puff != null)
								{
									puff.Color = Color.White;
									
									puff.Depth = DEPTH_PUFFS;
									
									// The trail puff starts at the rocket's smoke offset, shifted
									// vertically with the girl's rotation.
									puff.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y - (float)Math.Sin(girl.Rotation) * 75);
									
									puff.Velocity = new Vector2(Randomizer.NextFloat(-900, -500), Randomizer.Instance.Next(-100, 100));
									
									var lifespan = Randomizer.NextFloat(1, 3);
									
									puff.Alpha = 0.8f;

									puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
									puff.Scale = 1.5f;
									
									puff.AlphaVelocity = -puff.Alpha / lifespan;
									puff.ScaleVelocity = 3.4f / lifespan;
									puff.RotationVelocity = ((float)Randomizer.Instance.NextDouble() - 0.5f) * (float)Math.PI * 2;
								}
								
								// Thrust applies only while MinFrameIndex is int.MinValue. Any
								// other value turns off both the thrust and the steered frame
								// animation further down.
								if (girl.MinFrameIndex == int.MinValue)
								{
									if (didTakeControlThisFrame)
									{
										var thrustRotation = player.Rotation;
										
										// Thrust along the player's rotation, scaled by frame
										// time. At −30° and 60 Hz it adds +86.6 to X and −100 to
										// Y. X is clamped to ±200 and Y to the difficulty limits.
										var velocityX = player.Velocity.X + ((float)Math.Cos(thrustRotation) * 100) * frameRateScale;
										
										if (velocityX < -200)
										{
											velocityX = -200;
										}
										else if (velocityX > 200)
										{
											velocityX = 200;
										}
										
										var velocityY  = player.Velocity.Y + ((float)Math.Sin(thrustRotation) * 200) * frameRateScale;
										
										if (velocityY < difficulty_player_velocity_y_min)
										{
											velocityY  = difficulty_player_velocity_y_min;
										}
										else if (velocityY > difficulty_player_velocity_y_max)
										{
											velocityY  = difficulty_player_velocity_y_max;
										}
						
										player.Velocity = new Vector2(velocityX, velocityY);

										soundEffectShot.Play(0.3f, Randomizer.NextFloat(-0.5f, 0.5f), 0);
									}
								}
							}
						}
						
						// Drag is opposite to velocity, twice as strong horizontally, and scaled
						// by frame time.
						player.Acceleration = new Vector2(player.Velocity.X * -2f, player.Velocity.Y * -1f) * frameRateScale;
					
						// Without thrust, any upward (negative Y) velocity is cancelled at once.
						// The player can only rise while holding A.
						if (didTakeControlThisFrame == false && player.Velocity.Y < 0)
						{
							player.Velocity = new Vector2(player.Velocity.X, 0);
						}
					
						// With control and time left, a horizontal spring pulls toward
						// playerPositionBaseX at a third of the gap, and gravity plus world Y
						// speed pull down. Otherwise a spring also pulls toward MidY: 100 px below
						// gives −33.3 at 60 Hz.
						if (player_did_take_control && timeUntilNextLevel > TimeSpan.Zero)
						{
							player.Velocity += new Vector2((playerPositionBaseX - player.Position.X) / 3 , difficulty_player_gravity + difficulty_world_speed_y) * frameRateScale;
						}
						else
						{
							player.Velocity += new Vector2((playerPositionBaseX - player.Position.X) / 3 , (ScreenDimensions.MidY - player.Position.Y) / 3) * frameRateScale;
						}
						
						// clamp velocity
						var velocityClampedX = player.Velocity.X;
						var velocityClampedY = player.Velocity.Y;
	
						// The same X and Y limits as the thrust are applied again after the
						// springs and gravity.
						if (velocityClampedX < -200)
						{
							velocityClampedX = -200;
						}
						else if (velocityClampedX > 200)
						{
							velocityClampedX = 200;
						}
						
						if (velocityClampedY < difficulty_player_velocity_y_min)
						{
							velocityClampedY = difficulty_player_velocity_y_min;
						}
						else if (velocityClampedY > difficulty_player_velocity_y_max)
						{
							velocityClampedY = difficulty_player_velocity_y_max;
						}
						
						player.Velocity = new Vector2(velocityClampedX, velocityClampedY);
						
						// walls
						if (timeUntilNextLevel > TimeSpan.Zero)
						{
							// Walls and enemies are generated only while time is left and at least
							// one wall proxy is enabled.
							if (wallProxyBottom.Enabled || wallProxyTop.Enabled)
							{
								// A segment is laid once 2 px of world travel has built up. At
								// −800 px/s one frame adds 13.3, so segments alternate with
								// counting frames and come every second frame.
								if (distance_since_previous_wall_segment >= 2)
								{
									distance_since_previous_wall_segment = 0;
									
									// Occasionally new accelerations are picked: toward Y 620 for
									// the floor and Y 100 for the ceiling, each with ±100 of
									// noise. That gives the cave its wavy shape.
									if (Randomizer.OneIn(difficulty_wall_variance))
									{
										wallProxyBottom.Acceleration = new Vector2(0, 620 - wallProxyBottom.Position.Y + Randomizer.NextFloat(-100, 100));
										wallProxyTop.Acceleration = new Vector2(0, 100 - wallProxyTop.Position.Y + Randomizer.NextFloat(-100, 100));
									}
									
									// The floor is kept between difficulty_floor_max_height and
									// the bottom edge. On leaving that range it is pinned and
									// bounced back at half its speed, reversed.
									if (wallProxyBottom.Position.Y < difficulty_floor_max_height)
									{
										wallProxyBottom.Position = new Vector2(0, difficulty_floor_max_height);
										wallProxyBottom.Velocity *= -0.5f;
									}
									else if (wallProxyBottom.Position.Y > ScreenDimensions.Height)
									{
										wallProxyBottom.Position = new Vector2(0, ScreenDimensions.Height);
										wallProxyBottom.Velocity *= -0.5f;
									}
									
									// The ceiling is kept between 0 and screen middle with the
									// same pin-and-bounce rule.
									if (wallProxyTop.Position.Y > ScreenDimensions.MidY)
									{
										wallProxyTop.Position = new Vector2(0, ScreenDimensions.MidY);
										wallProxyTop.Velocity *= -0.5f;
									}
									else if (wallProxyTop.Position.Y < 0)
									{
										wallProxyTop.Position = new Vector2(0, 0);
										wallProxyTop.Velocity *= -0.5f;
									}
									
									// A disabled ceiling is parked at 0, so the tunnel check and
									// the spawn ranges treat the whole upper screen as open.
									if (! wallProxyTop.Enabled)
									{
										wallProxyTop.Position = new Vector2(0, 0);
									}
									
									// If the gap is smaller than difficulty_tunnel_minheight, the
									// ceiling is pushed up. Example: floor at 700 with minimum 500
									// puts the ceiling at 200.
									if (wallProxyBottom.Position.Y - wallProxyTop.Position.Y < difficulty_tunnel_minheight)
									{
										wallProxyTop.Position = new Vector2(wallProxyTop.Position.X, wallProxyBottom.Position.Y - difficulty_tunnel_minheight);
									}

									// walls
									for (var i = 0; i < 2; ++i)
									{
										// 0 = bottom, 1 = top
										if (i == 0 && wallProxyBottom.Enabled || i == 1 && wallProxyTop.Enabled)
										{
											var sprite = nextSpriteFromArray(rocks);
											
											if (sprite != null)
											{
												sprite.Depth = DEPTH_WALLS + Randomizer.NextFloat(-0.09f, 0.09f);
												
												sprite.Enabled = true;
												
												sprite.IsDestructible = false;
												
												// Rocks are laid 64 px past the right edge and 180
												// px beyond the proxy line: below it for the floor
												// and above it for the ceiling. They then scroll
												// left at world speed.
												sprite.Position = new Vector2(ScreenDimensions.Width + 64, i == 0 ? wallProxyBottom.Position.Y + 180 : wallProxyTop.Position.Y - 180);
												
												sprite.Scale = 1;

												sprite.Velocity = new Vector2(difficulty_world_speed_x, 0);
												
												sprite.Visible = true;
											}
										}
									}
								}
								else
								{
									distance_since_previous_wall_segment += -difficulty_world_speed_x * (float)gameTime.ElapsedGameTime.TotalSeconds;
								}

								// enemies
								if (difficulty_enemies_enabled && Randomizer.Instance.Next((int)(difficulty_enemy_frequency / difficultyMultiplier)) == 0)
								{
									// Random enemy spawn. The chance uses
									// difficulty_enemy_frequency divided by difficultyMultiplier,
									// so a larger multiplier spawns more often: 120 / 2 gives a 1
									// in 60 chance per frame.
									var sprite = (AnimatedSprite)nextSpriteFromArray(enemies);
									
									if (sprite != null)
									{
										// The colour is picked from the first
										// difficulty_num_colors entries. An index outside 0–3
										// leaves the pooled sprite's previous colour.
										switch(Randomizer.Instance.Next(difficulty_num_colors))
										{
											case 0:
												sprite.Color = Color.Red;
												break;
											case 1:
												sprite.Color = Color.Lime;
												break;
											case 2:
												sprite.Color = Color.MediumBlue;
												break;
											case 3:
												sprite.Color = Color.Yellow;
												break;
										}
										
										sprite.Depth = DEPTH_ENEMIES + Randomizer.NextFloat(-0.09f, 0.09f);
										
										sprite.FrameIndex = 0;
										
										sprite.IsBumper = false;
										
										// Enemies spawn anywhere between the ceiling and floor
										// proxies, 10 px inside each.
										sprite.Position = new Vector2(ScreenDimensions.Width + sprite.Width, Randomizer.NextFloat(wallProxyTop.Position.Y + 10, wallProxyBottom.Position.Y - 10));
										
										sprite.Rotation = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
										
										sprite.RotationVelocity = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
										
										sprite.Scale = 0.35f;
										
										sprite.ScaleMin = sprite.Scale;
										sprite.ScaleMax = float.PositiveInfinity;
										
										sprite.Velocity = new Vector2(difficulty_world_speed_x, 0);
										
										// enemy proxies
										if (sprite.FrameIndex == 2)
										{
											var enemyProxy = nextSpriteFromArray(enemyProxies);
											
											if (enemyProxy != null)
											{
												enemyProxy.Position = sprite.Position;
												
												enemyProxy.Velocity = sprite.Velocity;
												
												enemyProxy.Visible = false;
												
												sprite.ProxySprite = enemyProxy;
												sprite.Position = sprite.Position + new Vector2(17, 50);
												sprite.Velocity = sprite.Velocity + new Vector2(-34, -100);
											}
											else
											{
												sprite.Enabled = false;
												sprite.Visible = false;
											}
										}
									}
								}
							}
							
							// shooters
							var numShootersVisible = 0;
							
							// Checks every live shooter for death. Going through them in order, a
							// shooter counted past difficulty_shooters_max has a 1 in 120 chance
							// each frame of being struck by lightning, which thins out the excess.
							foreach (ShooterSprite sprite in shooters)
							{
								if (sprite.Enabled && ! sprite.IsDead)
								{
									var hasHit = false;
									
									numShootersVisible++;
									if (numShootersVisible > difficulty_shooters_max && Randomizer.Instance.Next(120) == 0)
									{
										LightningStrikeAt(sprite.Position);
										hasHit = true;
									}
								
									// enemies
									foreach (Sprite enemy in enemies)
									{
										if (enemy.Enabled)
										{
											// A shooter dies on touching a non-bumper enemy or a
											// rock, and takes on the velocity of what hit it.
											if (enemy.BoundingBox.Intersects(sprite.BoundingBox) && ! enemy.IsBumper)
											{
												hasHit = true;
												sprite.Velocity = enemy.Velocity;
											}
										}
									}
									
									// walls
									foreach (Sprite rock in rocks)
									{
										if (rock.Enabled)
										{
											if (rock.BoundingBox.Intersects(sprite.BoundingBox))
											{
												hasHit = true;
												sprite.Velocity = rock.Velocity;
											}
										}
									}
									
									if (hasHit)
									{
										sprite.Kill();
										
										explodeWithSmoke(sprite.Position + new Vector2(0, 114));
										
										// The count is decremented so the lightning rule does not
										// count dead shooters for the shooters checked after this
										// one.
										numShootersVisible--;
									}
								}
							}
							
							// new shooters
							if (difficulty_shooters_max > 0)
							{
								// The spawn chance is difficulty_shooters_frequency /
								// difficultyMultiplier. With none visible it is divided by 5, so
								// the first shooter comes sooner: 60 / 1 becomes 12.
								var difficultyShootersFrequencyFinal = (int)(difficulty_shooters_frequency / difficultyMultiplier);
								
								if (numVisibleSpritesInArray(shooters) == 0)
								{
									difficultyShootersFrequencyFinal /= 5;
								}
								
								if (Randomizer.OneIn(difficultyShootersFrequencyFinal) && numVisibleSpritesInArray(shooters) < difficulty_shooters_max)
								{
									var sprite = (ShooterSprite)nextSpriteFromArray(shooters);
							
									if (sprite != null)
									{
										// Levels 8, 9 and 10 get the spread-firing shooter
										// (GirlIndex 2) always or at random. Every other level
										// uses single-shot shooters.
										switch(level)
										{
											case 8:
												sprite.GirlIndex = 2;
												break;
											case 9:
												sprite.GirlIndex = Randomizer.Instance.Next(1, 3);
												break;
											case 10:
												sprite.GirlIndex = Randomizer.Instance.Next(1, 3);
												break;
											default:
												sprite.GirlIndex = 1;
												break;
										}
										
										sprite.GuitarFrameIndex = Randomizer.Instance.Next(1, 4);
										
										sprite.IsDestructible = false;
										
										// The vertical range follows whichever wall proxies are
										// enabled and is inset by the shooter's height at both
										// ends.
										var shooterY1 = ScreenDimensions.MinY;
										var shooterY2 = ScreenDimensions.Height;
										
										if (wallProxyBottom.Enabled)
										{
											shooterY2 = wallProxyBottom.Position.Y;
										}
										
										if (wallProxyTop.Enabled)
										{
											shooterY1 = wallProxyTop.Position.Y;
										}
										
										sprite.Position = new Vector2(ScreenDimensions.Width + sprite.Width / 2, Randomizer.NextFloat(shooterY1 + sprite.Height, shooterY2 - sprite.Height));
										
										sprite.Velocity = new Vector2(-200, 0);
										
										// This mapping puts Lime at index 0, where the enemy
										// colour mapping has Red, so colour indices differ between
										// the two.
										switch(Randomizer.Instance.Next(difficulty_num_colors))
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
										
										sprite.SetColor(sprite.ShotColor);
										sprite.SetDepth(DEPTH_ENEMIES + Randomizer.NextFloat(-0.009f, 0.009f));
										sprite.Strength = 20;
										
										// enemy proxies
										sprite.ProxySprite = nextSpriteFromArray(enemyProxies);
										
										if (sprite.ProxySprite != null)
										{
											sprite.ProxySprite.Visible = false;
											
											// The proxy starts 100 to 500 px left of the shooter,
											// so a new shooter first glides into the screen.
											sprite.ProxySprite.Position = sprite.Position + new Vector2(Randomizer.NextFloat(-500, -100), Randomizer.NextFloat(-100, 100));
										}
										else
										{
											sprite.Enabled = false;
											sprite.Visible = false;
										}
									}
								}
							}
						}
						
						// The general obstacle spawner uses the same distance counter as the F14
						// and the T-rex. An obstacle drops each difficulty_obstacle_distance_x of
						// travel: 1500 at 800 px/s is about every 1.9 s.
						if (difficulty_obstacles_enabled)
						{
							difficulty_obstacle_distance_since_previous += -difficulty_world_speed_x * (float)gameTime.ElapsedGameTime.TotalSeconds;
							
							if (difficulty_obstacle_distance_since_previous > difficulty_obstacle_distance_x)
							{
								var enemySprite = (AnimatedSprite)nextSpriteFromArray(enemies);
								
								if (enemySprite != null)
								{
									difficulty_obstacle_distance_since_previous = 0;
									
									enemySprite.Color = Color.Black;
									enemySprite.Depth = DEPTH_ENEMIES + Randomizer.NextFloat(-0.09f, 0.09f);
									enemySprite.FrameIndex = 0;
									enemySprite.IsBumper = false;
									enemySprite.IsDestructible = false;
									enemySprite.Position = new Vector2(ScreenDimensions.Width + enemySprite.Width, Randomizer.NextFloat(wallProxyTop.Position.Y + 10, wallProxyBottom.Position.Y - 10));
									enemySprite.Rotation = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
									enemySprite.RotationVelocity = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
									enemySprite.Scale = 0.35f;
									enemySprite.ScaleMin = enemySprite.Scale;
									enemySprite.ScaleMax = float.PositiveInfinity;
									enemySprite.Velocity = new Vector2(difficulty_world_speed_x, 0);
								}
							}
						}
						
						// While the T-rex roars, it throws obstacles from its own position toward
						// the girl, provided she is more than 300 px away horizontally.
						if (effect_trex && trex.IsRoaring)
						{
							difficulty_obstacle_distance_since_previous += -difficulty_world_speed_x * (float)gameTime.ElapsedGameTime.TotalSeconds;
							
							if (difficulty_obstacle_distance_since_previous > difficulty_obstacle_distance_x && MathHelper.Distance(girl.Position.X, trex.Position.X) > 300)
							{
								var enemySprite = (AnimatedSprite)nextSpriteFromArray(enemies);
								
								if (enemySprite != null)
								{
									difficulty_obstacle_distance_since_previous = 0;
									
									enemySprite.Color = Color.Black;
									enemySprite.Depth = DEPTH_ENEMIES + Randomizer.NextFloat(-0.09f, 0.09f);
									enemySprite.FrameIndex = 0;
									enemySprite.IsBumper = false;
									enemySprite.IsDestructible = false;
									enemySprite.Position = trex.Position; 
									enemySprite.Rotation = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
									enemySprite.RotationVelocity = Randomizer.NextFloat(-1 * (float)Math.PI, (float)Math.PI);
									enemySprite.Scale = 0.35f;
									enemySprite.ScaleMin = enemySprite.Scale;
									enemySprite.ScaleMax = float.PositiveInfinity;
									enemySprite.Velocity = girl.Position - trex.Position;
									enemySprite.Velocity = enemySprite.Velocity * (500 / enemySprite.Velocity.Length());
									// The aim is scaled to speed 500, and then only the vertical
									// part is clamped, so the speed can drop. Example with limit
									// 100: (300, 400) becomes (300, 100), about 316.
									enemySprite.Velocity = new Vector2(enemySprite.Velocity.X, MathHelper.Clamp(enemySprite.Velocity.Y, -difficulty_trex_obstacle_max_y_speed, difficulty_trex_obstacle_max_y_speed));
								}
							}
						}
						
						// take action for each shooter
						foreach (ShooterSprite sprite in shooters)
						{
							// Only enabled, fully opaque, living shooters fire, at a random chance
							// that the multiplier raises. A shooter still fading in cannot shoot.
							if (sprite.Enabled && sprite.Alpha == 1 && ! sprite.IsDead && Randomizer.Instance.Next((int)(difficulty_shooters_shot_frequency / difficultyMultiplier)) == 0)
							{
								switch(sprite.GirlIndex)
								{
									case 1:
										var enemySprite = (AnimatedSprite)nextSpriteFromArray(enemies);
										if (enemySprite == null) break;
										
										enemySprite.Color = sprite.ShotColor;
										
										enemySprite.FrameIndex = 4;
										
										enemySprite.IsBumper = true;
										
										enemySprite.Position = sprite.Position;
										
										enemySprite.RotationVelocity = 1.5f;
										
										enemySprite.Scale = 1;
										
										// The shot is aimed at the player at
										// difficulty_shooters_shot_speed. The shooter recoils by
										// half that velocity in the opposite direction.
										enemySprite.Velocity = player.Position - enemySprite.Position;
										enemySprite.Velocity = enemySprite.Velocity * (difficulty_shooters_shot_speed / enemySprite.Velocity.Length());
										
										sprite.Velocity += -enemySprite.Velocity / 2;
										
										soundEffectLaser.Play(0.3f, Randomizer.NextFloat(-0.5f, 0.5f), 0);
										break;
									case 2:
										// The spread runs from -100 up to 100 in steps of
										// 50. Outer shots are slower: at offset ±100 the speed is
										// 0.9×.
										for (var shotOffset = -100; shotOffset <= 100; shotOffset += 50)
										{
											var enemySpriteMulti = (AnimatedSprite)nextSpriteFromArray(enemies);
											if (enemySpriteMulti == null) continue;
											
											enemySpriteMulti.Color = sprite.ShotColor;
											
											enemySpriteMulti.FrameIndex = 4;
											
											enemySpriteMulti.IsBumper = true;
											
											enemySpriteMulti.Position = sprite.Position;
											
											enemySpriteMulti.RotationVelocity = 0.5f;
											
											enemySpriteMulti.Scale = 1;
											
											enemySpriteMulti.Velocity = player.Position + new Vector2(0, shotOffset) - enemySpriteMulti.Position;
											enemySpriteMulti.Velocity = enemySpriteMulti.Velocity * (difficulty_shooters_shot_speed / enemySpriteMulti.Velocity.Length());
											
											// Example at offset 50: (200 − 10) / 200 = 0.95 times
											// speed.
											enemySpriteMulti.Velocity *= (200 - Math.Abs(shotOffset * 0.2f)) / 200;
											
											// Only the centre shot pushes the shooter back, so a
											// volley recoils once.
											if (shotOffset == 0)
											{
												sprite.Velocity += -enemySpriteMulti.Velocity / 2;
											}
										}
										
										soundEffectLaser.Play(0.3f, Randomizer.NextFloat(-0.5f, 0.5f), 0);
										break;
								}
							}
						}
						
						// shooter proxies wander between the rocks
						if (trex == null || (trex != null && ! trex.Enabled))
						{
							// While no T-rex is enabled, each proxy wanders inside the rock gap of
							// its own column. Sometimes it jumps to a random point, otherwise it
							// jitters up to 10 px, and its X never goes below screen middle.
							foreach (AnimatedSprite sprite in shooters)
							{
								if (sprite.Enabled && sprite.ProxySprite != null)
								{
									var proxyIndex = (int)MathHelper.Clamp(sprite.ProxySprite.Position.X, 0, ScreenDimensions.Width - 1);
									
									var proxyMinY = rocksMinY[proxyIndex];
									var proxyMaxY = rocksMaxY[proxyIndex];
									
									sprite.Color = Color.White;
									
									if (Randomizer.OneIn(300))
									{
										sprite.ProxySprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, 980), Randomizer.NextFloat(proxyMinY, proxyMaxY));
									}
									else
									{
										sprite.ProxySprite.Position += new Vector2(Randomizer.NextFloat(-10, 10), Randomizer.NextFloat(-10, 10));
										
										if (sprite.ProxySprite.Position.X < ScreenDimensions.MidX)
										{
											sprite.ProxySprite.Position = new Vector2(ScreenDimensions.MidX, sprite.ProxySprite.Position.Y);
										}
									}
									
									// The final Y is clamped between the ceiling and floor
									// profile, inset by the shooter's height.
									sprite.ProxySprite.Position = new Vector2(sprite.ProxySprite.Position.X, MathHelper.Clamp(sprite.ProxySprite.Position.Y, proxyMinY + sprite.Height, proxyMaxY - sprite.Height));
								}
							}
						}
						
						// If two shooters' proxies come within one shooter width of each other,
						// this shooter's proxy is moved to a random spot on the right half, so
						// shooters do not stack up.
						foreach (AnimatedSprite sprite in shooters)
						{
							if (sprite.Enabled)
							{
								foreach (AnimatedSprite sprite2 in shooters)
								{
									if (sprite2.Enabled && sprite2 != sprite)
									{
										var vector = sprite.ProxySprite.Position - sprite2.ProxySprite.Position;
										
										if (vector.Length() < sprite.Width)
										{
											sprite.ProxySprite.Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, ScreenDimensions.Width - sprite.Width), Randomizer.NextFloat(0 + sprite.Height, ScreenDimensions.Height - sprite.Height));
										}
									}
								}
							}
						}
						
						// Live shooters closer than one width push apart. The velocity is replaced
						// by 1.1 times their offset.
						foreach (ShooterSprite sprite in shooters)
						{
							if (sprite.Enabled && ! sprite.IsDead)
							{
								foreach (ShooterSprite sprite2 in shooters)
								{
									if (sprite2.Enabled && ! sprite2.IsDead && sprite2 != sprite)
									{
										var vector = sprite.Position - sprite2.Position;
										
										if (vector.Length() < sprite.Width)
										{
											sprite.Velocity = (sprite.Position - sprite2.Position) * 1.1f;
										}
									}
								}
							}
						}
						
						// point shooters at player
						foreach (ShooterSprite sprite in shooters)
						{
							if (sprite.Enabled && ! sprite.IsDead)
							{
								// Atan of dy/dx gives an angle between −PI/2 and PI/2, so the aim
								// ignores whether the player is left or right. The turn is limited
								// to a small step each frame.
								var direction = player.Position - sprite.Position;
								
								direction.Normalize();
								
								var angle = (float)Math.Atan(direction.Y / direction.X);
								
								sprite.Rotation = MathHelper.Clamp(angle, sprite.Rotation - 0.03141593f, sprite.Rotation + 0.03141593f);
							}
						}
						
						if (trex != null)
						{
							// If the flag drops while the T-rex is out and alive, it exits and
							// trexDidAppear is cleared so a later switch-on makes it appear fresh.
							if (! effect_trex && trexDidAppear && ! trex.IsDead)
							{
								trex.Exit();
								
								trexDidAppear = false;
							}
						
							// take action for each trex
							if (effect_trex)
							{
								// The first frame of the effect resets and shows the T-rex with a
								// roar. trexDidAppear keeps this to a single time, and further
								// roars come at random.
								if(effect_trex && ! trexDidAppear)
								{
									trex.Reset();
									
									trex.Enabled = true;
									
									trex.Visible = true;
									
									trexDidAppear = true;
									
									trex.Roar();
									soundEffectTrex.Play(1.0f, Randomizer.NextFloat(-0.8f, 0.8f), 0);
								}
								
								if(effect_trex && Randomizer.OneIn(120))
								{
									trex.Roar();
									soundEffectTrex.Play(1.0f, Randomizer.NextFloat(-0.2f, 0.2f), 0);
								}
								
								// trex proxy
								if (effect_trex && trexProxySprite.Enabled)
								{
									if (Randomizer.Instance.Next(250) == 0)
									{
										// The T-rex's steering target sometimes jumps within x
										// 0–300 and y 500–520. Otherwise it jitters, and it is
										// never allowed below column 0's floor height minus 300.
										trexProxySprite.Position = new Vector2(Randomizer.NextFloat(0, 300), Randomizer.NextFloat(500, 520));
									}
									else
									{
										trexProxySprite.Position += new Vector2(Randomizer.NextFloat(-10, 10), Randomizer.NextFloat(-10, 10));
									
										var trexMaxY = rocksMaxY[0] - 300;
												
										// This compares the proxy's Y with a height taken from the
										// floor profile, and sets Y when it is exceeded.
										if (trexProxySprite.Position.Y > trexMaxY)
										{
											trexProxySprite.Position = new Vector2(trexProxySprite.Position.X, trexMaxY);
										}
									}
								}
								
								if (trex.Enabled)
								{
									// The head turns toward the player by a fixed PI/120 step per
									// frame. The ratio d / |d| is just the sign of the difference.
									// Within one step it snaps to the target.
									var headDirection = player.Position - trex.HeadPosition;
									headDirection.Normalize();
									
									var trexDesiredRotation = (float)Math.Atan(headDirection.Y / headDirection.X);
									
									if (Math.Abs(trexDesiredRotation - trex.Rotation) < Math.PI / 120)
									{
										trex.Rotation = trexDesiredRotation;
									}
									else
									{
										trex.Rotation += ((trexDesiredRotation - trex.Rotation) / Math.Abs(trexDesiredRotation - trex.Rotation)) * PI / 120;	
									}
								}
								
								if (trex.Enabled)
								{
									// About once every 500 frames, all enabled shooters get a new
									// random shot colour.
									if (Randomizer.Instance.Next(500) == 0)
									{
										// change shooter colors
										foreach (ShooterSprite sprite in shooters)
										{
											if (sprite.Enabled)
											{
												switch(Randomizer.Instance.Next(4))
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
								}
								
								if (trex.Enabled && trexDidAppear)
								{
									// The T-rex is pulled toward its proxy by a tenth of the X gap
									// and a twentieth of the Y gap, and it never goes right of x
									// 350.
									trex.Velocity += new Vector2((trexProxySprite.Position.X - trex.Position.X) / 10, (trexProxySprite.Position.Y - trex.Position.Y) / 20);
									
									if (trex.Position.X > 350)
									{
										trex.Position = new Vector2(350, trex.Position.Y);
									}
								}
								
								if (trex.Enabled)
								{
									// Drag on both axes stops the pull toward the proxy from
									// building up into swinging.
									trex.Acceleration = new Vector2(trex.Velocity.X * -2, trex.Velocity.Y * -2);
								}
								
								if (trex.Enabled)
								{
									// While the T-rex is enabled, every shooter's proxy sits at
									// trex.ShooterPosition. After the mode switch the shooters are
									// snapped onto their proxies, so they ride the T-rex.
									foreach (AnimatedSprite sprite in shooters)
									{
										if (sprite.Enabled && sprite.ProxySprite != null)
										{
											sprite.Color = Color.White;
											sprite.ProxySprite.Position = trex.ShooterPosition;
										}
									}
								}
							}
						}
						
						// loop the background
						if (background_sky != null && background_sky.Position.X + background_sky.Width / 2 < ScreenDimensions.Width)
						{
							// The sky loops. When its right edge comes onto the screen, it is
							// moved back so its left edge sits at x 0.
							background_sky.Position = new Vector2(0 + background_sky.Width / 2, background_sky.Position.Y);
						}
						
						// collisions
						if (! player_dead)
						{
							// Collisions are checked only while player_invincible is zero.
							// Otherwise the invincibility timer counts down below.
							if (player_invincible == TimeSpan.Zero)
							{
								// bumpers
								var playerChanged = false;
								
								foreach (Sprite sprite in enemies)
								{
									// Only visible, fully opaque enemies collide. Non-bumpers kill
									// the player, and bumpers knock the player back and explode.
									if (sprite.Visible && sprite.Alpha == 1)
									{
										if (sprite.BoundingBox.Intersects(playerBoundingBox.BoundingBox))
										{
											if (! sprite.IsBumper)
											{
												player_dead = true;
												
												playerChanged = true;
											}
											else
											{
												// The knock-back is five times the bumper's
												// velocity. A shot at (−500, 0) adds (−2500, 0)
												// before the next frame's clamps.
												player.Velocity += sprite.Velocity * 5;
												
												sprite.Enabled = false;
												
												sprite.Visible = false;
												
												explode(sprite, 50, 500f);
											}
										}
									}
								}
								
								// walls
								foreach (Sprite sprite in rocks)
								{
									if (sprite.Enabled)
									{
										if (sprite.BoundingBox.Intersects(playerBoundingBox.BoundingBox))
										{
											player_dead = true;
											
											playerChanged = true;
										}
									}
								}
								
								if (playerChanged)
								{
									// get rid of the pigeon
									if (f14CloseupSprite != null && f14CloseupSprite.IsPiggyback && rocketGirlPiggybackSprite != null && ! rocketGirlPiggybackSprite.IsDead)
									{
										// The real girl is shown again because the piggyback
										// sprite took her place while she was hidden.
										girl.Visible = true;
										
										rocketGirlPiggybackSprite.Alpha = 0;
										rocketGirlPiggybackSprite.Die();
									}
									
									girl.IsDead = true;
									
									girl.FrameIndex = GIRL_FRAMES_DIED_START;
									
									girl.FrameIndexVelocity = 0.5f;
									
									girl.Acceleration = new Vector2(0, 800f);
									girl.RotationVelocity = 2;
									
									girl.Velocity = new Vector2(10, -10);
									
									board.Acceleration = new Vector2(-40, 100);
									board.RotationVelocity = Randomizer.NextFloat(-1, -0.5f);
									board.Velocity = new Vector2(10, -130);
						
									player.Enabled = false;
									
									soundEffectGirlDied.Play(0.5f, Randomizer.NextFloat(0, 0.3f), 0);
									
									target.Visible = false;
									
									if (MediaPlayer.GameHasControl)
									{
										MediaPlayer.Pause();
									}
									
									explodeWithSmoke(player.Position + new Vector2(0, 122.4f));
								}
							}
							else
							{
								// Counts down the invincibility. In the last second the shield
								// starts fading, and at zero the timer is held at zero and the
								// shield is removed.
								player_invincible -= gameTime.ElapsedGameTime;

								playerShield.Position = player.Position;
								
								if (player_invincible <= TimeSpan.FromSeconds(1))
								{
									playerShield.AlphaVelocity = -1;
								}
								
								if (player_invincible <= TimeSpan.Zero)
								{
									player_invincible = TimeSpan.Zero;
									
									playerShield.Enabled = false;
									
									playerShield.Visible = false;
								}
							}
						}
						else
						{
							// Death animation: the frame wraps back inside the death range, slows
							// at frame 89 and stops on the last death frame.
							if (girl.FrameIndex > GIRL_FRAMES_DIED_END)
							{
								girl.FrameIndex = GIRL_FRAMES_DIED_START;
							}
							
							if (girl.FrameIndex == 89)
							{
								girl.FrameIndexVelocity = 0.25f;
							}
							
							if (girl.FrameIndex == GIRL_FRAMES_DIED_END)
							{
								girl.FrameIndexVelocity = 0;
							}
							
							// Once the falling girl leaves the left or bottom edge, the camera
							// zoom and rotation targets are reset and startLife begins the next
							// life.
							if (girl.Position.X < 0 || girl.Position.Y > ScreenDimensions.Height)
							{
								MyGame.GlobalCamera2D.ZoomTarget = 1;
								MyGame.GlobalCamera2D.RotationTarget = 0;
								
								startLife();
							}
						
							// While dead, the camera is recentred every frame and updated here,
							// because the normal camera follow further down is written for a
							// living player.
							MyGame.GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
							MyGame.GlobalCamera2D.ZoomTarget = 1;
							MyGame.GlobalCamera2D.RotationTarget = 0;
							MyGame.GlobalCamera2D.Update(gameTime);
						}
						
						// remove old components
						foreach (Sprite sprite in enemies)
						{
							if (sprite.Enabled)
							{
								// Enemies are culled once fully past the left edge or more than a
								// height beyond the top or bottom.
								if (sprite.Position.X + sprite.Width < 0 || sprite.Position.Y + sprite.Height < 0 || sprite.Position.Y - sprite.Height > ScreenDimensions.Height)
								{
									sprite.Enabled = false;
									
									sprite.Visible = false;
								}
							}
						}
						
						foreach (AnimatedSprite sprite in shooters)
						{
							if (sprite.Enabled)
							{
								if (sprite.Position.X + sprite.Width < 0 || sprite.Position.Y + sprite.Height < 0 || sprite.Position.Y - sprite.Height > ScreenDimensions.Height)
								{
									sprite.Enabled = false;
									
									sprite.Visible = false;
								}
							}
						}
	
						foreach (Sprite sprite in enemyProxies)
						{
							if (sprite.Enabled)
							{
								// Proxies may trail 500 px beyond the left edge before being
								// culled, since they sit left of their shooters.
								if (sprite.Position.X + sprite.Width < -500 || sprite.Position.Y + sprite.Height < 0 || sprite.Position.Y - sprite.Height > ScreenDimensions.Height)
								{
									sprite.Enabled = false;
									
									sprite.Visible = false;
								}
							}
						}
						
						foreach (Sprite sprite in powerups)
						{
							if (sprite.Enabled)
							{
								if (sprite.Position.X + sprite.Width < 0 || sprite.Position.Y + sprite.Height < 0 || sprite.Position.Y - sprite.Height > ScreenDimensions.Height)
								{
									sprite.Enabled = false;
									
									sprite.Visible = false;
								}
							}
						}
						
						foreach (Sprite sprite in rocks)
						{
							if (sprite.Enabled)
							{
								// Rocks only scroll left, so only the left edge is checked.
								if (sprite.Position.X + sprite.Width < 0)
								{
									sprite.Enabled = false;
									
									sprite.Visible = false;
								}
							}
						}
						
						// keeping player on screen
						if (player.Position.Y < 0 + player.Height)
						{
							// The player is kept at least one player height from the top and
							// bottom edges.
							player.Position = new Vector2(player.Position.X, 0 + player.Height);
						}
						else if (player.Position.Y > ScreenDimensions.Height - player.Height)
						{
							player.Position = new Vector2(player.Position.X, ScreenDimensions.Height - player.Height);
						}
						
						if (! player_dead)
						{
							var priorFrameIndex = girl.FrameIndex;
							
							// girl frames visuals
							var girlFrameIndex = (int)((board.Rotation + 0.19) * 78.0);
							
							if (girlFrameIndex < 0)
							{
								girlFrameIndex = 0;
							}
							else if (girlFrameIndex > 29)
							{
								girlFrameIndex = 29;
							}
							
							girlFrameIndex = 29 - girlFrameIndex;

							if (girl.MinFrameIndex == int.MinValue && ! girl.IsDead)
							{
								girl.FrameIndex = girlFrameIndex;
								
								// At frame 29 a skirt cycle plays. The counter mod 60, halved,
								// gives 0–29, folded above 15 into a 0→15→1 triangle: counter 40
								// gives 20, which becomes 10.
								if (girl.FrameIndex == 29)
								{
									girl.FrameIndex = ((girlSkirtFrameCounter++) % 60) / 2;
									
									if (girl.FrameIndex > 15)
									{
										girl.FrameIndex = 30 - girl.FrameIndex;
									}
								}
								else
								{
									girlSkirtFrameCounter = 0;
								}
								
								// The frame may change by at most one per update, so tilt changes
								// animate smoothly.
								girl.FrameIndex = MathHelper.Clamp(girl.FrameIndex, priorFrameIndex - 1, priorFrameIndex + 1);
							}
							
							// update affiliates
							girl.Position = player.Position;
							// The board's rotation here is still last frame's, since it is
							// recomputed just below.
							girl.Rotation = board.Rotation;
							// The collision box is offset from the player by (20, 25).
							playerBoundingBox.Position = player.Position + new Vector2(20, 25);
							
							board.Position = girl.Position + new Vector2(15, 140);
							
							var priorBoardRotation = board.Rotation;

							// Board tilt is asin(vy / 2000). Example: vy 200 gives asin(0.1) ≈ 0.1
							// rad. The change per frame is limited to ±0.13.
							board.Rotation = (float)Math.Asin(player.Velocity.Y / 200 / 10);
							
							if (board.Rotation - priorBoardRotation < -0.13f)
							{
								board.Rotation = priorBoardRotation - 0.13f;
							}
							
							if (board.Rotation - priorBoardRotation > 0.13f)
							{
								board.Rotation = priorBoardRotation + 0.13f;
							}
							
							var angle = girl.Rotation + ROCKETGIRL_ROCKET_ROTATION_OFFSET;

							var targetOffset = new Vector2(ROCKETGIRL_TARGET_OFFSET_X, ROCKETGIRL_TARGET_OFFSET_Y);
							// The target marker sits along the rocket axis at a random 10–100 % of
							// its offset length each frame, so it flickers along the axis.
							targetOffset *= Randomizer.NextFloat(0.1f, 1.0f);
							
							target.Position = girl.Position + new Vector2((float)Math.Cos(angle) * targetOffset.Length(), (float)Math.Sin(angle) * targetOffset.Length());
							
							board.Visible = false;
						}
						
						// level announcement
						if (levelTextProxySprite.Enabled)
						{
							// Speed is twice the distance from screen middle plus 100, leftward.
							// From x 2280 with MidX 960 it starts at −2740, drops to −100 at the
							// middle and speeds up again past it.
							levelTextProxySprite.Velocity = new Vector2(-Math.Abs(ScreenDimensions.MidX - levelTextProxySprite.Position.X) * 2 - 100, 0);
							levelLabel.fontPosition = levelTextProxySprite.Position;
						}
						
						if (levelText2ProxySprite.Enabled)
						{
							// The second label slows around MidX + 200 instead, so the two labels
							// settle at different points.
							levelText2ProxySprite.Velocity = new Vector2(-Math.Abs(ScreenDimensions.MidX + 200 - levelText2ProxySprite.Position.X) * 2 - 100, 0);
							levelLabel2.fontPosition = levelText2ProxySprite.Position;
						}
						
						// extra life
						if (! extraLife.Enabled && extraLifeCountForLevel > 0 && Randomizer.Instance.Next(1000) == 0)
						{
							// A rare extra life floats in from the right, near middle height,
							// while extraLifeCountForLevel allows it.
							extraLife.Enabled = true;
							
							extraLife.Visible = true;
							
							extraLife.Position = new Vector2(ScreenDimensions.Width + extraLife.Width, Randomizer.NextFloat(ScreenDimensions.MidY - 200, ScreenDimensions.MidY + 200));
							
							extraLife.Velocity = new Vector2(-100, 0);
						}
						
						if (extraLife.Enabled)
						{
							// Touching the player grants the life, removes the pickup and uses up
							// one of this level's allowance.
							if (extraLife.BoundingBox.Intersects(player.BoundingBox))
							{
								ExtraLife();
								
								extraLife.Enabled = false;
								
								extraLife.Visible = false;
								
								extraLifeCountForLevel--;
								
								soundEffectPowerup.Play(0.4f, 0, 0);
							}
						}
						
						// update camera
						MyGame.GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX + (player.Position.X - playerPositionBaseX) - playerPositionBaseX * (MyGame.GlobalCamera2D.Zoom - 1), ScreenDimensions.MidY + (player.Position.Y - ScreenDimensions.MidY) / 5);
						// Camera target X follows how far the player is from its base point,
						// corrected for zoom. Y follows a fifth of the player's offset from
						// middle: 100 px below gives MidY + 20.
						MyGame.GlobalCamera2D.Update(gameTime);
						
						// camera rumble
						if (Randomizer.OneIn(6))
						{
							// nearest enemy distance
							var distanceMin = float.MaxValue;
							
							// Finds the horizontal distance to the nearest enabled non-bumper
							// enemy. With none, it stays at float.MaxValue.
							foreach (Sprite sprite in enemies)
							{
								if (sprite.Enabled && ! sprite.IsBumper)
								{
									var distance = MathHelper.Distance(sprite.Position.X, player.Position.X);
									
									if (distance < distanceMin)
									{
										distanceMin = distance;
									}
								}
							}
							
							// camera zoom
							var zoomTarget = (1 - distanceMin / 300) * Randomizer.NextFloat(0.5f, 0.8f);
									
							// Zoom grows only for enemies closer than 300 px. Example: 150 px and
							// a random factor of 0.65 gives 0.325, so zoom 1.325. With no enemies
							// the value goes negative and is clamped to 0.
							if (zoomTarget < 0)
							{
								zoomTarget = 0;
							}
							
							MyGame.GlobalCamera2D.ZoomTarget = 1 + zoomTarget;
									
							// camera rotation
							if (Randomizer.OneIn(10))
							{
								// The rotation target is random within ±zoomTarget radians,
								// clamped to ±30°, so the camera shakes only when an enemy is
								// close.
								MyGame.GlobalCamera2D.RotationTarget = MathHelper.Clamp(Randomizer.NextFloat(-1 * zoomTarget, zoomTarget), -30.0f / 180 * (float)Math.PI, 30.0f / 180 * (float)Math.PI);
							}
						}

						// scoring
						if (! player_dead && player_did_take_control)
						{
							// The score gains the frame's milliseconds, so at 60 Hz it grows by
							// about 1000 per second of controlled, living flight.
							score += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
						}
						
						break;
					// GameModeType.LevelComplete
					case GameModeType.LevelComplete:
						
						// player trail
						if (tickCounter % 2 == 0)
						{
							// Level-complete trail: a wide puff on even ticks and a rocket puff
							// every frame. Both are bigger and faster than the in-play trail.
							var puff = nextSpriteFromArray(puffs);
							
							if (puff != null)
							{
								puff.Color = Color.White;
								
								puff.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y);
								
								puff.Velocity = new Vector2(Randomizer.NextFloat(-1000, -800), 0);
								
								puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
								
								var lifespan = (float)Randomizer.Instance.NextDouble() * 2 + 1;
								
								puff.Alpha = 0.8f;

								puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
								puff.Scale = 2;
								
								puff.AlphaVelocity = -puff.Alpha / lifespan;
								puff.ScaleVelocity = 3.4f / lifespan;
								puff.RotationVelocity = ((float)Randomizer.Instance.NextDouble() - 0.5f) * (float)Math.PI * 2;
							}
						}
						
						// The loop runs once.
						for (var i = 0; i < 1; ++i)
						{
							var puff = nextSpriteFromArray(puffs);
							
							if (puff != null)
							{
								puff.Color = Color.White;
								
								puff.Position = girl.Position + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y);
								
								// This puff is thrown backward along the player's rotation, mostly
								// horizontally.
								puff.Velocity = new Vector2(-(float)Math.Cos(player.Rotation) * 1750, -(float)Math.Sin(player.Rotation) * 500);
								
								puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
								
								var lifespan = (float)Randomizer.Instance.NextDouble() * 2 + 1;
								
								puff.Alpha = 0.9f;
								
								puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
								puff.Scale = 2.5f;
								
								puff.AlphaVelocity = -puff.Alpha / lifespan;
								puff.ScaleVelocity = 3.4f / lifespan;
								puff.RotationVelocity = ((float)Randomizer.Instance.NextDouble() - 0.5f) * (float)Math.PI * 2;
							}
						}
						
						// player
						player.Acceleration = new Vector2(100, player.Velocity.Y * -1);
						
						// Forward speed is fixed at 800, so the player
						// flies off to the right.
						player.Velocity = new Vector2(800f, player.Velocity.Y);
						
						// A spring pulls the player back to screen middle, a third of the gap per
						// frame. Vertical speed is clamped to the normal limits, and X stays at
						// 800.
						player.Velocity += new Vector2(0, (ScreenDimensions.MidY - player.Position.Y) / 3);
						
						var velocityClampedCompleteX = player.Velocity.X;
						var velocityClampedCompleteY = player.Velocity.Y;

						if (velocityClampedCompleteY < difficulty_player_velocity_y_min)
						{
							velocityClampedCompleteY = difficulty_player_velocity_y_min;
						}
						else if (velocityClampedCompleteY > difficulty_player_velocity_y_max)
						{
							velocityClampedCompleteY = difficulty_player_velocity_y_max;
						}
						
						player.Velocity = new Vector2(velocityClampedCompleteX, velocityClampedCompleteY);
				
						// girl frames visuals
						var girlFrameIndexComplete = (int)((board.Rotation + 0.19) * 78.0);
						
						// The same tilt-to-frame mapping as in play.
						if (girlFrameIndexComplete < 0)
						{
							girlFrameIndexComplete = 0;
						}
						else if (girlFrameIndexComplete > 29)
						{
							girlFrameIndexComplete = 29;
						}
						
						girlFrameIndexComplete = 29 - girlFrameIndexComplete;

						// Unlike in play, the frame is not limited to one step per update here.
						if (girl.MinFrameIndex == int.MinValue && ! girl.IsDead)
						{
							girl.FrameIndex = girlFrameIndexComplete;
							
							if (girl.FrameIndex == 29)
							{
								// Uses the blowing frame constant to cycle a frame
								// range while the end frame is reached.
								girl.FrameIndex = (girlSkirtFrameCounter++) % 30 + GIRL_FRAMES_BLOWING_START;
							}
							else
							{
								girlSkirtFrameCounter = 0;
							}
						}
								
						// update affiliates
						girl.Position = player.Position;
						// The girl, collision box, board and target marker follow the player
						// exactly as in play, so the flight off screen looks continuous.
						girl.Rotation = board.Rotation;
						
						// update bounding box
						playerBoundingBox.Position = player.Position + new Vector2(20, 25);
						
						board.Position = girl.Position + new Vector2(15, 140);
						
						var priorBoardRotationComplete = board.Rotation;
		
						// Same limited board tilt as in play: asin(vy / 2000) with at most ±0.13
						// change per frame.
						board.Rotation = (float)Math.Asin(player.Velocity.Y / 200 / 10);
						
						if (board.Rotation - priorBoardRotationComplete < -0.13f)
						{
							board.Rotation = priorBoardRotationComplete - 0.13f;
						}
						
						if (board.Rotation - priorBoardRotationComplete > 0.13f)
						{
							board.Rotation = priorBoardRotationComplete + 0.13f;
						}
						
						var angleComplete = girl.Rotation + ROCKETGIRL_ROCKET_ROTATION_OFFSET;

						var targetOffsetComplete = new Vector2(ROCKETGIRL_TARGET_OFFSET_X, ROCKETGIRL_TARGET_OFFSET_Y);
						targetOffsetComplete *= Randomizer.NextFloat(0.1f, 1.0f);
						
						target.Position = girl.Position + new Vector2((float)Math.Cos(angleComplete) * targetOffsetComplete.Length(), (float)Math.Sin(angleComplete) * targetOffsetComplete.Length());
						
						board.Visible = false;
						
						// camera
						MyGame.GlobalCamera2D.PositionTarget = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
						MyGame.GlobalCamera2D.RotationTarget = 0;
						MyGame.GlobalCamera2D.ZoomTarget = 1;
						// The camera returns to centre with no zoom or rotation for the exit
						// flight.
						MyGame.GlobalCamera2D.Update(gameTime);
						
						// girl takes back control a the final moments between levels
						if (level == 3)
						{
							// In level 3 the piggyback sprite keeps standing in for the girl
							// during the exit flight.
							rocketGirlPiggybackSprite.IsActive = true;
							
							rocketGirlPiggybackSprite.Scale = girl.Scale;
							
							girl.Visible = false;

							rocketGirlPiggybackSprite.Position = girl.Position;
							
							rocketGirlPiggybackSprite.Rotation = girl.Rotation;
							
							rocketGirlPiggybackSprite.FrameIndex = girl.FrameIndex;
						}
						
						// pause label
						if (pauseLabel.FontText != STRING_LEVEL_COMPLETE)
						{
							// The label text works as a one-time latch. On the first
							// level-complete frame the label is shown and the screen fader is
							// cleared, cancelling any flash left from play.
							pauseLabel.FontText = STRING_LEVEL_COMPLETE;
							pauseLabel.Visible = true;
							
							screenFader.Alpha = 0.0f;
							
							screenFader.AlphaVelocity = 0;
							
							screenFader.Color = Color.White;
							
							screenFader.CancelFade();
						}
						
						// Once the player has left the right edge and the fader is clear, it fades
						// to white over 3.
						if (player.Position.X > ScreenDimensions.Width && screenFader.Alpha == 0)
						{
							screenFader.Color = Color.White;
							screenFader.FadeIn(3);
						}
						
						// At full white the level advances. Levels 1 and 2 unlock the next level,
						// activate it and add a life. Level 3 marks the ending and deactivates, as
						// does any other level.
						if (screenFader.Alpha == 1)
						{
							pauseLabel.FontText = "";
							pauseLabel.Visible = false;
							
							switch(level)
							{
								case 1:
									level = 2;
									UnlockLevel(level);
									Activate();
									lives++;
									break;
								case 2:
									level = 3;
									UnlockLevel(level);
									Activate();
									lives++;
									break;
								case 3:
									DidReachEnding = true; 
									Deactivate();
									break;
								default:
									Deactivate();
									break;
							}
						}
						break;
					// GameModeType.GameOver
					case GameModeType.GameOver:

						// Game over waits for timeUntilNextLevel to go negative before leaving.
						if (timeUntilNextLevel < TimeSpan.Zero)
						{
							Deactivate();
						}
						
						if (MediaPlayer.GameHasControl)
						{
							// Music volume drops by 0.01 per frame and playback stops at zero.
							// From 1.0 that takes 100 frames, and only while the game owns
							// playback.
							if (MediaPlayer.Volume > 0)
							{
								MediaPlayer.Volume -= 0.01f;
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
					// GameModeType.TheEnd
					case GameModeType.TheEnd:
						// The ending leaves once its timer reaches zero, marking DidReachEnding on
						// the way out.
						if (timeUntilNextLevel <= TimeSpan.Zero)
						{
							DidReachEnding = true;
							
							Deactivate();
						}
						
						// The player drifts back to its base point and to middle height under
						// drag, without thrust or collisions.
						player.Acceleration = new Vector2(player.Velocity.X * -1f, player.Velocity.Y * -2f);
						
						player.Velocity += new Vector2((playerPositionBaseX - player.Position.X) / 5 , (ScreenDimensions.MidY - player.Position.Y) / 20);

						girl.Position = player.Position;
						
						board.Position = girl.Position + new Vector2(15, 140);
		
						// The board tilt follows vertical speed here without the per-frame limit.
						board.Rotation = (float)Math.Asin(player.Velocity.Y / 200 / 10);

						if (MediaPlayer.GameHasControl)
						{
							if (MediaPlayer.Volume > 0)
							{
								MediaPlayer.Volume -= 0.01f;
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
			}
			
			// shooter proxies
			if (trex == null || (trex != null && ! trex.Enabled))
			{
				// Runs in every mode that reached this point. Without an enabled T-rex, shooters
				// are pulled toward their proxies by a twentieth of the gap. With one, they are
				// placed directly on their proxies.
				foreach (ShooterSprite sprite in shooters)
				{
					if (sprite.Enabled && sprite.ProxySprite != null && ! sprite.IsDead)
					{
						sprite.Velocity += new Vector2((sprite.ProxySprite.Position.X - sprite.Position.X) / 20, (sprite.ProxySprite.Position.Y - sprite.Position.Y) / 20);
					}
				}
			}
			else
			{
				foreach (ShooterSprite sprite in shooters)
				{
					if (sprite.Enabled && sprite.ProxySprite != null && ! sprite.IsDead)
					{
						sprite.Position = sprite.ProxySprite.Position;
					}
				}
			}
			
			foreach (ShooterSprite sprite in shooters)
			{
				if (sprite.Enabled && ! sprite.IsDead)
				{
					// Drag at twice velocity on both axes keeps the proxy pull from turning into
					// swinging.
					sprite.Acceleration = new Vector2(sprite.Velocity.X * -2, sprite.Velocity.Y * -2);
				}
			}

			// remove off-screen extra life
			if (extraLife.Enabled && extraLife.Position.X + extraLife.Width / 2 < 0)
			{
				// The extra life is culled once fully past the left edge. This runs in every mode,
				// not only during play.
				extraLife.Enabled = false;
				
				extraLife.Visible = false;
			}
			
			// Enabled components are updated after all the settings above, so values assigned this
			// frame are used in this frame's sprite updates. Disabled ones are skipped.
			foreach (Sprite sprite in components)
			{
				if (sprite.Enabled)
				{
					sprite.Update(gameTime);
				}
			}
			
			// level, score, and high score
			if (score != scorePrevious)
			{
				// The label string is rebuilt only when the score changes. The high score follows
				// along and gets its own label, which is also redrawn only on change.
				scoreLabel.FontText = score.ToString();
				
				scorePrevious = score;
				
				if (score > highScore)
				{
					highScore = score;
				}
			}
			
			if (highScore != highScore_previous)
			{
				highScoreLabel.FontText = "HI " + highScore.ToString();
				
				highScore_previous = highScore;
			}

			// Reached only on frames without an early return, so base.Update does not run while a
			// dialog is open or the game is paused.
			base.Update(gameTime);
		}

#endregion
	}
}
