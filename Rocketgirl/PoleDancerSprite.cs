/*
 * Plays a pole dancer animation and turns the sprite off once it has passed the left edge. It
 * starts disabled and hidden, and replays its animation at a new random speed each time it stops.
 */
using System;
using Microsoft.Xna.Framework  ;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarbebexLib;

namespace Rocketgirl
{
    public class PoleDancerSprite: AnimatedSprite
    {   
        public PoleDancerSprite(Game game) : base(game) {
          for (int i = 1; i <= 45; i++)            
            AddFrame(String.Format("pole_dancer_{0}", i.ToString("D4"))); 

            MinFrameIndex= 0;                
            MaxFrameIndex= 44;                

            Enabled = false;
            Visible = false;
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {            
            // Turns off once the center is more than half a width past the left edge.
            if(Position.X < 0 - Width / 2.0f) {
              Enabled = false;
              Visible = false;
              
            }
            base.Update(gameTime);
            // A stopped animation rewinds to the first frame and replays at a random speed from
            // 0.25 to 0.5, so repeats vary in tempo.
            if(FrameIndexVelocity == 0) {
              FrameIndex = MinFrameIndex;
              FrameIndexVelocity = Randomizer.NextFloat(.25f,.5f);
            }
        }
    }
}
