using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Rocketgirl.Tests
{
    public class FlowTests : GameTest
    {
        public FlowTests(GameDriver driver) : base(driver) { }

        [Fact]
        public void KeyboardWalksFromTheTitleIntoLevelOneAndPauses()
        {
            ToTitle();
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 60));
            d.Step(30);
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<GameLevelScreen>().Enabled, 60));
            d.Step(60);
            d.Press(Keys.Escape);
            d.Step(30);
            Assert.True(d.Game.IsPaused);
            ToTitle();
            Assert.False(d.Game.IsPaused);
        }
    }
}
