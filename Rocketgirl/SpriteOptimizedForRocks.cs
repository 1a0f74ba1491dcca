/*
 * A lighter sprite variant: it moves by velocity and acceleration with a capped time step and
 * draws into an integer rectangle through the game's main sprite batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    public class SpriteOptimizedForRocks : Sprite
    {

        public SpriteOptimizedForRocks(Game game, string newTextureName)
            : base(game, newTextureName)
        {
        }


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ((MyGame) base.Game).spriteBatch;
            // Position is cut to whole pixels, and the origin is the texture's center.
            spriteBatch.Draw(base.texture, new Rectangle((int)base.position.X, (int)base.position.Y, (int)base.Width, (int)base.Height), null, base.Color * base.Alpha, base.Rotation, new Vector2(base.texture.Width / 2f, base.texture.Height / 2f), SpriteEffects.None, base.Depth);
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            if (((MyGame)base.Game).IsPaused)
            {
                return;
            }
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Capping the step at 0.05 s limits one long frame to 50 ms of movement. Position uses
            // the old velocity before acceleration changes it, and base.Update is not called.
            if (seconds > 0.05f)
            {
                seconds = 0.05f;
            }
            base.position.X += base.velocity.X * seconds;
            base.position.Y += base.velocity.Y * seconds;
            base.velocity.X += base.Acceleration.X * seconds;
            base.velocity.Y += base.Acceleration.Y * seconds;   
        }
    }
}
