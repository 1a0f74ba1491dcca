/*
 * Animates the T-rex. Each Roar plays a 30-frame go-and-back animation once. A sine step offset is
 * added to Position only while updating and drawing, and Hit tints it red for two updates. Exit
 * sends it left until it is off screen, and the position properties give fixed points relative to
 * the stored Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Rocketgirl
{
    public class TRexSprite : AnimatedSprite
    {

        private bool isDead;
        private bool isExiting;
        private float stepPosition;
        private float stepDeltaY;
        private List<Sprite> markers = new List<Sprite>();

        public override BoundingBox BoundingBox
        {
            get
            {
                // The box spans two corner points rotated with the sprite at 150 and 60 units from
                // Position, so it follows Rotation; each axis takes the smaller of the two as Min.
                boundingBox.Min.X = Position.X + (float)Math.Cos(Rotation + 4.8f) * 150f;
                boundingBox.Min.Y = Position.Y + (float)Math.Sin(Rotation + 4.8f) * 150f;
                boundingBox.Max.X = Position.X + (float)Math.Cos(Rotation + 0.2f) * 60f;
                boundingBox.Max.Y = Position.Y + (float)Math.Sin(Rotation + 0.2f) * 60f;
                Vector3 corner = boundingBox.Min;
                boundingBox.Min = Vector3.Min(corner, boundingBox.Max);
                boundingBox.Max = Vector3.Max(corner, boundingBox.Max);

                return boundingBox;
            }
        }

        public Vector2 HeadPosition
        {
            get { return Position + new Vector2(0f, -160f); }
        }

        public bool IsDead
        {
            get { return isDead; }
        }

        public bool IsRoaring
        {
            // A nonzero FrameIndex means a roar is playing, because Update returns the index to 0
            // at the end of the animation.
            get { return FrameIndex > 0f && FrameIndex <= 58f; }
        }

        public Vector2 ShooterPosition
        {
            // At Rotation 0 this point is about (162, -252) from Position, which is up and to the
            // right with y growing downward.
            get { return Position + new Vector2((float)Math.Cos(Rotation - 1f) * 300, (float)Math.Sin(Rotation - 1f) * 300); }
        }
        public Vector2 TargetPosition
        {
            get { return Position; }
        }

        /// <summary>
        /// Frames 1, 3, …, 29 followed by 29, 27, …, 1 give 30 frames that go and come back.
        /// Dividing by 1024 makes a 1024-pixel frame draw at TREX_WIDTH by TREX_HEIGHT.
        /// </summary>
        public TRexSprite(Game game)
            : base(game)
        {
            for (int i = 1; i <= 30; i += 2)
            {
                AddFrame("trex_" + i.ToString("D4"));
            }
            for (int j = 29; j >= 1; j -= 2)
            {
                AddFrame("trex_" + j.ToString("D4"));
            }
            ScaleX = Constants.TREX_WIDTH / 1024f;
            ScaleY = Constants.TREX_HEIGHT / 1024f;
        }

        public void Exit()
        {
            if (isExiting)
            {
                return;
            }
            isExiting = true;
            // Repeat calls are ignored. Update hides the sprite once Position.X is less than minus
            // half its Width.
            Velocity = new Vector2(-640f, 0f);
        }

        public void Hit()
        {
            Color = new Color(255, 0, 0);
        }
        public override void Draw(GameTime gameTime)
        {
            // The step offset is applied only for drawing, so callers always see the stored,
            // unshifted Position.
            Position += new Vector2(0f, stepDeltaY);
            base.Draw(gameTime);
            Position -= new Vector2(0f, stepDeltaY);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Reset()
        {
            isDead = false;
            isExiting = false;
            stepPosition = 0f;
            base.Reset();
        }

        public void Roar()
        {
            FrameIndexVelocity = 0.25f;
        }
        public override void Update(GameTime gameTime)
        {
            if (isExiting && Position.X < -(Width / 2f))
            {
                base.Enabled = false;
                base.Visible = false;
            }
            // 12.566371 is 4π, giving two step cycles per second; the offset swings ±36 units (720
            // / 20).
            stepPosition += 12.566371f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            stepDeltaY = (float)Math.Sin(stepPosition) * 720f / 20f;
            Position += new Vector2(0f, stepDeltaY);
            base.Update(gameTime);
            // The base update and this clamp both work on the stepped position, and the offset is
            // removed afterwards.
            Rotation = MathHelper.Clamp(Rotation, -0.5262168f, 0.5262168f);
            Position -= new Vector2(0f, stepDeltaY);

            // Roar sets FrameIndexVelocity; reaching frame 29 returns to 0 and stops, so one Roar
            // plays one pass.
            if (!isDead && (FrameIndex >= 29f))
            {
                FrameIndex = 0f;
                FrameIndexVelocity = 0f;
            }
            // Hit sets (255, 0, 0), and each update lowers every channel by one, with the
            // constructor clamping G and B at 0. After two updates the color is (253, 0, 0) and it
            // returns to white.
            if (Color != Color.White)
            {
                Color = new Color(Color.R - 1, Color.G - 1, Color.B - 1);
                if (Color == new Color(253, 0, 0))
                {
                    Color = Color.White;
                }
            }
        }
    }
}
