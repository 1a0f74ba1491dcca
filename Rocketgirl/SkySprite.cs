/*
 * Sky backdrop: a sky_blank sprite stretched to 1.5 times the screen width that owns pools of
 * hidden cloud sprites. Update tints every enabled child with the sky's own Color and retires
 * children that have passed the left edge. When Randomizer.OneIn(30) is true, it launches a cloud1
 * sprite from just past the right edge. The owner sets CloudDepth and WorldSpeedX.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    public class SkySprite : Sprite
    {
        static float BUFFER_MULTIPLIER = 1.5f;

        public float CloudDepth;
        public float WorldSpeedX;

        List<Sprite> clouds1 = new List<Sprite>();
        List<Sprite> clouds2 = new List<Sprite>();

        public SkySprite(Game game)
            : base(game, "sky_blank")
        {
            DebugName = "sky";
            
            ScaleX = ScreenDimensions.Width * BUFFER_MULTIPLIER;
            ScaleY = 1 * BUFFER_MULTIPLIER;

            for (int i = 0; i < 10; ++i)
            {
                Sprite sprite = new Sprite(game, "cloud1");
                sprite.Enabled = false;
                sprite.Visible = false;
                clouds1.Add(sprite);
                components.Add(sprite);
            }
            for (int i = 0; i < 5; ++i)
            {
                Sprite sprite = new Sprite(game, "cloud2");
                sprite.Enabled = false;
                sprite.Visible = false;
                clouds2.Add(sprite);
                components.Add(sprite);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            foreach (Sprite sprite in components)
            {
                if (sprite.Enabled)
                {
                    sprite.Color = Color;

                    // Disables and hides a child once its centre is more than half its width left
                    // of x = 0.
                    if (sprite.Position.X < 0 - sprite.Width / 2)
                    {
                        sprite.Enabled = false;
                        sprite.Visible = false;
                    }
                }
            }

            if (Randomizer.OneIn(30))
            {
                Sprite cloud = Sprite.NextSpriteFromArray(clouds1);
                if (cloud != null)
                {
                    cloud.Enabled = true;
                    // Speed scales with size, so a cloud at scale 2 moves twice as fast as one at
                    // scale 1. Depth drops by 0.0001 per unit of scale, with random jitter below
                    // 0.0001; for example, scale 2 lands between CloudDepth - 0.0002 and
                    // CloudDepth - 0.00011.
                    cloud.Scale = Randomizer.NextFloat(0.8f, 2.5f);
                    cloud.Position = new Vector2(ScreenDimensions.RightEdge + cloud.Width / 2, 
                        Randomizer.NextFloat(180, 324 ));
                    cloud.Velocity = new Vector2(WorldSpeedX * cloud.Scale, 0);
                    cloud.Depth = CloudDepth - cloud.Scale * 0.0001f + Randomizer.NextFloat(0, 0.00009f);
                    cloud.Visible = true;
                }
            }
            
            base.Update(gameTime);
        }
    }
}
