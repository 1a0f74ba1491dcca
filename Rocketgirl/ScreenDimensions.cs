/*
 * Describes the fixed 1280 by 720 virtual screen the game lays out in and relates it to the real
 * display. The scale factor fits the virtual width to the display width, and the letterbox height
 * is the vertical space left over.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    internal class ScreenDimensions
    {
        public const float LeftEdge = 0f;
        public const float RightEdge = 1280f;
        public const float MinY = 0f;
        public const float BottomEdge = 720f;
        public const float Width = 1280f;
        public const float Height = 720f;
        public static float TextureScaleFactor = 1f;
        public static float FrameRateScaleFactor = 1f;


        public static BoundingBox BoundingBox
        {
            get
            {
                return new BoundingBox(new Vector3(0f, 0f, 0f), new Vector3(Width, Height, 0f));
            }
        }

        public static float MidX
        {
            get
            {
                return 640f;
            }

        }

        public static float MidY
        {
            get
            {
                return 360f;
            }

        }

        public static Vector2 GetDisplayMode(GraphicsDevice graphicsDevice)
        {
            return new Vector2(graphicsDevice.DisplayMode.Width, graphicsDevice.DisplayMode.Height);
        }

        /// <summary>
        /// A 1920 by 1200 display gives 1200 - 720 * 1.5 = 120. A display wider than 16:9, such as
        /// 2560 by 1080, gives 1080 - 1440 = -360.
        /// </summary>
        public static float GetLetterboxHeight(GraphicsDevice graphicsDevice)
        {
            float scaleFactor = GetScaleFactor(graphicsDevice);
            float scaledHeight = Height * scaleFactor;
            return (GetDisplayMode(graphicsDevice).Y - scaledHeight);
        }

        /// <summary>
        /// For example, a display 1920 wide gives 1.5.
        /// </summary>
        public static float GetScaleFactor(GraphicsDevice graphicsDevice)
        {
            Vector2 displayMode = GetDisplayMode(graphicsDevice);
            return displayMode.X / Width;
        }
    }
}
