/*
 * Draws an enemy as a five-frame body plus a five-frame overlay child, and each Update copies the
 * body's frame, position, rotation, scale and depth onto the overlay.
 */
using Microsoft.Xna.Framework;

namespace Rocketgirl
{
    internal class EnemySprite : AnimatedSprite
    {
        private AnimatedSprite overlaySprite;
        /// <summary>
        /// Frames match by index in both sprites: 0 is the enemy image, 1 to 3 are a white pixel,
        /// and 4 is the enemy5 image, so copying FrameIndex picks the overlay for the same body
        /// frame.
        /// </summary>
        public EnemySprite(Game game)
            : base(game)
        {
            base.Depth = 0.25f;
            base.AddFrame("enemy");
            base.AddFrame("pixel_white");
            base.AddFrame("pixel_white");
            base.AddFrame("pixel_white");
            base.AddFrame("enemy5");
            this.overlaySprite = new AnimatedSprite(game);
            this.overlaySprite.AddFrame("enemy_overlay");
            this.overlaySprite.AddFrame("pixel_white");
            this.overlaySprite.AddFrame("pixel_white");
            this.overlaySprite.AddFrame("pixel_white");
            this.overlaySprite.AddFrame("enemy5_overlay");
            base.components.Add(this.overlaySprite);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // On frame 3 the overlay is turned off, so only the body's white pixel draws.
            if (base.FrameIndex == 3f)
            {
                this.overlaySprite.Enabled = false;
                this.overlaySprite.Visible = false;
            }
            else
            {
                this.overlaySprite.Enabled = true;
                this.overlaySprite.Visible = true;
                this.overlaySprite.FrameIndex = base.FrameIndex;
            }
            this.overlaySprite.Color = Color.White;
            this.overlaySprite.Depth = base.Depth - 0.001f;
            this.overlaySprite.Position = base.Position;
            this.overlaySprite.Rotation = base.Rotation;
            this.overlaySprite.Scale = base.Scale;
        }
    }
}
