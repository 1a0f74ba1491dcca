/*
 * Animates an enemy swinging once on a rope through a half circle around an anchor point, then
 * switching itself off. Show picks a random direction, speed, view and base size. Update then
 * advances the rope angle, places the sprite 600 units from the anchor, derives the frame and
 * scale from that angle, and stretches a green line sprite from above the anchor to the sprite.
 */
using Rocketgirl;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RighteousRocket
{
    /// <summary>
    /// Enemy sprite swinging on a rope
    /// </summary>
    public class EnemySwingingSprite : AnimatedSprite
    {
        /// <summary>
        /// Constructs the swinging enemy sprite
        /// </summary>
        /// <param name="game">MyGame object</param>
        public EnemySwingingSprite(Game game)
            : base(game)
        {
            // Frames 0-29 are the front view and frames 30-59 the rear view; Show picks one of the
            // two ranges.
            for (int i = 1; i <= 30; i++)
                AddFrame("enemy_swinging_" + i.ToString("D4"));
            for (int i = 1; i <= 30; i++)
                AddFrame("enemy_swinging_rear_view_" + i.ToString("D4"));
            ropeSprite = new LineSprite(game);
            ropeSprite.Color = Color.LawnGreen;
            components.Add(ropeSprite);
        }

        float baseScale;
        LineSprite ropeSprite;
        float ropeAngle;
        float ropeAngleVelocity;
        Vector2 ropeAnchorPosition;
        float ropeLength = 600;

        /// <summary>
        /// Populates variables from initialization parameters
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
        public void Show(Vector2 targetPosition)
        {
            Enabled = true;
            FrameIndex = 0;
            FlipHorizontally = Randomizer.CoinFlip();
            // Flipped swings run from angle 0 up past pi, others from pi down past 0. At 1x speed
            // either takes 2 seconds (pi divided by pi/2), and the 0.8-1.2 factor makes it about
            // 1.7 to 2.5 seconds.
            ropeAngle = FlipHorizontally ? 0 : (float)Math.PI;
            ropeAngleVelocity = FlipHorizontally ? (float)Math.PI / 2 : -(float)Math.PI / 2;
            ropeAngleVelocity *= Randomizer.NextFloat(0.8f, 1.2f);
            ropeAnchorPosition = targetPosition;
            Visible = true;
            if (Randomizer.CoinFlip())
            {
                MinFrameIndex = 30;
                MaxFrameIndex = 59;
                baseScale = Randomizer.NextFloat(1f, 2f);
            }
            else
            {
                MinFrameIndex = 0;
                MaxFrameIndex = 29;
                baseScale = Randomizer.NextFloat(1f, 3f);
            }
        }
        /// <summary>
        /// Updates internal state
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public override void Update(GameTime gameTime)
        {
            // Once the angle passes the far end of the half circle the sprite disables and hides
            // itself, but the rest of this update still runs.
            ropeAngle += ropeAngleVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if ((FlipHorizontally && ropeAngle > (float)Math.PI)
                || (!FlipHorizontally && ropeAngle < 0))
            {
                Enabled = false;
                Visible = false;
            }
            Position = ropeAnchorPosition + new Vector2((float)Math.Cos(ropeAngle) * ropeLength, (float)Math.Sin(ropeAngle) * ropeLength);
            if (FlipHorizontally)
            {
                // Maps swing progress from 0..pi onto 30 frames, so at angle pi/2 it shows
                // MinFrameIndex + 15. The unflipped case uses pi minus the angle so that its
                // frames also count upward.
                FrameIndex = MinFrameIndex + ropeAngle * 30 / (float)Math.PI;
            }
            else
            {
                FrameIndex = MinFrameIndex + ((float)Math.PI - ropeAngle) * 30 / (float)Math.PI;
            }
            // The front view grows from a third of baseScale to full baseScale over the swing;
            // flipped, cos 1 at the start gives 1/3 and cos -1 at the end gives 1. The rear view
            // shrinks from 1.5x to 0.5x baseScale.
            if (MinFrameIndex == 0)
                if (FlipHorizontally)
                {
                    Scale = baseScale * (-(float)Math.Cos(ropeAngle) + 2) / 3f;
                }
                else
                {
                    Scale = baseScale * ((float)Math.Cos(ropeAngle) + 2) / 3f;
                }
            else
                if (FlipHorizontally)
                {
                    Scale = baseScale * ((float)Math.Cos(ropeAngle) + 2) / 2f;
                }
                else
                {
                    Scale = baseScale * (-(float)Math.Cos(ropeAngle) + 2) / 2f;
                }
            ropeSprite.Depth = Depth + 0.0001f;
            ropeSprite.ScaleY = Scale;
            // The rope starts 720 units above the anchor and ends 161 units per unit of Scale
            // above the sprite, so at Scale 2 its end sits 322 above Position.
            ropeSprite.SourcePoint = ropeAnchorPosition - new Vector2(0, 8*90);
            ropeSprite.TargetPoint = Position + new Vector2(0, -161 * Scale);

            base.Update(gameTime);
        }
    }
}
