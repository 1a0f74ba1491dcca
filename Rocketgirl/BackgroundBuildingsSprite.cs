/*
 * Scrolls a skyline of pooled building sprites across the screen behind the action. The
 * constructor fills two fixed pools of disabled sprites, one per building texture, and adds them
 * as child components. Each Update tints and recycles active buildings, then may spawn one from a
 * randomly chosen pool at the right edge. The spawn uses a random scale and a speed proportional
 * to that scale. Owners must set WorldSpeedX and the two depth fields, since every spawn reads
 * them.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;


namespace Rocketgirl
{
    public class BackgroundBuildingsSprite : Sprite
    {

        public BackgroundBuildingsSprite(Game game)
            : base(game, "pixel_blank")
        {
            DebugName = "background_buildings";

            // The blank container is stretched to 1.2 times the screen width and given a vertical
            // scale of 1.2, and its Height sets the vertical band that buildings spawn in.
            ScaleX = ScreenDimensions.RightEdge * BackgroundBuildingsSprite.BUFFER_MULTIPLIER;
            ScaleY = 1f * BackgroundBuildingsSprite.BUFFER_MULTIPLIER;


            // Initialize pool of buildings
            for (int i = 0; i < 10; i++)
            {
                // The pool holds ten first-style buildings; they start disabled and hidden and are
                // only switched on by a spawn in Update.
                Sprite sprite = new Sprite(game, "building1");
                sprite.Enabled = false;
                sprite.Visible = false;

                this.buildings1.Add(sprite);
                // Adding to components as well as the pool lets the base Sprite update and draw
                // each building alongside the container.
                this.components.Add(sprite);
            }


            // The second style has a smaller pool of five, so it runs out sooner when spawns come
            // quickly.
            for (int i = 0; i < 5; i++)
            {
                Sprite sprite = new Sprite(game, "building2");
                sprite.Enabled = false;
                sprite.Visible = false;

                this.buildings2.Add(sprite);
                this.components.Add(sprite);
            }
        }


        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            // Disabled pool members are skipped, so tinting and recycling touch only buildings now
            // on screen.
            foreach (Sprite sprite in this.components)
            {
                if (!sprite.Enabled)
                {
                    continue;
                }

                // Each live building copies the container's Color every frame, so tinting the
                // container tints the whole skyline.
                sprite.Color = Color;


                // A building is recycled only once its center is more than half its width left of
                // x = 0, i.e. fully off the left edge; buildings moving right are never returned
                // to the pool.
                if (sprite.Position.X < 0f - sprite.Width / 2f)
                {
                    sprite.Enabled = false;
                    sprite.Visible = false;
                }
            }


            // Regular background spawn, gated by Randomizer.OneIn(30), with a coin flip choosing
            // which pool to draw from.
            if (Randomizer.OneIn(30))
            {
                if (Randomizer.CoinFlip())
                {
                    // A null result from the pool skips this spawn.
                    Sprite building = Sprite.NextSpriteFromArray(this.buildings1);
                    if (building != null)
                    {
                        building.Enabled = true;
                        building.Scale = Randomizer.NextFloat(0.8f, 2.5f);
                        // Starts half a building width past the right edge, so it slides in rather
                        // than popping, at a random height drawn between the bottom edge plus and
                        // minus half the container height.
                        building.Position = new Vector2(ScreenDimensions.RightEdge + building.Width / 2f, Randomizer.NextFloat(ScreenDimensions.BottomEdge + Height / 2f, ScreenDimensions.BottomEdge - Height / 2f));
                        // Speed scales with size to give parallax: with WorldSpeedX = -200 a
                        // building at scale 2 moves at -400 per second.
                        building.Velocity = new Vector2(this.WorldSpeedX * building.Scale, 0f);
                        // The random jitter stays below 0.0001, so buildings sharing a base depth
                        // get distinct draw depths without leaving that layer.
                        building.Depth = this.BuildingsDepth - Scale * 0.0001f + Randomizer.NextFloat(0f, 0.00009f);
                        building.Visible = true;
                    }
                }
                else
                {
                    Sprite building = Sprite.NextSpriteFromArray(this.buildings2);
                    if (building != null)
                    {
                        building.Enabled = true;
                        building.Scale = Randomizer.NextFloat(0.8f, 2.5f);
                        building.Position = new Vector2(ScreenDimensions.RightEdge + building.Width / 2f, Randomizer.NextFloat(ScreenDimensions.BottomEdge + Height / 2f, ScreenDimensions.BottomEdge - Height / 2f));
                        building.Velocity = new Vector2(this.WorldSpeedX * building.Scale, 0f);
                        building.Depth = this.BuildingsDepth - Scale * 0.0001f + Randomizer.NextFloat(0f, 0.00009f);
                        building.Visible = true;
                    }
                }

            }


            // Rarer spawn, gated by OneIn(300), of oversized buildings (scale 3 to 3.5) drawn on
            // the foreground depth layer and moving faster than any background building.
            if (Randomizer.OneIn(300))
            {
                if (Randomizer.CoinFlip())
                {
                    Sprite building = Sprite.NextSpriteFromArray(this.buildings1);
                    if (building != null)
                    {
                        building.Enabled = true;
                        building.Scale = Randomizer.NextFloat(3f, 3.5f);
                        building.Position = new Vector2(ScreenDimensions.RightEdge + building.Width / 2f, Randomizer.NextFloat(ScreenDimensions.BottomEdge + Height / 2f, ScreenDimensions.BottomEdge - Height / 2f));
                        building.Velocity = new Vector2(this.WorldSpeedX * building.Scale, 0f);
                        building.Depth = this.BuildingsForegroundDepth - Scale * 0.0001f + Randomizer.NextFloat(0f, 0.00009f);
                        building.Visible = true;
                    }
                }
                else
                {
                    Sprite building = Sprite.NextSpriteFromArray(this.buildings2);
                    if (building != null)
                    {
                        building.Enabled = true;
                        building.Scale = Randomizer.NextFloat(3f, 3.5f);
                        building.Position = new Vector2(ScreenDimensions.RightEdge + building.Width / 2f, Randomizer.NextFloat(ScreenDimensions.BottomEdge + Height / 2f, ScreenDimensions.BottomEdge - Height / 2f));
                        building.Velocity = new Vector2(this.WorldSpeedX * building.Scale, 0f);
                        building.Depth = this.BuildingsForegroundDepth - Scale * 0.0001f + Randomizer.NextFloat(0f, 0.00009f);
                        building.Visible = true;
                    }
                }
            }


            base.Update(gameTime);
        }


        /// <summary>
        /// Base draw depth for regular buildings; each spawn subtracts a small offset from it.
        /// </summary>
        public float BuildingsDepth;
        public float BuildingsForegroundDepth;
        /// <summary>
        /// Horizontal world speed per unit of building scale; it must be negative for buildings to
        /// travel left and reach the recycling check.
        /// </summary>
        public float WorldSpeedX;


        private static float BUFFER_MULTIPLIER = 1.2f;


        /// <summary>
        /// Pools for the two building textures; their size is fixed by the constructor.
        /// </summary>
        private List<Sprite> buildings1 = new List<Sprite>();
        private List<Sprite> buildings2 = new List<Sprite>();
    }

}
