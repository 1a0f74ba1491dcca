/*
 * An animated pteranodon that turns to face its motion relative to the world scroll. It plays its
 * 30 frames back and forth and switches itself off once it is fully past the left edge. It starts
 * disabled and hidden, so other code has to enable it and give it motion.
 */
using System;
using Microsoft.Xna.Framework;

namespace Rocketgirl
{
    public class Pteranodon : AnimatedSprite
    {
        public Pteranodon(Game game)
            : base(game)
        {
            for (int i = 1; i <= 30; i++)
            {
                AddFrame("pteranodon_" + i.ToString("D4"));
            }

            FrameIndex = 0;
            MinFrameIndex = 0;
            MaxFrameIndex = 29;
            FrameIndexVelocity = 0.5f;

            Enabled = false;
            Visible = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            // Combines the sprite's velocity with GameLevelScreen.WorldSpeed, with X negated. A
            // combined velocity of (-5,0) gives atan2(0,5) = 0, so a leftward flyer is not
            // rotated.
            Rotation = (float)Math.Atan2(Velocity.Y + GameLevelScreen.WorldSpeed.Y, -1 * (Velocity.X + GameLevelScreen.WorldSpeed.X));

            var oldFrameIndexVelocity = FrameIndexVelocity;
            base.Update(gameTime);
            // When the base update stops the animation at the end of the range, the saved speed is
            // reversed, so the frames ping-pong.
            if (FrameIndexVelocity == 0)
            {
                FrameIndexVelocity = oldFrameIndexVelocity * -1;
            }

            if (Position.X + this.Width < 0)
            {
                Enabled = false;
                Visible = false;
            }
        }
    }
}
