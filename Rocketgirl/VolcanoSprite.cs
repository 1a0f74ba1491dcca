/*
 * Animates a volcano that eases toward a point below screen center once shown. After Smoke, it
 * emits pooled smoke puffs until it erupts. Erupt switches to the erupting frame, launches four
 * plume sprites, plays the loaded sound and shakes the global camera. While erupting, it
 * occasionally throws one of ten pooled rocks. Erupt, Smoke and Show each act only once until
 * Reset clears their flags. LoadContent must run before Erupt, since it loads the sound.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl {
	public class VolcanoSprite : AnimatedSprite {
		private List<Sprite> plumeSprites = new List<Sprite>();
		private List<Sprite> smokeSprites = new List<Sprite>();
		private List<Sprite> volcanoRocks = new List<Sprite>();
		private bool didErupt;
		private bool didSmoke;
		private bool isErupting;

		private SoundEffect volcanoSoundEffect;
		public new float Depth {
			get {
				return base.Depth;
			}
			set {
				base.Depth = value;
				foreach (Sprite sprite in plumeSprites) {
					// The plume at index i gets Depth minus 0.0001 × (i + 1), stacking each plume
					// below the last.
					sprite.Depth = Depth - 0.0001f - plumeSprites.IndexOf(sprite) * 0.0001f;
				}
		   }
		}

		public bool DidErupt {
			get {
				return didErupt;
			}
		}

		public Color SmokeColor;

		public VolcanoSprite(Game game)
			: base(game) {
			AddFrame("volcano");
			AddFrame("volcano_erupting");
			MinFrameIndex = 0;
			MaxFrameIndex = 1;
			for (int i = 0; i < 4; i++) {
				Sprite sprite = new Sprite(game, "volcano_smoke");
				sprite.IsActive = false;
				plumeSprites.Add(sprite);
				components.Add(sprite);
			}
			for (int i = 0; i < 50; i++) {
				Sprite sprite = new Sprite(game, "smoke");
				sprite.IsActive = false;
				smokeSprites.Add(sprite);
				components.Add(sprite);
			}
			for (int i = 0; i < 10; i++) {
				VolcanoRockSprite rock = new VolcanoRockSprite(game);
				rock.IsActive = false;
				volcanoRocks.Add(rock);
				components.Add(rock);
			}
			// Reset runs here so the volcano starts hidden at its off-screen start position.
			Reset();
		}

		public void Erupt() {
			if (didErupt) {
				return;
			}
			didErupt = true;
			isErupting = true;
			FrameIndex = 1f;
			foreach (Sprite sprite in plumeSprites) {
				sprite.Alpha = 0.7f;
				sprite.AlphaVelocity = -0.01f + Randomizer.NextFloat(0.0f, 0.02f);
				sprite.IsActive = true;
				sprite.Scale = 3f + Randomizer.NextFloat(-0.5f , 0.5f);
				// Each plume is placed relative to the volcano and sized from its own height.
				sprite.Position = Position + new Vector2(0f, -sprite.Height / 2f + 50f);
				sprite.ScaleVelocity = 0.25f + Randomizer.NextFloat(-0.1f ,0.1f);
				sprite.Velocity = new Vector2(0f, 10f);
				// This sets the volcano's own velocity, not the plume's, and it repeats on every
				// pass.
				Velocity = new Vector2(0f, 10f);
			}
			volcanoSoundEffect.Play();
			// The shake stays on until every plume passes scale 7 in Update, or until Reset.
			MyGame.GlobalCamera2D.Jitter = new Vector2(10f, 10f);
			MyGame.GlobalCamera2D.JitterEnabled = true;
		}

		public void Smoke() {
			if (didSmoke) {
				return;
			} else {
				didSmoke = true;
				SmokeColor = Color.LightGray;
			}
		}
		
		public override void Initialize() {
			base.Initialize();
		}

		protected override void LoadContent() {
			volcanoSoundEffect = Game.Content.Load<SoundEffect>("volcanosound");
			base.LoadContent();
		}

		public override void Reset() {
			didErupt = false;
			didSmoke = false;
			FrameIndex = 0f;
			IsActive = false;
			// An eruption cut short takes its shake with it.
			if (isErupting) {
				MyGame.GlobalCamera2D.JitterEnabled = false;
			}
			isErupting = false;
			foreach (Sprite sprite in plumeSprites) {
				sprite.IsActive = false;
			}
			// The volcano starts at Y 1104 and rises toward its target once Show sets IsActive.
			Position = new Vector2(ScreenDimensions.MidX, 1104);
			base.Reset();
		}

		public void Show() {
			if (IsActive) {
				return;
			} else {
				IsActive = true;
			}
		}

		public override void Update(GameTime gameTime) {
			if (IsActive) {
				// Velocity is one-sixth of the remaining offset, so the volcano slows as it nears
				// the target. For example, 600 pixels away gives 100.
				Velocity = (new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY + 200f) - Position) / 6.0f;
			}
			if (isErupting) {
				bool allScaled = true;
				foreach (Sprite sprite in plumeSprites) {
					// A plume that grows past scale 7 starts fading quickly. The shake stops only
					// when all four have passed that scale.
					if (sprite.Scale > 7.0f) {
						sprite.AlphaVelocity = -0.25f;
					} else {
						allScaled = false;
					}
					
				}
				if (allScaled) {
					isErupting = false;
					MyGame.GlobalCamera2D.JitterEnabled = false;
				}
			}
			// Rock spawns use OneIn, so their rate is adjusted by frame rate.
			if (isErupting && Randomizer.OneIn(30)) {
				VolcanoRockSprite rock = (VolcanoRockSprite)GameLevelScreen.nextSpriteFromArray(volcanoRocks);
				if (rock != null) {
					// Rocks are placed in front of the volcano by a fixed 0.009 depth offset.
					rock.Depth = Depth - 0.009f;
					rock.Show(new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY));
				}
			}
			// Smoke is emitted only after Smoke and before Erupt, so it stops once the volcano
			// erupts.
			if (didSmoke && !didErupt) {
				Sprite sprite = GameLevelScreen.nextSpriteFromArray(smokeSprites);
				if (sprite != null) {
					sprite.Alpha = 0.8f;
					// The bounds are reversed, giving a fade rate between -0.5 and -0.1.
					sprite.AlphaVelocity = Randomizer.NextFloat(-0.1f,-0.5f);
					sprite.Color = SmokeColor;
					sprite.Depth = Depth + 0.001f;
					sprite.IsActive = true;
					if (didErupt) {
						sprite.Position = new Vector2(Randomizer.NextFloat(0f, ScreenDimensions.Width), ScreenDimensions.Height);
					} else {
						sprite.Position = Position + new Vector2(0f, -Height / 2f + 200.0f);
					}
					sprite.RotationVelocity = Randomizer.NextFloat(-1f, 1f);
					sprite.Scale = 0.25f;
					sprite.ScaleVelocity = Randomizer.NextFloat(0.1f, 0.5f);
					// Smoke rises at 50–100 upward and drifts left under a negative X
					// acceleration.
					sprite.Velocity = new Vector2(Randomizer.NextFloat(-25f, 25f), Randomizer.NextFloat(-50f, -100f));
					sprite.Acceleration = new Vector2(Randomizer.NextFloat(-20f, -10f), 0f);
				}
			}
			base.Update(gameTime);
		}
	}
}
