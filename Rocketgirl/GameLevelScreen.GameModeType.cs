/*
 * Lists the states a game level moves through, from activation and playing to level completion,
 * death, game over and the end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
 
namespace Rocketgirl
{
  public partial class GameLevelScreen : DrawableGameComponent
  {
    private enum GameModeType
    {
      Playing,
      Activating,
      StartLife,
      LevelComplete,
      Died,
      GameOver,
      TheEnd,
    };
 
  }
}
