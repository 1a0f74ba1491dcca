/*
 * Maps logical gamer slots to physical PlayerIndex values through a four-entry table that starts
 * as One to Four. SetPlayerIndex rewrites an entry, and GetPlayerIndex reads one using the enum's
 * integer value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
	public static class LogicalGamer
	{
        #region Methods

        static readonly PlayerIndex[] playerIndices = new PlayerIndex[]
		{
			PlayerIndex.One,
			PlayerIndex.Two,
			PlayerIndex.Three,
			PlayerIndex.Four
		};

        public static int NumPlayers;

		public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
		{
			return playerIndices[(int)index];
		}

		public static void SetPlayerIndex(
			LogicalGamerIndex gamerIndex, PlayerIndex playerIndex)
		{
			playerIndices[(int)gamerIndex] = playerIndex;
		}

		#endregion

	}
}
