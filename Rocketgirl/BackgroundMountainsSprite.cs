/*
 * Runs a scrolling band of background mountains. The sprite itself uses a blank texture and acts
 * only as a container for four pooled mountain sprites. While IsActive is set, Update accumulates
 * scrolled distance and launches a disabled mountain at the right edge whenever that distance
 * reaches half a mountain's width. Mountains get a random height, speed and depth.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl {
	public class BackgroundMountainsSprite : Sprite {
		private const float BACKGROUND_SPEED_MULTIPLIER_MID = 0.8f;
		public bool IsActive;
		private List<Sprite> background_mountains = new List<Sprite>();
		private float background_mountain_distance;
		private bool didShowFirstMountain;

		public BackgroundMountainsSprite(Game game, string textureName)
			: base(game, "pixel_blank") {
			for (int i = 0; i < 4; i++) {
				Sprite sprite = new Sprite(Game, textureName);
				sprite.Enabled = false;
				sprite.Scale = 1f;
				sprite.Visible = false;
				background_mountains.Add(sprite);
				components.Add(sprite);
			}
		}

		public override void Initialize() {
			base.Initialize();
		}

		public override void Reset() {
			background_mountain_distance = 0f;
			didShowFirstMountain = false;
			IsActive = false;
			base.Reset();
		}

		public override void Update(GameTime gameTime) {
			// The distance only grows toward the launch threshold if BackgroundSpeedX is negative.
			// Each launch resets it to zero, so at most one mountain starts per frame.
			background_mountain_distance -= GameLevelScreen.BackgroundSpeedX * BACKGROUND_SPEED_MULTIPLIER_MID * (float)gameTime.ElapsedGameTime.TotalSeconds;
			foreach (Sprite mountainSprite in background_mountains) {
				if (!mountainSprite.Enabled) {
					if (IsActive && background_mountain_distance >= mountainSprite.Width * 0.5f) {
						// Start a new mountain
						background_mountain_distance = 0f;
						mountainSprite.Color = this.Color;
						mountainSprite.Enabled = true;
						// The random height factor is scaled by screen height over 512. For
						// example, a height of 1024 doubles the 0.25–1.5 range.
						mountainSprite.ScaleY = Randomizer.NextFloat(0.25f, 1.5f) * ScreenDimensions.Height / 512.0f;
						if (!didShowFirstMountain) {
							// The first mountain after Reset always gets the tallest fixed scale
							// of 2.109375, whatever the screen height.
							mountainSprite.ScaleY= 1.5f*1.40625f;
							didShowFirstMountain = true;
						}
						mountainSprite.Position = new Vector2(ScreenDimensions.Width + mountainSprite.Width / 2, ScreenDimensions.Height - mountainSprite.Height / 3.0f);
						float scalar = Randomizer.NextFloat(1.0f, 1.5f);
						mountainSprite.Velocity = new Vector2(GameLevelScreen.BackgroundSpeedX * BACKGROUND_SPEED_MULTIPLIER_MID * scalar, 0);
						mountainSprite.Visible = true;
						// Depth drops by up to 0.00015 as the speed scalar rises from 1 to 1.5.
						mountainSprite.Depth = Depth - scalar * 0.0001f;
					}
				} else {
					mountainSprite.Color = this.Color;
					// A mountain is marked inactive once its center is half its width past the
					// left edge.
					if (mountainSprite.Position.X < -mountainSprite.Width / 2) {
						mountainSprite.IsActive = false;
					}
				}
			}
			base.Update(gameTime);
		}
	}
}
