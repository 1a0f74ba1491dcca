/*
 * Holds width and height pairs, in pixels, as public static fields that are not readonly, so any
 * code can reassign them. StartScreen divides the title background pair by 2048 and 1024 to get
 * scale factors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;

namespace RighteousRocket
{
  class Constants
  {
    public Constants() { }

    public static float GUITAR_WIDTH = 496.0f;
    public static float GUITAR_HEIGHT = 158.0f;
    public static float TITLE_BACKGROUND_WIDTH = 1304.0f;
    public static float TITLE_BACKGROUND_HEIGHT = 740.0f;
    public static float TREX_WIDTH = 1024.0f;
    public static float TREX_HEIGHT = 720.0f;
  }
}
