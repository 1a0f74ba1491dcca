/*
 * Drives an animated enemy figure that swoops in from the right toward a target point and back
 * out. Show places it off-screen to the right with a leftward velocity and a rightward
 * acceleration. Update derives scale, vertical position and animation frame from its horizontal
 * distance to the target. IsFiring is raised only while the figure is within about one eighteenth
 * of RightEdge of the target. It disables itself once it has moved back past the right edge.
 */
using Microsoft.Xna.Framework;
using System;


namespace Rocketgirl
{
    public class ForegroundShooterSprite : AnimatedSprite
    {

        public ForegroundShooterSprite(Game game)
            : base(game)
        {
            int frameCount = 0;
            // Ten frames named with four-digit indices (0001 to 0010) are loaded, so MaxFrameIndex
            // ends up 9.
            for (int i = 1; i <= 10; i++)
            {
                base.AddFrame("enemy_shooting_" + i.ToString("D4"));
                frameCount++;
            }

            base.MinFrameIndex = 0;
            base.MaxFrameIndex = frameCount - 1;
        }


        public override void Initialize()
        {
            base.Initialize();
        }


        public void Show(Vector2 targetPosition)
        {
            this._targetPosition = targetPosition;
            this.IsFiring = false;

            Enabled = true;
            this.FrameIndex = 0f;
            this.Scale = 3f;
            // The starting x is shifted by the target's offset from screen center, so the
            // off-screen start sits the same distance right of the edge as the target sits right
            // of center.
            this.Position = new Vector2(ScreenDimensions.RightEdge + Width / 2f + (this._targetPosition.X - ScreenDimensions.MidX), this._targetPosition.Y);
            // The velocity and acceleration are multiples of RightEdge; at these rates Velocity.X
            // turns positive after 1.5625 / 1.1328125, about 1.38 seconds.
            this.Velocity = new Vector2(-ScreenDimensions.RightEdge * 1.5625f, 0f);
            this.Acceleration = new Vector2(ScreenDimensions.RightEdge * 1.1328125f, 0f);
            Visible = true;

            // Firing cadence is one second, taken from FIRING_FREQUENCY_IN_SECONDS.
            this.timeUntilFire = TimeSpan.FromSeconds(ForegroundShooterSprite.FIRING_FREQUENCY_IN_SECONDS);
        }


        public override void Update(GameTime gameTime)
        {
            if (!base.Enabled)
            {
                return;
            }


            // Scale girl based off position
            this.Scale = 2f + (MathHelper.PiOver2 * MathHelper.Distance(Position.X, this._targetPosition.X) / (ScreenDimensions.RightEdge * 0.5f));


            // Move girl towards the bottom
            this.Position = new Vector2(Position.X, this._targetPosition.Y + Height / 4f * (MathHelper.PiOver2 * MathHelper.Distance(Position.X, this._targetPosition.X) / (ScreenDimensions.RightEdge * 0.5f)));


            // At distance 0 this gives 9 * 9 / 8 = 10.125, and it reaches 9 when the normalized
            // distance is 1/9; with a half-screen normalizer that is within RightEdge / 18 of the
            // target.
            this.FrameIndex = (MaxFrameIndex - MaxFrameIndex * (MathHelper.Distance(Position.X, this._targetPosition.X) / (ScreenDimensions.RightEdge * 0.5f))) * 9f / 8f;
            if ((int)this.FrameIndex >= MaxFrameIndex)
            {
                this.IsFiring = true;
            }
            else
            {
                this.IsFiring = false;
            }


            // Removal waits until the figure is moving right again as well as fully off the right
            // edge, so the off-screen starting position in Show does not trigger it.
            if (Position.X > ScreenDimensions.RightEdge + Width / 2f && Velocity.X > 0f)
            {
                Enabled = false;
                Visible = false;
            }


            base.Update(gameTime);
        }


        public bool IsFiring;


        private Vector2 _targetPosition;


		private static float FIRING_FREQUENCY_IN_SECONDS = 1f;
        private TimeSpan timeUntilFire;
    }

}
