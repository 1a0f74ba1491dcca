/*
 * A meteor sprite that owns a glow sprite and a pool of 60 trail sprites as child components. It
 * stays inactive until Show places it above the screen, moving down and right while growing. Each
 * Update jitters the glow around the meteor. It then takes one trail sprite from the pool through
 * GameLevelScreen.nextSpriteFromArray and throws it backward with random spin, size and a
 * one-second fade. Last, it runs the base update.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Rocketgirl
{
    public class MeteorSprite : Sprite
    {
        public bool DidShow = false;
        Sprite glowSprite;

        /// <summary>
        /// Pooled trail sprites start inactive and are reused rather than created during play.
        /// </summary>
        List<Sprite> trailSprites = new List<Sprite>();

        public MeteorSprite(Game game)
            : base(game, "meteor")
        {
            glowSprite = new Sprite(Game, "meteor_glow");
            IsActive = false;
            RotationVelocity = 5;

            this.components.Add(glowSprite);

            for (int i = 0; i < 60; i++)
            {
                var trailSprite = new Sprite(Game, "enemy5");
                trailSprite.IsActive = false;
                trailSprites.Add(trailSprite);
                this.components.Add(trailSprite);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void Show()
        {
            this.DidShow = true;
            IsActive = true;
            Scale = 0.25f;
            Position = new Vector2(200, -384);
            Velocity = new Vector2(10, 10);
            Acceleration = new Vector2(25, 25);
            ScaleVelocity = 0.25f;
        }

        public override void Update(GameTime gameTime)
        {
            // Depth offsets of ±0.0001 keep the glow and trail at depths right next to the
            // meteor's own.
            glowSprite.Depth = Depth - 0.0001f;
            glowSprite.Position = Position + new Vector2(Randomizer.NextFloat(-10, 10), Randomizer.NextFloat(-10, 10));
            // With a meteor Scale of 0.25, the glow scale falls between 3.25 and 3.275.
            glowSprite.Scale = Scale * Randomizer.NextFloat(1f, 1.1f) + 3;

            Sprite trailSprite = GameLevelScreen.nextSpriteFromArray(trailSprites);
            // A null result means no trail sprite is spawned in this update.
            if (trailSprite != null)
            {
                trailSprite.IsActive = true;
                trailSprite.Depth = Depth + 0.0001f;
                // The trail appears in the quarter of the sprite above and to the left of its
                // centre, the side it is moving away from.
                trailSprite.Position = Position + new Vector2(Randomizer.NextFloat(-Width / 2, 0.0f), Randomizer.NextFloat(-Height / 2, 0));
                trailSprite.Rotation = Randomizer.NextFloat(0, (float)Math.PI * 2);
                trailSprite.RotationVelocity = Randomizer.NextFloat(-5, 5);
                // The trail moves opposite to the meteor at 20–50% of its velocity, times Scale.
                // For example, a velocity of (10,10), a Scale of 0.25 and a factor of 0.4 give
                // (-1,-1).
                trailSprite.Velocity = Velocity * -Randomizer.NextFloat(0.2f, 0.5f) * Scale;
                trailSprite.Scale = Scale * Randomizer.NextFloat(0.125f, 0.25f);
                trailSprite.FadeOut(TimeSpan.FromSeconds(1));
            }

            base.Update(gameTime);
        }
    }
}
