/*
 * Draws a sun as one sprite plus three quarter-opacity copies spinning at their own speeds. Each
 * update stacks the copies just above the sun in depth and matches them to its colour, position
 * and scale, while the sun itself eases toward TargetPosition.
 */
using Rocketgirl;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;

namespace RighteousRocket
{
  public class SunSprite : Sprite
  {
    private List<Sprite> layers = new List<Sprite>();
    public Vector2 TargetPosition;

    public SunSprite(Game game) : base(game, "background_sun")
    {
      RotationVelocity = MathHelper.PiOver2;
      for (int i = 0; i < 3; ++i)
      {
        Sprite new_layer = new Sprite(Game, "background_sun");
        new_layer.Alpha = 0.25f;
        switch (i)
        {
          case 0: new_layer.RotationVelocity = MathHelper.PiOver4; break;
          case 1: new_layer.RotationVelocity = -MathHelper.PiOver4; break;
          case 2: new_layer.RotationVelocity = MathHelper.Pi / 28.0f; break;
        }
        layers.Add(new_layer);
        components.Add(new_layer);
      }
    }

    public override void Initialize()
    {
      base.Initialize();
    }

    public override void Update(GameTime gameTime)
    {
      // Copies sit 0.0001 to 0.0003 above the sun's depth; their rotation comes from their own
      // RotationVelocity.
      layers[0].Depth = Depth + 0.0001f;
      layers[1].Depth = Depth + 0.0002f;
      layers[2].Depth = Depth + 0.0003f;
      foreach (Sprite layer in layers)
      {
        layer.Color = Color;
        layer.Position = Position;
        layer.Scale = Scale;
      }
      // Frame-rate factor: 1.0 at 60 updates per second, 2.0 at 30.
      float adjustment = (float)gameTime.ElapsedGameTime.TotalSeconds / (1.0f / 60.0f);
      Acceleration = new Vector2(Velocity.X * -2.0f, Velocity.Y * -2.0f) * adjustment;
      // Spring toward the target: velocity gains a third of the gap per 60 Hz frame, while an
      // acceleration of -2 × velocity damps it.
      Velocity += new Vector2((TargetPosition.X - Position.X) / 3.0f, (TargetPosition.Y - Position.Y) / 3.0f) * adjustment;
      base.Update(gameTime);
    }
  }
}
