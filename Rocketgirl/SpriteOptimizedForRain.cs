/*
 * A pared-down sprite used for raindrops. Its Update skips the base Sprite update, moving the drop
 * by velocity and acceleration only and doing nothing while the game is paused.
 */
using Microsoft.Xna.Framework;


namespace Rocketgirl
{
    // Optimized sprite for rain; we avoid overriding the default draw method
    public class SpriteOptimizedForRain : Sprite
    {

        public SpriteOptimizedForRain(Game game, string newTextureName)
            : base(game, newTextureName)
        {
        }


        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            if (((MyGame)Game).IsPaused)
            {
                return;
            }


            float secondsSinceLastUpdate = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Frame time is capped at 0.05 seconds, so a 200 ms stall moves a drop only as far as
            // 50 ms would.
            if (secondsSinceLastUpdate > 0.05f)
            {
                secondsSinceLastUpdate = 0.05f;
            }

            // Position advances with the old velocity before velocity takes on acceleration, so
            // each step uses the velocity from the start of the frame.
            this.position.X += velocity.X * secondsSinceLastUpdate;
            this.position.Y += velocity.Y * secondsSinceLastUpdate;

            this.velocity.X += Acceleration.X * secondsSinceLastUpdate;
            this.velocity.Y += Acceleration.Y * secondsSinceLastUpdate;
        }

    }

}
