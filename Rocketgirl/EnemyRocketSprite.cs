/*
 * Moves an enemy rocket toward randomly chosen screen positions and scales, and sends it off the
 * lower-left corner once ShouldExit is set. Each Update steers Velocity and ScaleVelocity toward
 * TargetPosition and TargetScale with damped steps, picks the animation frame from ScaleVelocity,
 * and then calls the base Update. TargetScaleMin and TargetScaleMax bound every new random scale
 * target and are also the exit scale.
 */
using System;
using Microsoft.Xna.Framework  ;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarbebexLib;

namespace Rocketgirl
{
  public class EnemyRocketSprite : AnimatedSprite
  {
    public float BaselineDepth;
    public bool ShouldExit;
    public Vector2 TargetPosition;
    public float TargetScale;
    public float TargetScaleMin;
    public float TargetScaleMax;
    static float MAX_SCALE_VELOCITY = 1f;
    public EnemyRocketSprite(Game game) : base(game) {
      for (int i = 1; i <= 30; i++)            
        AddFrame(String.Format("enemy_rocket_{0}", i.ToString("D4"))); 
      MinFrameIndex= 0;                
      MaxFrameIndex= 29;                
    }
    public override void Initialize()
    {
      base.Initialize();
    }

    public override void Update(GameTime gameTime)
    {
      // use frameIndex relative to scaleVelocity
      float lastFrameIndex = FrameIndex;
      // Maps ScaleVelocity in [-1, 1] onto the frames in reverse: -1 gives frame 29, 0 gives 14.5
      // and +1 gives frame 0.
      FrameIndex = MaxFrameIndex - (((ScaleVelocity + MAX_SCALE_VELOCITY)/(MAX_SCALE_VELOCITY*2)) * (MaxFrameIndex-MinFrameIndex));
      // Lets the frame move at most one frame per update, times the frame rate factor, so a sudden
      // reversal in scale speed animates gradually.
      FrameIndex = MathHelper.Clamp(FrameIndex, lastFrameIndex-(1*ScreenDimensions.FrameRateScaleFactor), lastFrameIndex + (1*ScreenDimensions.FrameRateScaleFactor));
      // interpolate velocity to scale to final destination
      // scale interpolation velocity by elapsed time
      float timeDeltaScale = (float)gameTime.ElapsedGameTime.TotalSeconds/(1/60f);
      // positive acceleration charges ahead; negative decelerates
      // use a larger negative to keep damping
      Acceleration = new Vector2(Velocity.X * -2, Velocity.Y * -3) * timeDeltaScale;
      Vector2 lastVelocity = Velocity;
      // Adds a quarter of the remaining distance each update; for example, 200 px away in X at 60
      // fps adds 50 to Velocity.X.
      Velocity += new Vector2((TargetPosition.X-Position.X)/4,(TargetPosition.Y-Position.Y)/4) * timeDeltaScale;
      // Previous velocity minus the new one, so its length is the size of this update's step.
      Vector2 velocityChange = lastVelocity - Velocity;            
      // max this out at 50
      if(velocityChange.Length() > 50) {
        // Shrinks the whole Velocity by 50 over the step length; a step of length 100 halves
        // Velocity.
        Velocity *= 50 / velocityChange.Length();        
      }
      ScaleAcceleration = ScaleVelocity * -2 * timeDeltaScale;
      ScaleVelocity += ((TargetScale - Scale)/5)*timeDeltaScale;
      // clamp it
      ScaleVelocity = MathHelper.Clamp(ScaleVelocity, -MAX_SCALE_VELOCITY, MAX_SCALE_VELOCITY);
      
      // this is tied to velocity, but less so than the built in max rotation
      Rotation = (float)Math.Atan2(Velocity.Y,2000);              
      // Bigger rockets get a slightly smaller depth than BaselineDepth; scale 2 subtracts 0.0002,
      // so overlapping rockets are ordered by size.
      Depth = BaselineDepth - Scale * .0001f;

      if(Randomizer.OneIn(60) && !ShouldExit) {
        TargetScale =Randomizer.NextFloat(TargetScaleMin, TargetScaleMax);
        TargetPosition = new Vector2(Randomizer.NextFloat(0,ScreenDimensions.Width),Randomizer.NextFloat(0,ScreenDimensions.Height));
      }
      if(ShouldExit) {
        TargetPosition = new Vector2(0 - Width, ScreenDimensions.Height);
        TargetScale = TargetScaleMin;
        // The target at minus Width keeps the rocket moving left until its center is more than
        // half its width past the left edge.
        if(Position.X < 0 - Width / 2.0f) {
          Enabled = false;
          Visible = false;
        }
      }
      base.Update(gameTime);
    }  
    
  }
}
