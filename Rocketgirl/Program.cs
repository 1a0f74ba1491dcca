/*
 * Runs MyGame's loop until it exits, then disposes the game.
 */
namespace Rocketgirl
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (MyGame game = new MyGame())
            {
                game.Run();
            }
        }
    }
}
