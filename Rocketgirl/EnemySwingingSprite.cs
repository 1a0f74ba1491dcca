/*
 * Animates an enemy swinging on a rope through a half circle below an anchor point, with a line
 * sprite running from above the screen to the enemy's head. Show picks a random direction, speed,
 * size and front or rear view. Update advances the rope angle and derives position, frame and
 * scale from it, then hides the enemy once the angle passes the end of the arc.
 */
using Microsoft.Xna.Framework;
using System;

namespace Rocketgirl
{
    public class EnemySwingingSprite : AnimatedSprite
    {
        private float baseScale;
        private LineSprite ropeSprite;
        private float ropeAngle;
        private float ropeAngleVelocity;
        private Vector2 ropeAnchorPosition;
        private float ropeLength = 600f;

        /// <summary>
        /// Frames 0 to 29 are the front view and 30 to 59 the rear view; Show picks between them
        /// through MinFrameIndex.
        /// </summary>
        public EnemySwingingSprite(Game game)
            : base(game)
        {
            for (int i = 1; i <= 30; i++)
            {
                base.AddFrame("enemy_swinging_" + i.ToString("D4"));
            }
            for (int j = 1; j <= 30; j++)
            {
                base.AddFrame("enemy_swinging_rear_view_" + j.ToString("D4"));
            }
            this.ropeSprite = new LineSprite(game);
            this.ropeSprite.Color = Color.LawnGreen;
            base.components.Add(this.ropeSprite);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void Show(Vector2 targetPosition)
        {
            base.Enabled = true;
            base.FrameIndex = 0f;
            base.FlipHorizontally = Randomizer.CoinFlip();
            // Flipped swings go from angle 0 up to pi, and other swings from pi down to 0. At pi/2
            // radians per second, scaled by 0.8 to 1.2, one swing lasts about 1.7 to 2.5 seconds.
            this.ropeAngle = this.FlipHorizontally ? 0f : MathHelper.Pi;
            this.ropeAngleVelocity = this.FlipHorizontally ? MathHelper.PiOver2 : -MathHelper.PiOver2;
            this.ropeAngleVelocity *= Randomizer.NextFloat(0.8f, 1.2f);
            this.ropeAnchorPosition = targetPosition;
            base.Visible = true;
            if (Randomizer.CoinFlip())
            {
                base.MinFrameIndex = 30;
                base.MaxFrameIndex = 59;
                this.baseScale = Randomizer.NextFloat(1f, 2f);
            }
            else
            {
                base.MinFrameIndex = 0;
                base.MaxFrameIndex = 29;
                this.baseScale = Randomizer.NextFloat(1f, 3f);
            }
        }

        public override void Update(GameTime gameTime)
        {
            this.ropeAngle += this.ropeAngleVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Once past the end of the arc the sprite is disabled, but the rest of this update
            // still runs.
            if ((this.FlipHorizontally && (this.ropeAngle > MathHelper.Pi)) || (!this.FlipHorizontally && (this.ropeAngle < 0f)))
            {
                base.Enabled = false;
                base.Visible = false;
            }
            // With y growing downward, sin is positive between 0 and pi, so the enemy hangs below
            // the anchor on a radius of 600.
            base.Position = this.ropeAnchorPosition + new Vector2(((float)Math.Cos(this.ropeAngle)) * this.ropeLength, ((float)Math.Sin(this.ropeAngle)) * this.ropeLength);
            if (this.FlipHorizontally)
            {
                // Maps the 0..pi sweep onto 30 frames; for example, a flipped swing at pi/2 gives
                // MinFrameIndex + 15.
                base.FrameIndex = base.MinFrameIndex + ((this.ropeAngle * 30f) / MathHelper.Pi);
            }
            else
            {
                base.FrameIndex = base.MinFrameIndex + (((MathHelper.Pi - this.ropeAngle) * 30f) / MathHelper.Pi);
            }
            // The front view grows from a third of baseScale to full size over the swing; for a
            // flipped swing, angle 0 gives (-1+2)/3 = 1/3 and pi gives 1. The rear view shrinks
            // from 1.5 times baseScale to half of it.
            if (base.MinFrameIndex == 0)
            {
                if (this.FlipHorizontally)
                {
                    base.Scale = this.baseScale * ((-((float)Math.Cos(this.ropeAngle)) + 2f) / 3f);
                }
                else
                {
                    base.Scale = this.baseScale * (((float)Math.Cos(this.ropeAngle)) + 2f) / 3f;
                }
            }
            else if (this.FlipHorizontally)
            {
                base.Scale = this.baseScale * (((float)Math.Cos(this.ropeAngle)) + 2f) / 2f;
            }
            else
            {
                base.Scale = this.baseScale * (-((float)Math.Cos(this.ropeAngle)) + 2f) / 2f;
            }
            this.ropeSprite.Depth = base.Depth + 0.0001f;
            this.ropeSprite.ScaleY = base.Scale;
            // The rope starts a full screen height above the anchor and ends 161 scaled units
            // above the enemy's Position.
            this.ropeSprite.SourcePoint = this.ropeAnchorPosition - new Vector2(0f, (ScreenDimensions.Height * 1f));
            this.ropeSprite.TargetPoint = base.Position + new Vector2(0f, ((1f * -161f) * base.Scale));
            base.Update(gameTime);
        }
    }
}
