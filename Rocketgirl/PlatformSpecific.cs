/*
 * Reports whether the game is running in trial mode by reading the XNA Guide's trial flag.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace Rocketgirl
{
    class PlatformSpecific
    {
        public static bool IsTrial
        {
            get
            {
                bool isTrial = false;

                isTrial = Guide.IsTrialMode;

                return isTrial;
            }
        }
    }
}
