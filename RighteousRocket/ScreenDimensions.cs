/*
 * Holds the game's 1280x720 virtual screen bounds as mutable statics, with helpers that compare
 * the device's display mode against that size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RighteousRocket
{
    class ScreenDimensions
    {
        public static float Width = 1280, Height = 720;
        public static float MaxX = 1280, MaxY = 720;
        public static float TextureScaleFactor = 1.0f;
        public static float FrameRateScaleFactor = 0.5f;
        public static float MinX = 0f, MinY = 0f;

        /// <summary>
        /// A flat box at z = 0 covering the current Min and Max bounds, rebuilt on every read.
        /// </summary>
        public static BoundingBox BoundingBox
        {
            get { return new BoundingBox(new Vector3(MinX, MinY, 0), new Vector3(MaxX, MaxY, 0)); }
        }
        public static Vector2 GetDisplayMode(GraphicsDevice graphicsDevice)
        {
            return new Vector2(graphicsDevice.DisplayMode.Width, graphicsDevice.DisplayMode.Height);
        }
        /// <summary>
        /// Example: a 1920x1200 display gives a width scale of 1.5, a scaled height of 1080 and 120
        /// units of leftover height.
        /// </summary>
        public static float GetLetterboxHeight(GraphicsDevice graphicsDevice)
        {
            float scale = GetScaleFactor(graphicsDevice);
            // This is the scaled height; the result is the display height left
            // over after scaling 720 by the width ratio.
            float scaledHeight = Height * scale;
            return GetDisplayMode(graphicsDevice).Y - scaledHeight;
        }
        /// <summary>
        /// Only the width ratio is returned, so height is scaled by the same factor as width.
        /// </summary>
        public static float GetScaleFactor(GraphicsDevice graphicsDevice)
        {
            Vector2 displayMode = GetDisplayMode(graphicsDevice);
            float scaleX = displayMode.X / Width;
            float scaleY = displayMode.Y / Height;
            return scaleX;
        }
        /// <summary>
        /// Midpoint between Min and Max on each axis; with the defaults this is (640, 360).
        /// </summary>
        public static float MidX { get { return (MaxX - MinX) / 2f + MinX; } }
        public static float MidY { get { return (MaxY - MinY) / 2f + MinY; } }
    }
}
