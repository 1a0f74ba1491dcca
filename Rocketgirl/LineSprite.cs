using Microsoft.Xna.Framework;
using System;


namespace Rocketgirl
{
    /// <summary>
    /// Stretches a one-pixel white texture into a line between SourcePoint and TargetPoint. Each
    /// update it places the sprite at the midpoint, rotates it to the segment's angle and sets
    /// ScaleX to the segment's length. ScaleY is left alone, so thickness is set elsewhere.
    /// </summary>
    public class LineSprite : Sprite
    {

        public LineSprite(Game game)
            : base(game, "pixel_white")
        {
        }


        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            // Example: source (0, 0) and target (30, 40) give Position (15, 20), Rotation
            // atan2(40, 30), about 0.927 radians, and ScaleX 50.
            Vector2 targetPoint = TargetPoint;
            Vector2 sourcePoint = SourcePoint;
            Vector2 difference = targetPoint - sourcePoint;

            Position = (sourcePoint + targetPoint) / 2f;
            Rotation = (float)Math.Atan2(difference.Y, difference.X);
            ScaleX = difference.Length();

            base.Update(gameTime);
        }


        public Vector2 SourcePoint;
        public Vector2 TargetPoint;
    }

}
