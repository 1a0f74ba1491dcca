/*
 * Drives the shared game with keyboard presses alone: from the title into level select, into level
 * 1, pause, Quit back to level select, then Escape to the title. Each hop waits on the target
 * screen's Enabled flag or the pause state.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Rocketgirl.Tests
{
    public class FlowTests : GameTest
    {
        public FlowTests(GameDriver driver) : base(driver) { }

        [Fact]
        public void KeyboardWalksFromTheTitleIntoALevelAndBack()
        {
            ToTitle();
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 60));
            d.Press(Keys.Enter);
            var level = Screen<GameLevelScreen>();
            Assert.True(d.StepUntil(() => Mode(level) == "Playing", 600));
            d.Press(Keys.Escape);
            Assert.True(d.Game.IsPaused);
            // Moves the pause dialog's selection from Resume to Quit, so the next Enter leaves the
            // level.
            d.Press(Keys.Down);
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 60));
            // Quitting has to both close the level and lift the pause, so either one left on fails
            // this check.
            Assert.False(level.Enabled || d.Game.IsPaused);
            d.Press(Keys.Escape);
            Assert.True(d.StepUntil(() => Screen<StartScreen>().Enabled, 60));
        }
    }
}
