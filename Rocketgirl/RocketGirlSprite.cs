/*
 * Keeps the player character's piggyback, death and flying animations in one frame list, and a
 * child sprite that falls away when she dies. Die marks her dead and starts the child with its own
 * acceleration, spin and frame speed. Once she is dead and below the bottom edge, Update
 * deactivates the main sprite.
 */
using System;
using Microsoft.Xna.Framework  ;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarbebexLib;

namespace Rocketgirl
{
    public class RocketGirlSprite : AnimatedSprite
    {
        public bool IsDead;
        AnimatedSprite piggybackSpriteDied;
        public RocketGirlSprite(Game game) : base(game)
        {
            DebugName = "rocketgirl_piggyback_";
            // Builds 30 piggyback frames from 15 images in reverse. For i from 30 down to 28 the
            // image is 15 (16 is clamped), i = 1 gives image 1, and images 2 to 14 each appear
            // twice.
            for (int i = 30; i >= 1; i--) {
              int frameNum = (i / 2) + 1;
              if(frameNum > 15) {
                frameNum = 15;
              }
              AddFrame(String.Format("rocketgirl_piggyback_{0}", frameNum.ToString("D4"))); 
            }
          // Death frames take indices 30 to 74.
          for (int i = 1; i <= 45; i++)            
            AddFrame(String.Format("rocketgirl_died_{0}", i.ToString("D4")));                      

          // Flying frames run forward at indices 75 to 89 and then backward at 90 to 104, so one
          // pass ends where it began.
          for (int i = 1; i <= 15; i++)
            AddFrame(string.Format("rocketgirl_{0}", i.ToString("D4"))); 
          for (int i = 15; i >= 1; i--)          
            AddFrame(String.Format("rocketgirl_{0}", i.ToString("D4"))); 

            MinFrameIndex= 0;                
            MaxFrameIndex= 104;                

            piggybackSpriteDied = new AnimatedSprite(Game);
            piggybackSpriteDied.DebugName = "rocketgirl_piggyback_died";
            for (int i = 1; i <= 10; i++)
                piggybackSpriteDied.AddFrame(String.Format("rocketgirl_piggyback_died_{0}", i.ToString("D4")));
            // Stays inactive until Die; it is kept in components as a child of this sprite.
            piggybackSpriteDied.IsActive = false;
            piggybackSpriteDied.MinFrameIndex = 0;
            piggybackSpriteDied.MaxFrameIndex = 9;
            components.Add(piggybackSpriteDied);

            IsDead = false;
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Starts the separate falling sprite and marks the girl dead.
        /// </summary>
        public void Die() {            
            IsDead = true;
            piggybackSpriteDied.IsActive = true;
            piggybackSpriteDied.Position = Position;
            piggybackSpriteDied.Velocity = Velocity;
            // A strong downward acceleration with a small leftward part makes the child fall off
            // screen as it drifts left.
            piggybackSpriteDied.Acceleration = new Vector2(-10,700);
            piggybackSpriteDied.RotationVelocity = 1;
            piggybackSpriteDied.Velocity = new Vector2(-50,30);

            piggybackSpriteDied.FrameIndex = piggybackSpriteDied.MinFrameIndex;
            // 30/240 is 0.125, a slow step through the child's ten frames.
            piggybackSpriteDied.FrameIndexVelocity = 30/240.0f;
        }
        public override void Update(GameTime gameTime)
        {
            // Deactivates only after death and only once the sprite is more than half its height
            // below the bottom edge.
            if(IsDead && Position.Y > ScreenDimensions.Height + (Height / 2.0f)) {
              IsActive = false;
            }
            base.Update(gameTime);
        }
    }
}
