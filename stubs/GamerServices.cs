// Stand-in for Microsoft.Xna.Framework.GamerServices, the console's sign-in and store service,
// which MonoGame does not have. Only what the game calls. There is no store and no signed-in
// profile here, so the game stays a trial.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Unpaid: always true unless a test's own call sets it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// No store to open and no signed-in profile to buy with.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new GamerPrivilegeException();
        }

        /// <summary>
        /// No profiles to offer, so nothing is shown.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }

    public class GamerPrivilegeException : Exception
    {
    }
}
