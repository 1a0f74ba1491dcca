/*
 * Runs a one-off flyer that enters from the right edge at a random height, scale and speed when
 * Show is called, and turns itself off after it passes the left edge. While enabled, it plays its
 * animation back and forth between the first and last frames.
 */
using System;
using Microsoft.Xna.Framework  ;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarbebexLib;

namespace Rocketgirl
{
    public class GiantFlyWithGirl: AnimatedSprite
    {   
        public GiantFlyWithGirl(Game game) : base(game) {
          for (int i = 1; i <= 30; i++)            
            AddFrame(String.Format("giant_fly_with_girl_{0}", i.ToString("D4"))); 

            MinFrameIndex= 0;                
            MaxFrameIndex= 29;                

            Enabled = false;
            Visible = false;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public void Show() {
          Enabled = true;
          FrameIndex = MinFrameIndex;
          // Starts half a width past the right edge, so it begins fully off screen.
          Position = new Vector2(ScreenDimensions.Width + Width / 2.0f,Randomizer.NextFloat(0,ScreenDimensions.Height));
          Scale = Randomizer.NextFloat(.5f, 1.5f);
          ScaleVelocity = Randomizer.NextFloat(.5f, 1.0f);
          // Horizontal speed is WorldSpeed.X scaled by a random factor from 0.8 to 1.3; vertical
          // drift is up to 50 either way.
          Velocity = new Vector2(GameLevelScreen.WorldSpeed.X * Randomizer.NextFloat(.8f, 1.3f), Randomizer.NextFloat(-50,50));
          Visible = true;
        }
        public override void Update(GameTime gameTime)
        {
            if(Position.X < 0 - Width / 2.0f) {
              Enabled = false;
              Visible = false;
              
            }
            base.Update(gameTime);
            // A zero FrameIndexVelocity is taken as a stopped animation. It restarts forward at 4
            // from MinFrameIndex and backward from any other frame, which gives a ping-pong loop.
            if(FrameIndexVelocity ==0) {
              if(FrameIndex == MinFrameIndex) {
                FrameIndexVelocity = 4.0f;                   
              }else{
                FrameIndexVelocity = -4.0f;
              }
            }
        }
    }
}
