/*
 * Draws a sun from its own texture plus three quarter-transparent copies spinning at other rates,
 * and pulls it toward TargetPosition with a damped spring. Each Update copies the sun's color,
 * position and scale onto the layers before the base update, so the copies move as one with it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
 
namespace Rocketgirl
{
  public class SunSprite : Sprite
  {
    private List<Sprite> layers = new List<Sprite>();
    public Vector2 TargetPosition;
 
    public SunSprite(Game game) : base(game, "background_sun")
    {
 
      // The base spins at π/2; the layers spin at π/4, -π/4 and π/28.
      RotationVelocity = MathHelper.PiOver2;
      for (int i = 0; i < 3; i++) {
        Sprite s = new Sprite(Game, "background_sun");
        s.Alpha = .25f;
        //don't forget to add it to the components list!
        switch(i)
        {
        case 0:
          s.RotationVelocity = MathHelper.PiOver4;
          break;
        case 1:
          s.RotationVelocity = -MathHelper.PiOver4;
          break;
        case 2:
          s.RotationVelocity = MathHelper.PiOver2 / 14;
          break;
        }
        layers.Add(s);
        components.Add(s);
      }
    }
 
    public override void Initialize()
    {
      base.Initialize();
    }
    
    public override void Update(GameTime gameTime)
    {
      // Recomputed every frame so the layers follow any change to the sun's Depth.
      layers[0].Depth = Depth + .0001f;
      layers[1].Depth = Depth + .0002f;
      layers[2].Depth = Depth + .0003f;
      foreach (Sprite s in layers)
      {
        s.Color = Color;
        s.Position = Position;
        s.Scale = Scale;
      }
 
      // Frame time relative to 1/60 s: 1 at 60 fps and 2 at 30 fps.
      float timeFudge = (float)(gameTime.ElapsedGameTime.TotalSeconds / (1/60.0));
      //make the sun wobble around a bit
      Acceleration = new Vector2(this.Velocity.X * -2, this.Velocity.Y * -2) * timeFudge;
      this.Velocity += new Vector2(
                 (this.TargetPosition.X - this.Position.X) / (3), 
                 (this.TargetPosition.Y - this.Position.Y) / (3)
                ) * timeFudge;
 
      base.Update(gameTime);
    }
  }
}
