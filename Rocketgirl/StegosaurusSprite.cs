/*
 * Plays a looping walk animation for a stegosaurus that starts disabled and hidden. It hides
 * itself again once it is off either side of the screen.
 */
using System;
using Microsoft.Xna.Framework  ;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarbebexLib;

namespace Rocketgirl
{
    public class StegosaurusSprite: AnimatedSprite
    {   
        public StegosaurusSprite(Game game) : base(game) {
          for (int i = 1; i <= 40; i++)            
            AddFrame(String.Format("stegosaurus_walking_{0}", i.ToString("D4"))); 

            MinFrameIndex= 0;                
            MaxFrameIndex= 39;                

            Enabled = false;
            Visible = false;
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {            
            // Checks both edges, so the sprite can walk in either direction.
            if(Position.X > ScreenDimensions.Width + Width / 2.0f || Position.X < 0 - Width / 2.0f) {
              Enabled = false;
              Visible = false;              
            }
            // Saves the speed before base.Update. When the animation stops, the code rewinds to
            // the first frame and restores this speed, so the walk loops at its original pace.
            float cachedFrameIndexVelocity = FrameIndexVelocity;
            base.Update(gameTime);
            if(FrameIndexVelocity == 0) {
              FrameIndex = MinFrameIndex;
              FrameIndexVelocity = cachedFrameIndexVelocity;
            }
        }
    }
}
