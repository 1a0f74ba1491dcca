using Microsoft.Xna.Framework;

namespace Rocketgirl
{
    /// <summary>
    /// A beam of light: a white pixel that its caller tints and stretches to 100 by 1440.
    /// </summary>
    public class SpotlightSprite : Sprite
    {
        public SpotlightSprite(Game game)
            : base(game, "pixel_white")
        {
        }
    }
}
