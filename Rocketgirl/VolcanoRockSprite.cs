/*
 * Draws a volcanic rock that is thrown up, falls under gravity and leaves a trail of puffs. It
 * owns fifty pooled puff sprites. Show launches the rock. While the rock stays within half its
 * size of the screen, each Update emits one free puff. Once the rock leaves and no puff is
 * visible, it deactivates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Rocketgirl {
	public class VolcanoRockSprite : Sprite {
		private List<Sprite> puffs = new List<Sprite>();

		public new float Depth {
			get {
				return base.Depth;
			}
			set {
				base.Depth = value;
				foreach (Sprite sprite in puffs) {
					// The bounds are reversed, so each puff lands between 0.0009 and 0.001 above
					// the rock.
					sprite.Depth = value + Randomizer.NextFloat(0.001f, 0.0009f);
				}
			}
		}

		public VolcanoRockSprite(Game game)
			: base(game, "meteor") {
			IsActive = false;
			for (int i = 0; i < 50; i++) {
				Sprite puff = new Sprite(Game, "puff");
				puff.Enabled = false;
				puff.Visible = false;
				puffs.Add(puff);
				components.Add(puff);
			}
		}

		public override void Initialize() {
			base.Initialize();
		}

		public void Show(Vector2 position) {
			IsActive = true;
			Alpha = 0.1f;
			AlphaVelocity = 1f;
			Position = position;
			RotationVelocity = Randomizer.NextFloat(-5f, 5f);
			Scale = 0.01f;
			ScaleVelocity = 0.3f;
			// A negative Y velocity with a positive Y acceleration makes the rock rise and then
			// fall back.
			Velocity = new Vector2(Randomizer.NextFloat(-300f, 300f), Randomizer.NextFloat(-600f, -100f));
			Acceleration = new Vector2(0f, 300f);
		}

		public override void Update(GameTime gameTime) {
			if (Position.X >= -Width / 2 && Position.X <= ScreenDimensions.Width + Width / 2 && Position.Y >= -Height / 2 && Position.Y <= ScreenDimensions.Height + Height / 2) {
				// If the pool has no free puff, the code checks for null and no puff is emitted
				// that frame.
				Sprite puff = GameLevelScreen.nextSpriteFromArray(puffs);
				if (puff != null) {
					puff.Depth = Depth - 0.001f;
					puff.Color = Color.White;
					puff.Position = Position;
					puff.Velocity = new Vector2(0, 0);
					// Next(-100, 100) yields -100 through 99 on each axis.
					puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
					// The puff lifetime is between 1 and 3.
					float lifeRange = (float)Randomizer.Instance.NextDouble() * 2f + 1f;
					puff.Alpha = 0.8f * Alpha;
					puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2f;
					puff.Scale = 6f * Scale;
					// The fade rate is chosen so alpha reaches zero after lifeRange. For example,
					// alpha 0.8 with life 2 gives -0.4.
					puff.AlphaVelocity = -puff.Alpha / lifeRange;
					puff.ScaleVelocity = 3.4f / lifeRange;
					puff.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2f;
				}
			} else if (GameLevelScreen.numVisibleSpritesInArray(puffs) == 0) {
				IsActive = false;
			}
			base.Update(gameTime);
		}
	}
}
