using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Rocketgirl.Tests
{
    /// <summary>Exact time steps, a quiet game, a started level, loaded dice.</summary>
    public abstract class RulesTest : GameTest
    {
        protected RulesTest(GameDriver driver) : base(driver) { }

        protected static GameTime Gt(double seconds) => new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));

        protected static void Near(Vector2 expected, Vector2 actual) =>
            Assert.True(Vector2.Distance(expected, actual) < 1e-3f, $"{actual} is not {expected}");

        /// <summary>
        /// No screen runs (MyGame waits on one that never ends): only the InputManager and what a test adds to
        /// Game.Components, one update a frame (no catching up). EndQuiet() ends it.
        /// </summary>
        protected void Quiet()
        {
            CloseTitleFor(new DrawableGameComponent(d.Game));
            d.Run(() => d.Game.IsFixedTimeStep = false);
            d.Step(2);
        }

        /// <summary>The title closes as it does itself, and MyGame goes on from `screen` when that is disabled.</summary>
        protected void CloseTitleFor(DrawableGameComponent screen)
        {
            var title = ToTitle();
            d.Run(() =>
            {
                typeof(StartScreen).GetMethod("Deactivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(title, null);
                SetField(d.Game, "currentScreen", screen);
            });
        }

        protected void EndQuiet()
        {
            d.Run(() => d.Game.IsFixedTimeStep = true);
            ToTitle();
        }

        /// <summary>From the title to level n as the level select hands over, then the song seeked to `at` seconds.</summary>
        internal GameLevelScreen StartLevel(int n, double at = 0)
        {
            LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, PlayerIndex.One);
            ToTitle();
            d.Press(Keys.Enter);
            var select = Screen<LevelSelectScreen>();
            Assert.True(d.StepUntil(() => select.Enabled, 120));
            d.Run(() => { MyGame.StartLevel = n; select.Enabled = select.Visible = false; });
            var level = Screen<GameLevelScreen>();
            Assert.True(d.StepUntil(() => level.Enabled && Mode(level) == "Playing", 1200));
            if (at > 0)
                Seek(at);
            d.Step(3);
            return level;
        }

        /// <summary>One update of a 60th of a second in which the game's dice (Randomizer) roll `roll` on any `sides`-sided throw; fair otherwise.</summary>
        protected void UpdateWithLoadedDice(GameComponent screen, int sides, int roll) => d.Run(() =>
        {
            var instance = typeof(Randomizer).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
            var fair = instance.GetValue(null);
            instance.SetValue(null, new LoadedDice(sides, roll));
            try { screen.Update(Gt(1 / 60.0)); }
            finally { instance.SetValue(null, fair); }
        });

        sealed class LoadedDice(int sides, int roll) : Random
        {
            public override int Next(int maxValue) => maxValue == sides ? roll : base.Next(maxValue);
        }
    }
}
