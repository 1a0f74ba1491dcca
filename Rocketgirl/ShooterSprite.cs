/*
 * Builds a shooter character out of two child sprites, a board and an animated girl, while the
 * sprite itself shows only a blank frame and carries position, velocity and scale. Update maps
 * Rotation to one of 30 aiming frames, places the board at a fixed offset from the girl, and fades
 * hit tints back. Kill switches the girl to a death animation by raising MinFrameIndex to 30, and
 * Reset returns her to aiming mode. GirlIndex 1 or 2 picks which block of the girl's 235 frames is
 * used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    class ShooterSprite : AnimatedSprite
    {
        Sprite board;
        Color board_color;
        AnimatedSprite girl;

        #region Properties

        public bool BoardVisible
        {
            get { return board.Visible; }
            set { board.Visible = value; }
        }

        public override BoundingBox BoundingBox
        {
            get
            {
                // A fixed 120 by 200 box centred on Position; Scale is not applied.
                return new BoundingBox(new Vector3(Position.X - 60, Position.Y - 100, 0),
                                       new Vector3(Position.X + 60, Position.Y + 100, 0));
            }
        }

        int _guitarFrameIndex;
        public int GuitarFrameIndex
        {
            get { return _guitarFrameIndex; }
            set { _guitarFrameIndex = value; }
        }

        /// <summary>
        /// Setting Scale also pushes it to the board and girl, which Reset relies on.
        /// </summary>
        public override float Scale
        {
            get
            {
                return base.Scale;
            }
            set
            {
                base.Scale = value;
                board.Scale = Scale;
                girl.Scale = Scale;
            }
        }
        
        #endregion

        public int GirlIndex = 1;

        public ShooterSprite(Game game)
            : base(game)
        {
            AddFrame("pixel_blank");

            board = new Sprite(Game, "board_shooter");
            board.Depth = 0.27f;
            components.Add(board);

            girl = new AnimatedSprite(Game);
            girl.Depth = 0.25f;
            girl.FlipHorizontally = true;
            girl.FrameIndexVelocity = 0;
            girl.MinFrameIndex = 0;
            girl.Enabled = true;
            girl.Visible = true;

            for (int i = 1; i <= 30; i++)
            {
                girl.AddFrame("shooter1_" + i.ToString("D4"));
            }

            // Frames 30-59 are the death animation and 60-89 are blank white; Kill starts at 30
            // and Update halts playback at 59.
            for (int i = 1; i <= 60; i++)
            {
                if (i <= 30)
                {
                    girl.AddFrame("shooter1_died_" + i.ToString("D4"));
                }
                else
                {
                    girl.AddFrame("pixel_white");
                }
            }


            // Frames 90-144 hold poses 10-20 five times each (1,2,3,2,1 pattern), so Update can
            // pick index 90 + (pose-10)*5 + cycle to animate those poses. Pose n is image n + 1,
            // as in frames 0-29.
            for (int i = 10; i <= 20; i++)
            {
                for (int j = 1; j <= 3; j++)
                {
                    girl.AddFrame("shooter1_" + (i + 1).ToString("D4"));
                }
                for (int j = 2; j >= 1; j--)
                {
                    girl.AddFrame("shooter1_" + (i + 1).ToString("D4"));
                }
            }

            // Frames 145-174 and 175-234 are all pixel_white; these are the aiming and death slots
            // used when GirlIndex is 2.
            for (int i = 1; i <= 30; i++)
            {
                girl.AddFrame("pixel_white");
            }

            for (int i = 1; i <= 60; i++)
            {
                girl.AddFrame("pixel_white");
            }

            components.Add(girl);
        }

        /// <summary>
        /// Update fades both tints back: the girl's red in two updates and the board's white in
        /// five.
        /// </summary>
        public void Hit()
        {
            board.Color = Color.White;
            girl.Color = new Color(255, 0, 0);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void Kill()
        {
            board.Enabled = false;
            board.Visible = false;

            // Each girl's death block starts here; setting MinFrameIndex to 30 is what moves
            // Update into its death branch.
            if (GirlIndex == 1)
            {
                girl.FrameIndex = 30;
            }
            else
            {
                girl.FrameIndex = 175;
            }

            girl.FrameIndexVelocity = 0.25f;
            girl.MinFrameIndex = 30;

            Acceleration = new Vector2(-600, 300);

            IsDead = true;            

            if (IsTrexShooter)
            {
                board.Acceleration = new Vector2(1200, 100);
                Acceleration = new Vector2(600, 300);
            }
        }

        /// <summary>
        /// Same as Kill(), except the body also inherits half the bullet's velocity, set before the
        /// IsTrexShooter branch, which changes only accelerations.
        /// </summary>
        public void Kill(Sprite bullet)
        {
            board.Enabled = false;
            board.Visible = false;
            if (GirlIndex == 1)
            {
                girl.FrameIndex = 30;
            }
            else
            {
                girl.FrameIndex = 175;
            }
            girl.FrameIndexVelocity = 0.25f;
            girl.MinFrameIndex = 30;

            Acceleration = new Vector2(-600, 300);

            IsDead = true;

            Velocity = bullet.Velocity / 2;

            if (IsTrexShooter)
            {
                board.Acceleration = new Vector2(1200, 100);
                Acceleration = new Vector2(600, 300);
            }

        }

        public override void Reset()
        {
            board.Reset();
            board.Enabled = true;
            board.Visible = true;

            girl.MinFrameIndex = 0;
            girl.FrameIndex = 0;
            girl.FrameIndexVelocity = 0;
            IsDead = false;

            tickCounter = 0;

            base.Reset();

            // Reassigning runs the setter again, so the board and girl get this sprite's Scale
            // after their resets.
            Scale = Scale;
        }

        public void SetColor(Color aColor)
        {
            board.Color = aColor;
            board_color = aColor;
        }

        public void SetDepth(float new_depth)
        {
            girl.Depth = new_depth;
            board.Depth = girl.Depth + 0.02f;
            Depth = new_depth;
        }

        long tickCounter;

        public Color ShotColor;
        public bool IsTrexShooter;

        public override void Update(GameTime gameTime)
        {
            tickCounter++;

            if (girl.Color != Color.White)
            {
                // Red drops 255, 254, 253 and then snaps back to White; G and B stay at 0 because
                // the int Color constructor clamps to 0..255.
                girl.Color = new Color(girl.Color.R - 1, girl.Color.G - 1, girl.Color.B - 1);
                if (girl.Color == new Color(253, 0, 0))
                {
                    girl.Color = Color.White;
                }
            }

            // A Rotation of -π/4..π/4 maps to 0..30 before clamping and reversal: a Rotation of 0
            // gives 15, then 29 - 15 = 14.
            int index = (int)(((Rotation * 2) / (Math.PI / 2) + 1) * 15);

            if (index < 0)
            {
                index = 0;
            }
            else if (index > 29)
            {
                index = 29;
            }

            index = 29 - index;

            if (GirlIndex == 2)
            {
                index += 145;
            }

            if (girl.MinFrameIndex == 0)
            {
                girl.FrameIndex = index;

                if (GirlIndex == 1 && (girl.FrameIndex >= 10 && girl.FrameIndex <= 20))
                {
                    // Poses 10-20 use the five-frame groups from 90 on, stepping every two ticks:
                    // pose 14 at tick 6 shows 90 + 20 + 3 = 113.
                    girl.FrameIndex = 90 + (girl.FrameIndex - 10) * 5 + (tickCounter / 2) % 5;
                }
            }
            else
            {
                // In death mode, playback stops on the last death frame of each block.
                if (GirlIndex == 1 && girl.FrameIndex >= 59)
                {
                    girl.FrameIndexVelocity = 0;
                }
                if (GirlIndex == 2 && girl.FrameIndex >= 234)
                {
                    girl.FrameIndexVelocity = 0;
                }
            }
            girl.Position = Position;

            if (!IsDead)
            {
                // The offset is scaled by 256/316 (about 0.81), giving about (-12, 113); once the
                // shooter is dead, the board is no longer placed here.
                board.Position = girl.Position + new Vector2(-15, 140) * 256/316;
            }
            // Tilts the board with vertical speed: a Velocity.Y of 1000 gives -asin(0.5), about
            // -0.52 rad. Asin needs |Velocity.Y| of at most 2000.
            board.Rotation = -(float)Math.Asin(Velocity.Y / 200 / 10);

            if (board.Color != board_color)
            {
                // After Hit sets it to White, the board steps down to 250 over five updates and
                // then takes board_color, which SetColor sets.
                board.Color = new Color(board.Color.R - 1, board.Color.G - 1, board.Color.B - 1);
                if (board.Color == new Color(250, 250, 250))
                {
                    board.Color = board_color;
                }
            }
            base.Update(gameTime);
        }
    }
}
