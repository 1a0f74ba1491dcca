/*
 * Draws an enemy as a five-frame animation with a second five-frame sprite layered on top. Each
 * update copies this sprite's frame, position, rotation and scale onto the overlay, and hides the
 * overlay while frame 3 is showing.
 */
using Rocketgirl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RighteousRocket
{
    class EnemySprite : AnimatedSprite
    {
        AnimatedSprite overlaySprite;

        /// <summary>
        /// The two frame lists line up index for index, because Update copies FrameIndex straight
        /// across to the overlay.
        /// </summary>
        public EnemySprite(Game game)
            : base(game)
        {
            Depth = GameLevelScreen.DEPTH_ENEMIES;
            AddFrame("enemy");
            AddFrame("pixel_white");
            AddFrame("pixel_white");
            AddFrame("pixel_white");
            AddFrame("enemy5");
            overlaySprite = new AnimatedSprite(game);
            overlaySprite.AddFrame("enemy_overlay");
            overlaySprite.AddFrame("pixel_white");
            overlaySprite.AddFrame("pixel_white");
            overlaySprite.AddFrame("pixel_white");
            overlaySprite.AddFrame("pixel_white");
            components.Add(overlaySprite);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (FrameIndex == 3)
            {
                overlaySprite.Enabled = false;
                overlaySprite.Visible = false;
            }
            else
            {
                overlaySprite.Enabled = true;
                overlaySprite.Visible = true;
                overlaySprite.FrameIndex = FrameIndex;
            }
            // Recomputed each update from the current Depth, so the overlay's layer depth stays
            // 0.001 smaller than its parent's even if Depth changes.
            overlaySprite.Depth = Depth - 0.001f;
            overlaySprite.Position = Position;
            overlaySprite.Rotation = Rotation;
            overlaySprite.Scale = Scale;
        }
    }
}
