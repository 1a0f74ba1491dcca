/*
 * Spawns rain from a fixed pool of 400 streamlined particle sprites. Start works out the drops per
 * frame and one shared base velocity from the public effect settings, so those settings must be
 * filled in first. While generating, each Update enables up to that many pooled drops along the
 * top edge. Every Update also returns drops that pass the bottom edge to the pool. Stop only halts
 * new drops; ones already falling finish their fall.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;


namespace Rocketgirl
{
    public class RainSprite : Sprite
    {

        public RainSprite(Game game)
            : base(game, "pixel_blank")
        {
            // Initialize pool of particles
            for (int i = 0; i < NUM_RAIN; i++)
            {
                SpriteOptimizedForRain sprite = new SpriteOptimizedForRain(Game, "pixel_white");
                sprite.Enabled = false;
                sprite.Visible = false;
                this.rain.Add(sprite);

                this.components.Add(sprite);
            }
        }


        public override void Initialize()
        {
            base.Initialize();
        }


        public override void Reset()
        {
            // Generation is turned off before the base reset, and the sprite is marked active
            // again afterwards.
            IsGeneratingRain = false;

            base.Reset();
            this.IsActive = true;
        }


        public void Start()
        {
            if (IsGeneratingRain)
            {
                return;
            }

            IsGeneratingRain = true;

            // Integer division: a frequency of 20 gives 400 / 20 = 20 drops per update, a
            // frequency above 400 gives 0, and a frequency of 0 throws DivideByZeroException.
            numDrops = NUM_RAIN / effect_rain_frequency;

            // The velocity is computed once here, as the world's horizontal speed plus a vector of
            // length effect_rain_speed along effect_rain_angle; later changes to those values
            // apply only after Stop and Start.
            rainVelocity = new Vector2(GameLevelScreen.WorldSpeed.X, 0f) + new Vector2((float)Math.Cos(effect_rain_angle), (float)Math.Sin(effect_rain_angle)) * effect_rain_speed;
        }


        public void Stop()
        {
            if (!IsGeneratingRain)
            {
                return;
            }

            IsGeneratingRain = false;
        }


        public override void Update(GameTime gameTime)
        {
            if (IsGeneratingRain)
            {
                for (int i = 0; i < numDrops; i++)
                {
                    // Spawning ends early once no pooled drop is free.
                    Sprite sprite = GameLevelScreen.nextSpriteFromArray(rain);
                    if (sprite == null)
                    {
                        break;
                    }

                    sprite.Color = effect_rain_color;
                    sprite.Enabled = true;
                    sprite.Rotation = effect_rain_angle;
                    sprite.ScaleX = effect_rain_drop_length;
                    sprite.ScaleY = effect_rain_drop_thickness;
                    // Each drop gets the shared velocity scaled by a random 0.8 to 1.2.
                    sprite.Velocity = rainVelocity * Randomizer.NextFloat(0.8f, 1.2f);
                    sprite.Visible = true;
                    // Drops start at y = 0 anywhere across twice the screen width, so slanted rain
                    // can drift in from beyond the right edge.
                    sprite.Position = new Vector2(Randomizer.NextFloat(0f, ScreenDimensions.RightEdge * 2f), 0f);
                }
            }


            // Disable raindrops that go out of bounds
            foreach (Sprite sprite in this.rain)
            {
                // Only the bottom edge is checked, so a drop that leaves sideways stays enabled
                // until it falls below the bottom.
                if (sprite.Enabled && sprite.Position.Y > ScreenDimensions.BottomEdge)
                {
                    sprite.Enabled = false;
                    sprite.Visible = false;
                }
            }


            base.Update(gameTime);
        }


        public float Depth
        {
            get
            {
                return base.Depth;
            }

            set
            {
                base.Depth = value;

                // Setting Depth through this property spreads the drops within 0.001 above the
                // given value.
                foreach (Sprite sprite in this.rain)
                {
                    sprite.Depth = value + (float)Randomizer.Instance.NextDouble() * 0.001f;
                }
            }
        }


        private const int NUM_RAIN = 400;
        public bool IsGeneratingRain;
        public float effect_rain_angle;
        public Color effect_rain_color;
        public float effect_rain_drop_length;
        public float effect_rain_drop_thickness;
        public int effect_rain_frequency;
        public float effect_rain_speed;
        private int numDrops;
        private Vector2 rainVelocity;
        private List<Sprite> rain = new List<Sprite>();
    }

}
