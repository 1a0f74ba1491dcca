using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Rocketgirl.Tests
{
    /// <summary>
    /// Base of the tests that drive the shared game: each starts with no keys, buttons or pads held.
    /// </summary>
    [Collection("Game")]
    public abstract class GameTest
    {
        protected readonly GameDriver d;

        protected GameTest(GameDriver driver)
        {
            d = driver;
            d.ReleaseAll();
            d.DisconnectPads();
            d.Step(2);
        }

        protected T Screen<T>() => d.Game.Components.OfType<T>().SingleOrDefault();

        protected static object Field(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        protected static void SetField(object o, string name, object value) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

        protected static string Mode(GameLevelScreen level) => Field(level, "gameMode").ToString();

        /// <summary>Moves the playing song, which the level's script follows, to `seconds`.</summary>
        protected void Seek(double seconds) =>
            d.Run(() => MediaPlayer.Play(MediaPlayer.Queue.ActiveSong, TimeSpan.FromSeconds(seconds)));

        /// <summary>Writes the save file with this high score and these levels unlocked.</summary>
        protected static void SaveWithHighScore(int high, params int[] unlocked)
        {
            var data = new HighScoreData(10);
            data.HighScoreForLevel[0] = high;
            foreach (int level in unlocked)
                data.IsLevelUnlocked[level] = true;
            HighScoreData.SaveHighScores(data);
        }

        protected static void Save(params int[] unlocked) => SaveWithHighScore(0, unlocked);

        /// <summary>
        /// Brings the game to the title from wherever it is: the current screen closes, and MyGame
        /// is told it came from the ending, which hands over to the title. Only the title's first
        /// activation plays the villains' intro; later ones start at its end.
        /// </summary>
        internal StartScreen ToTitle()
        {
            Assert.True(d.StepUntil(() => Screen<StartScreen>() != null, 1200));
            d.Run(() =>
            {
                var current = (Microsoft.Xna.Framework.DrawableGameComponent)Field(d.Game, "currentScreen");
                var deactivate = current.GetType().GetMethod("Deactivate", BindingFlags.Instance | BindingFlags.NonPublic);
                if (deactivate != null)
                    deactivate.Invoke(current, null);
                current.Enabled = current.Visible = false;
                SetField(d.Game, "currentScreen", Screen<EndingScreen>());
            });
            d.Step(2);
            var title = Screen<StartScreen>();
            Assert.True(title.Enabled);
            return title;
        }
    }
}
