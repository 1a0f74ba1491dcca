/*
 * Holds fixed float sizes for the guitar, title background and trex images, each written as a sum;
 * StartScreen divides the title background pair into scale ratios.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
 
namespace Rocketgirl
{
  internal class Constants
  {
    public Constants()
    {
    }
    public static float GUITAR_WIDTH = 16 +  480;
    public static float GUITAR_HEIGHT = 16 +  142;
    public static float TITLE_BACKGROUND_WIDTH = 1280 + 24;
    public static float TITLE_BACKGROUND_HEIGHT = 700 + 40;
    public static float TREX_WIDTH = 900 + 124;
    public static float TREX_HEIGHT = 720;
  }
}
