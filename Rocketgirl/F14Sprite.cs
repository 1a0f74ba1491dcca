using Microsoft.Xna.Framework;

namespace Rocketgirl
{
    /// <summary>
    /// A jet flying out of the distance: as Scale grows from 0.1 to 1 its Depth moves from
    /// MaxDepth, far behind, to MinDepth in front.
    /// </summary>
    public class F14Sprite : Sprite
    {
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        public F14Sprite(Game game)
            : base(game, "f14")
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Depth = MathHelper.Lerp(MaxDepth, MinDepth, MathHelper.Clamp((Scale - 0.1f) / 0.9f, 0, 1));

            // Past the left edge the jet frees its place in the pool.
            if (Position.X + Width / 2 < ScreenDimensions.LeftEdge)
            {
                IsActive = false;
            }
        }
    }
}
