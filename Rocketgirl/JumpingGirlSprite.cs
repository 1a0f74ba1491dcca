/*
 * Advances an animated sprite's frame index by an amount scaled to elapsed time, then runs the
 * base update.
 */
using Microsoft.Xna.Framework;

namespace Rocketgirl
{
	public class JumpingGirlSprite : AnimatedSprite
	{
		public JumpingGirlSprite (Game game)
			: base(game)
		{
			
		}

		public override void Initialize ()
		{
			base.Initialize ();
		}

		public override void Update (GameTime gameTime)
		{
			var elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
			// Capping the elapsed time at 0.05 s limits the multiplier to 3, so a long pause
			// cannot skip many frames at once.
			if(elapsedSeconds > 0.05f)
				elapsedSeconds = 0.05f;
			var desiredElapsedSeconds = 1.0f / 60.0f;
			var multiplier = elapsedSeconds / desiredElapsedSeconds;
			
			FrameIndex += FrameIndexVelocity * multiplier;
			FrameIndex -= FrameIndexVelocity / ScreenDimensions.FrameRateScaleFactor;
			
			base.Update (gameTime);

		}
	}
}
