using Rocketgirl;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;

namespace RighteousRocket
{
    /// <summary>
    /// TRex sprite
    /// </summary>
    public class TRexSprite : AnimatedSprite
    {
        /// <summary>
        /// Gets the bounding box of this sprite
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get
            {
                // The box corners come from offsets rotated with the sprite: 150 units at angle
                // Rotation+4.8 rad and 60 units at Rotation+0.2 rad; each axis takes the smaller of
                // the two as Min.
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
        /// <summary>
        /// Gets the position of the TRex's head
        /// </summary>
        public Vector2 HeadPosition
        {
            get
            {
                return Position + new Vector2(0, -160);
            }
        }

        private bool isDead;
        /// <summary>
        /// Gets whether the TRex is deceased
        /// </summary>
        public bool IsDead
        {
            get
            {
                return isDead;
            }
        }
        /// <summary>
        /// Gets whether the TRex is roaring
        /// </summary>
        public bool IsRoaring
        {
            get
            {
                // Frame 0 is the resting pose, so any frame from 1 to 58 counts as mid-roar.
                return FrameIndex > 0 && FrameIndex <= 58;
            }
        }
        /// <summary>
        /// Gets the position at which the TRex shoots a plasma energy orb
        /// </summary>
        public Vector2 ShooterPosition
        {
            get
            {
                // The orb spawns 300 units from Position at Rotation-1 rad, so it follows the
                // body's tilt.
                return Position + new Vector2((float)Math.Cos(Rotation - 1) * 300, (float)Math.Sin(Rotation - 1) * 300);
            }
        }
        /// <summary>
        /// Gets the position at which the TRex targets the rocket
        /// </summary>
        public Vector2 TargetPosition
        {
            get
            {
                return Position;
            }
        }
        private float stepPosition;
        private float stepDeltaY;

        private List<Sprite> markers = new List<Sprite>();
        /// <summary>
        /// Constructs the TRex sprite
        /// </summary>
        /// <param name="game">MyGame object</param>
        public TRexSprite(Game game)
            : base(game)
        {
            // Frames run 1,3,...,29 and then back down 29,...,1, so the roar plays forward and in
            // reverse over 30 entries at indices 0 to 29.
            for (int i = 1; i <= 30; i += 2)
                AddFrame("trex_" + i.ToString("D4"));
            for (int i = 29; i >= 1; i -= 2)
                AddFrame("trex_" + i.ToString("D4"));
            // Source art is taken as 1024 pixels square; scaling by TREX_WIDTH/1024 and
            // TREX_HEIGHT/1024 gives the on-screen size.
            ScaleX = Constants.TREX_WIDTH / 1024f;
            ScaleY = Constants.TREX_HEIGHT / 1024f;
        }
        /// <summary>
        /// Called to draw this sprite
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public override void Draw(GameTime gameTime)
        {
            // The walking bob is applied only for the draw and then removed, so Position stays on
            // the unbobbed path between frames.
            Position += new Vector2(0, stepDeltaY);
            base.Draw(gameTime);
            Position -= new Vector2(0, stepDeltaY);
        }
        /// <summary>
        /// Tints the TRex a spectacular red color
        /// </summary>
        public void Hit()
        {
            Color = new Color(255, 0, 0);
        }
        /// <summary>
        /// Populates variables from initialization parameters
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Reinitializes this object from its pool
        /// </summary>
        public override void Reset()
        {
            isDead = false;
            // stepPosition restarts so a pooled TRex begins its bob from the same phase.
            stepPosition = 0;
            base.Reset();
        }
        /// <summary>
        /// Causes the TRex to roar once
        /// </summary>
        public void Roar()
        {
            // Advancing a quarter frame per step starts the roar; Update stops it again once frame
            // 29 is reached.
            FrameIndexVelocity = 0.25f;
        }
        /// <summary>
        /// Updates internal state
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public override void Update(GameTime gameTime)
        {
            // The phase grows by 4π rad per second, which is two full bobs each second.
            stepPosition += (float)Math.PI * 4f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The bob amplitude is a twentieth of the screen height, e.g. 36 units at a height of
            // 720.
            stepDeltaY = (float)Math.Sin(stepPosition) * ScreenDimensions.Height / 20;
            // The bob is added around base.Update and taken off after it, so base logic sees the
            // raised position while the stored Position keeps no drift.
            Position += new Vector2(0, stepDeltaY);
            base.Update(gameTime);
            // The tilt is held within ±π/4 rad (±45°) whatever base.Update set.
            Rotation = MathHelper.Clamp(Rotation, -(float)Math.PI / 4f, (float)Math.PI / 4f);
            Position -= new Vector2(0, stepDeltaY);
            // A living TRex returns to the rest frame and stops animating after one roar.
            if(!isDead)
                if(FrameIndex >= 29)
                {
                    {
                        FrameIndex = 0;
                        FrameIndexVelocity = 0;
                    }
                }
            if (Color != Color.White)
            {
                // The tint fades by one step per channel each update; G and B are already 0, so in
                // practice only red drops.
                Color = new Color(Color.R - 1,
                    Color.G - 1,
                    Color.B - 1);
                // When red has fallen to 253 the tint snaps back to white, so a hit flash lasts
                // only a couple of updates before clearing.
                if (Color == new Color(253, 0, 0))
                {
                    Color = Color.White;
                }
            }
        }
    }
}
