/*
 * Maps logical gamer slots to controller indices, starting with One mapped to One through Four
 * mapped to Four. SetPlayerIndex remaps a slot, and NumPlayers holds how many slots are in play.
 */
using Rocketgirl;
using Microsoft.Xna.Framework;

namespace RighteousRocket
{
    public static class LogicalGamer
    {
        public static int NumPlayers;

        private static readonly PlayerIndex[] playerIndices = new PlayerIndex[]
        {
            PlayerIndex.One,
            PlayerIndex.Two,
            PlayerIndex.Three,
            PlayerIndex.Four
        };

        public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
        {
            return playerIndices[(int)index];
        }

        public static void SetPlayerIndex(LogicalGamerIndex gamerIndex, PlayerIndex playerIndex)
        {
            playerIndices[(int)gamerIndex] = playerIndex;
        }
    }
}
