/*
 * Declares two enumerations: a zero-based index for up to four players, and nine text anchor
 * positions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
    public enum LogicalGamerIndex
    {
        /// <summary>
        /// Values run from 0 to 3, so each member can be used directly as an array index.
        /// </summary>
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3
    }

    enum TextAlignment
    {
        TopLeft,
        MiddleLeft,
        BottomLeft,
        TopCenter,
        MiddleCenter,
        BottomCenter,
        TopRight,
        MiddleRight,
        BottomRight
    }
}
