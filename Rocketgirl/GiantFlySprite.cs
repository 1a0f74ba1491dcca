/*
 * An animated fly that, after Reset, enters from below the screen at scale 5 and springs toward a
 * random target position and scale. About once in 60 updates it picks a new target, and about once
 * in 240 it exits toward the lower left and switches itself off. TargetPosition and TargetScale
 * are written by Reset, Update and Exit and read by the spring step. The constructor leaves it
 * disabled and hidden, so Reset must run before it shows.
 */
using Microsoft.Xna.Framework;

namespace Rocketgirl
{
	public class GiantFlySprite : AnimatedSprite
	{
		public Vector2 TargetPosition;
		public float TargetScale;

		/// <summary>
		/// Set by Exit and cleared by Reset; while set, random retargeting stops so the exit target
		/// is kept.
		/// </summary>
		bool isExiting = false;

		public GiantFlySprite (Game game)
			: base(game)
		{
	
			// Loads 30 frames with four-digit suffixes from 0001 to 0030, which become frame
			// indices 0 to 29.
			for (int i = 1; i <= 30; i++) {
				AddFrame ("giant_fly_" + i.ToString ("D4"));
			}
			
			MinFrameIndex = 0;
			MaxFrameIndex = 29;

			DebugName = "giant_fly";
			Enabled = false;
			ShouldDisableAutomatically = true;
			Visible = false;
		}

		public override void Initialize ()
		{
			base.Initialize ();
		}

		public void	Exit() {
			if (isExiting)
				return;
		
			isExiting = true;
			TargetPosition = new Vector2 (-1280, 2000);
		}
		
		protected override void LoadContent ()
		{
			base.LoadContent ();
		}
		
		public override void Reset ()
		{
			base.Reset ();
			isExiting = false;
			Alpha = 1.0f;
			Enabled = true;
			Visible = true;
			FrameIndex = 0;
			FrameIndexVelocity = Randomizer.NextFloat (1f, 4f);
			Rotation = Randomizer.NextFloat (-0.1f, 0.1f);
			Scale = 5;
			Position = new Vector2 (Randomizer.NextFloat (0f, ScreenDimensions.Width), ScreenDimensions.Height + Height / 2);
			TargetScale = 2;
			TargetPosition = new Vector2 (0 + Randomizer.NextFloat (0f, ScreenDimensions.Width), Randomizer.NextFloat (0f, ScreenDimensions.Height));
		}
		
		public override void Update (GameTime gameTime)
		{
			if (!Enabled || !Visible)
				return;
		
			// This does not return, so the current update still runs after the fly is switched
			// off.
			if (isExiting && Position.X < -256) {
				Enabled = false;
				Visible = false;
			}
			
			if (Randomizer.OneIn (60) && !isExiting) {
			}
			
			var elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
			var desiredElapsedSeconds = 1.0f / 60.0f;
			// At 60 fps the multiplier is 1; at 30 fps, elapsed is about 0.0333 s, so it is 2.
			var multiplier = elapsedSeconds / desiredElapsedSeconds;
			
			// Acceleration is set against the current velocity, more strongly on Y (-3) than on X
			// (-2).
			Acceleration = new Vector2 (Velocity.X * -2f, Velocity.Y * -3) * multiplier; 
			// Velocity gains a third of the remaining distance to the target each step. For
			// example, if the target is 300 px to the right, X velocity grows by 100 per step at
			// 60 fps.
			Velocity += new Vector2 ((TargetPosition.X - Position.X) / 3.0f, (TargetPosition.Y - Position.Y) / 3.0f) * multiplier; 
			
			ScaleAcceleration = ScaleVelocity * -2f * multiplier;
			// Scale follows the same pattern: a third of the gap to TargetScale is added, and
			// ScaleVelocity is damped by -2.
			ScaleVelocity += (TargetScale - Scale) / 3 * multiplier;
			
			if (Randomizer.OneIn (60) && !isExiting) {
				TargetScale = Randomizer.NextFloat (0.8f, 2);
				TargetPosition = new Vector2 (0 + Randomizer.NextFloat (0f, ScreenDimensions.Width), ScreenDimensions.Height - Randomizer.NextFloat (0f, ScreenDimensions.Height));
			}
			
			var oldFrameIndexVelocity = FrameIndexVelocity;
			base.Update (gameTime);
			// If the base update leaves FrameIndexVelocity at zero, the animation restarts at
			// MinFrameIndex with the saved speed, which loops it.
			if (FrameIndexVelocity == 0) {
				FrameIndex = MinFrameIndex;
				FrameIndexVelocity = oldFrameIndexVelocity;
			
			}
			
			if (Randomizer.OneIn (240)) {
				Exit ();
			}
			
			if (Scale < 0.5f)
				Scale = 0.5f;
			
			// The centre is held at least a quarter of the sprite height above the bottom edge.
			// This also clamps the exit target's Y of 2000, so an exiting fly slides left along
			// the bottom.
			if(Position.Y > ScreenDimensions.Height - Height * 0.25f) {
				Position = new Vector2(Position.X, ScreenDimensions.Height - Height * 0.25f);
			}
			
		}
	}
}
