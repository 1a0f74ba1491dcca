using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    /// <summary>
    /// A line of text drawn at fontPosition, anchored there by its alignment: a MiddleCenter label
    /// is centred on the point, a TopLeft label hangs from it.
    /// </summary>
    internal class TextHelper
    {
        SpriteFont font;
        string fontText;
        TextAlignment alignment;
        float scale;
        Vector2 origin;

        public Vector2 fontPosition;
        public Color fontColor;
        public float Depth;
        public bool Visible = true;

        public TextHelper(SpriteFont font, string text, Vector2 position, TextAlignment alignment, float scale, Color color)
        {
            this.font = font;
            this.alignment = alignment;
            this.scale = scale;
            fontPosition = position;
            fontColor = color;
            FontText = text;
        }

        /// <summary>
        /// Without an alignment the text hangs from its top-left corner.
        /// </summary>
        public TextHelper(SpriteFont font, string text, Vector2 position, float scale, Color color)
            : this(font, text, position, TextAlignment.TopLeft, scale, color)
        {
        }

        /// <summary>
        /// Setting the text also recalculates the metrics.
        /// </summary>
        public string FontText
        {
            get { return fontText; }
            set
            {
                fontText = value;
                RecalculateMetrics();
            }
        }

        public void RecalculateMetrics()
        {
            // The alignments run left, centre, right in threes of top, middle, bottom, so
            // alignment / 3 and alignment % 3 give the anchor in half sizes.
            origin = font.MeasureString(fontText) * new Vector2((int)alignment / 3, (int)alignment % 3) / 2;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Visible)
            {
                spriteBatch.DrawString(font, fontText, fontPosition, fontColor, 0, origin, scale, SpriteEffects.None, Depth);
            }
        }
    }
}
