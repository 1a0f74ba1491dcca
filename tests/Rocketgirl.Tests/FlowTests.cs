using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Rocketgirl.Tests
{
    [Collection("Game")]
    public class FlowTests
    {
        readonly GameDriver d;
        public FlowTests(GameDriver driver) { d = driver; }

        T Screen<T>() => d.Game.Components.OfType<T>().SingleOrDefault();

        void Shot(string name) => d.Run(() =>
        {
            var gd = d.Game.GraphicsDevice;
            var data = new Color[1280 * 720];
            gd.GetBackBufferData(data);
            var t = new Texture2D(gd, 1280, 720);
            t.SetData(data);
            using var f = System.IO.File.Create("/tmp/t_" + name + ".png");
            t.SaveAsPng(f, 1280, 720);
        });

        [Fact]
        public void Walk()
        {
            Assert.True(d.StepUntil(() => Screen<StartScreen>()?.Enabled == true, 600));
            Shot("title");
            d.Press(Keys.Enter);
            d.Step(30);
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 60));
            d.Step(30);
            Shot("levelselect");
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<GameLevelScreen>().Enabled, 60));
            d.Step(300);
            Shot("level1");
            d.Press(Keys.Escape);
            d.Step(30);
            Shot("pause");
            Assert.True(d.Game.IsPaused);
        }
    }
}
