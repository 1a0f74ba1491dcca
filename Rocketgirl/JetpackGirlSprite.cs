/*
 * Steers a jetpack character toward a target point and scale that are rerolled at random, banks
 * it, and chooses its frame from its position and horizontal speed. It also emits one smoke puff
 * per update from a pool of 50 recycled sprites. Show activates and places it; Exit aims it at
 * (-Width, ScreenDimensions.Height), and Update deactivates it once it is past the left edge.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Rocketgirl
{
    public class JetpackGirlSprite : AnimatedSprite
    {
        List<Sprite> puffs = new List<Sprite>();

        public Vector2 TargetPosition;
        public float TargetScale;
        bool isExiting;
                
        float targetFrameIndex;

        public JetpackGirlSprite(Game game) : base(game)
        {
            for (int i = 1; i <= 13; i++)
            {
                AddFrame("girl_jetpack_" + i.ToString("D4"));
                
            }
            DebugName = "girl_jetpack";

            MinFrameIndex = 0;
            MaxFrameIndex = 12;

            IsActive = false;

            for (int i = 0; i < 50; i++)
            {
                Sprite puff = new Sprite(Game, "puff");
                puff.IsActive = false;
                puffs.Add(puff);
                components.Add(puff);
            }

            FlipHorizontally = true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void Exit()
        {
            if (isExiting)
            {
                return;
            }

            isExiting = true;
            TargetPosition = new Vector2(-Width, ScreenDimensions.Height);
        }

        public void Show()
        {
            IsActive = true;
            isExiting = false;
            Scale = 0.55f;
            // Starts at a random X in the right half with Y of -Height/2; TargetPosition keeps its
            // old value until Update rerolls it.
            Position = new Vector2(Randomizer.NextFloat(ScreenDimensions.MidX, ScreenDimensions.Width),
                                          -Height / 2);
            TargetScale = 0.55f;
            targetFrameIndex = 7;
        }

        public override void Update(GameTime gameTime)
        {
            if (isExiting && Position.X < -Width / 2)
            {
                IsActive = false;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
            
            // The pull grows with distance to the target, and speed is then capped at 300: a
            // velocity of (400, 300) has length 500 and is scaled by 0.6 to (240, 180).
            Acceleration = new Vector2(TargetPosition.X - Position.X, TargetPosition.Y - Position.Y);
            if (Velocity.Length() > 300)
            {
                Velocity *= (300 / Velocity.Length());
            }
            ScaleAcceleration = TargetScale - Scale;
            // Aims at atan2(vy - 1000, vx + 500) + π/2, which is about 0.46 rad when still, but
            // turns at most 0.01·dt rad per update.
            Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y - 1000f, Velocity.X + 500f) + MathHelper.PiOver2, Rotation - dt * 0.01f, Rotation + dt * 0.01f);
            // Averages a position index (0 at the left edge, 12 at the right) with a speed index
            // (6 + 12·vx/300, since MinFrameIndex/2 binds first); at the right edge with vx 300
            // this gives (12 + 18)/2 = 15.
            targetFrameIndex = MathHelper.Lerp(MinFrameIndex + (MaxFrameIndex - MinFrameIndex) * (this.Position.X - 0) / (ScreenDimensions.Width - 0),
                                               (MaxFrameIndex - MinFrameIndex) / 2 + ((MaxFrameIndex - MinFrameIndex / 2) * this.Velocity.X) / 300,
                                               0.5f);
            // Closes a fifth of the gap per update, moving at most one frame: a gap of 8 gives
            // 1.6, which is clamped to 1.
            FrameIndexVelocity = (targetFrameIndex - FrameIndex) / 5;
            FrameIndexVelocity = MathHelper.Clamp(FrameIndexVelocity, -1, 1);

            Sprite puff = GameLevelScreen.nextSpriteFromArray(puffs);
            if (puff != null)
            {
                puff.Color = Color.White;
                puff.Depth = Depth;
                puff.Position = Position + Scale * new Vector2(-58, -11);
                puff.Velocity = new Vector2(-500, Randomizer.NextFloat(600, 800));
                puff.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100),
                                                                             Randomizer.Instance.Next(-100, 100));
                // Lifetime is 0.5 to 1.5. Fading at -Alpha/lifetime takes that long to reach zero,
                // and the scale grows by 3.4 over the same span.
                float puffLifetime = (float)Randomizer.Instance.NextDouble() * 1f + .5f;
                puff.Alpha = .5F;
                puff.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
                puff.Scale = 1.5f * Scale;
                puff.AlphaVelocity = -puff.Alpha / puffLifetime;
                puff.ScaleVelocity = 3.4f / puffLifetime;
                puff.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - .5) * (float)Math.PI * 2;

            }

            // Skipped while exiting, so the exit target is kept.
            if (!isExiting && Randomizer.OneIn(30))
            {
                TargetScale = Randomizer.NextFloat(0.5f, 1.5f);
                TargetPosition = new Vector2(Randomizer.NextFloat(0, ScreenDimensions.Width),
                                             Randomizer.NextFloat(0, ScreenDimensions.Height));
            }
            base.Update(gameTime);
        }
    }

}
