using System;
using System.Collections.Generic;
using System.Linq;
using GarbebexLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Rocketgirl.Tests
{
    /// <summary>The engine's rules that the game's code rests on (issue 3).</summary>
    public class EngineTests : RulesTest
    {
        public EngineTests(GameDriver driver) : base(driver) { }

        [Fact]
        public void RatesIntegrateByElapsedSecondsForTheSpriteAndItsChildren() => d.Run(() =>
        {
            var child = new Sprite(d.Game, null) { Velocity = new Vector2(0, 10) };
            var s = new Sprite(d.Game, null)
            {
                Velocity = new Vector2(100, -40), Acceleration = new Vector2(10, 20), RotationVelocity = 2,
                ScaleVelocity = 0.5f, ScaleAcceleration = 1, AlphaVelocity = -0.5f,
            };
            s.components.Add(child);
            s.Update(Gt(0.5));
            Near(new Vector2(50, -20), s.Position);
            Near(new Vector2(105, -30), s.Velocity);
            Near(new Vector2(1, 1.25f), new Vector2(s.Rotation, s.Scale));
            Near(new Vector2(1, 0.75f), new Vector2(s.ScaleVelocity, s.Alpha));
            Near(new Vector2(0, 5), child.Position);
            // The next step moves by the rates the last one left.
            s.Update(Gt(0.25));
            Near(new Vector2(76.25f, -27.5f), s.Position);
            Assert.Equal(1.5f, s.Scale, 4);
            // A shrinking sprite stops at 0 and switches off.
            var shrinking = new Sprite(d.Game, null) { ScaleVelocity = -4 };
            shrinking.Update(Gt(0.5));
            Assert.Equal(0f, shrinking.Scale);
            Assert.False(shrinking.Enabled || shrinking.Visible);
        });

        [Fact]
        public void FadesLandOnTheirEndsAndOnlyFadingOutSwitchesTheSpriteOff() => d.Run(() =>
        {
            var s = new Sprite(d.Game, null);
            s.FadeIn(TimeSpan.FromSeconds(1));
            Assert.Equal(0f, s.Alpha);
            s.Update(Gt(0.6));
            Assert.Equal(0.6f, s.Alpha, 4);
            s.Update(Gt(0.6));
            s.Update(Gt(0.6));
            Assert.Equal(1f, s.Alpha);
            s.FadeOut(TimeSpan.FromSeconds(1));
            s.Update(Gt(0.7));
            Assert.Equal(0.3f, s.Alpha, 4);
            s.Update(Gt(0.7));
            Assert.Equal(0f, s.Alpha);
            Assert.False(s.Enabled || s.Visible);
            // A zero duration jumps to the end.
            s.FadeIn(TimeSpan.Zero);
            Assert.Equal(1f, s.Alpha);

            // An Alpha that is merely 0 leaves the sprite on; so does a fade-out when it should stay on.
            var still = new Sprite(d.Game, null) { Alpha = 0 };
            still.Update(Gt(1));
            Assert.True(still.Enabled && still.Visible);
            var kept = new Sprite(d.Game, null) { ShouldDisableAutomatically = false };
            kept.FadeOut(TimeSpan.FromSeconds(0.5));
            kept.Update(Gt(1));
            Assert.True(kept.Alpha == 0 && kept.Enabled);
            // A negative AlphaVelocity fades out too; Reset makes a pooled sprite opaque and still.
            var puff = new Sprite(d.Game, null) { Alpha = 0.8f, AlphaVelocity = -1 };
            puff.Update(Gt(1));
            Assert.False(puff.Enabled);
            puff.Reset();
            puff.Enabled = true;
            puff.Update(Gt(1));
            Assert.True(puff.Alpha == 1 && puff.Enabled);
        });

        [Fact]
        public void FramesStopAtTheirLimitsAndTheLastFrameFollowsAddFrame() => d.Run(() =>
        {
            var s = new AnimatedSprite(d.Game) { FrameIndexVelocity = 1.25f };
            s.AddFrame("pixel_white");
            s.AddFrame("pixel_white");
            Assert.Equal(1, s.MaxFrameIndex);
            s.AddFrame("pixel_black");
            s.AddFrame("pixel_black");
            Assert.Equal(3, s.MaxFrameIndex);
            // Per update, not per second; it lands exactly on the limit and stops.
            s.Update(Gt(1));
            Assert.Equal(1.25f, s.FrameIndex);
            s.Update(Gt(0.01));
            s.Update(Gt(0.01));
            Assert.Equal(3f, s.FrameIndex);
            Assert.Equal(0f, s.FrameIndexVelocity);
            // A limit set by the code wins; values set directly are clamped too, both ways.
            s.MaxFrameIndex = 2;
            s.Update(Gt(0.01));
            Assert.Equal(2f, s.FrameIndex);
            s.FrameIndex = -5;
            s.FrameIndexVelocity = -1;
            s.Update(Gt(0.01));
            Assert.Equal(0f, s.FrameIndex);
            Assert.Equal(0f, s.FrameIndexVelocity);
        });

        [Fact]
        public void BoundingBoxIsTheDrawnSizeAroundPosition() => d.Run(() =>
        {
            // As the level's player hit area: a white pixel stretched to 50 by 75.
            var a = new Sprite(d.Game, "pixel_white") { ScaleX = 50, ScaleY = 75, Position = new Vector2(100, 200) };
            var b = new Sprite(d.Game, "pixel_white") { ScaleX = 20, ScaleY = 20, Position = new Vector2(130, 200) };
            a.Initialize();
            b.Initialize();
            Assert.Equal(new BoundingBox(new Vector3(75, 162.5f, 0), new Vector3(125, 237.5f, 0)), a.BoundingBox);
            Assert.True(a.BoundingBox.Intersects(b.BoundingBox));
            b.Position = new Vector2(140, 200);
            Assert.False(a.BoundingBox.Intersects(b.BoundingBox));
            a.Scale = 2;
            Assert.Equal(100f, a.Width);
            Assert.True(a.BoundingBox.Intersects(b.BoundingBox));
            // A proxy without a texture has no size.
            Assert.Equal(0f, new Sprite(d.Game, null).Width);
        });

        [Fact]
        public void TextIsAnchoredOnItsPositionByItsAlignment() => d.Run(() =>
        {
            var font = d.Game.Content.Load<SpriteFont>("MediumFont");
            var at = new Vector2(640, 360);
            const string text = "HI 12345";
            var size = font.MeasureString(text);
            // The drawn pixels lie within the measured box whose anchor point (in half sizes) is on `at`.
            void Check(TextHelper label, Vector2 anchor)
            {
                var from = at - size * anchor / 2;
                var bounds = new Rectangle((int)from.X - 1, (int)from.Y - 1, (int)size.X + 3, (int)size.Y + 3);
                var box = Ink(label);
                Assert.True(!box.IsEmpty && bounds.Contains(box), $"{box} outside {bounds}");
            }
            Check(new TextHelper(font, text, at, TextAlignment.MiddleCenter, 1, Color.White), new Vector2(1, 1));
            Check(new TextHelper(font, text, at, TextAlignment.MiddleLeft, 1, Color.White), new Vector2(0, 1));
            Check(new TextHelper(font, text, at, 1, Color.White), new Vector2(0, 0));
            // A new text is anchored anew; a hidden label draws nothing.
            var label = new TextHelper(font, "x", at, TextAlignment.MiddleCenter, 1, Color.White) { FontText = text };
            Check(label, new Vector2(1, 1));
            label.Visible = false;
            Assert.True(Ink(label).IsEmpty);
        });

        /// <summary>The box of the pixels a label draws on a clear 1280x720 target.</summary>
        Rectangle Ink(TextHelper label)
        {
            var device = d.Game.GraphicsDevice;
            using var target = new RenderTarget2D(device, 1280, 720);
            using var batch = new SpriteBatch(device);
            device.SetRenderTarget(target);
            device.Clear(Color.Transparent);
            batch.Begin();
            label.Draw(batch);
            batch.End();
            device.SetRenderTarget(null);
            var pixels = new Color[1280 * 720];
            target.GetData(pixels);
            var ink = Enumerable.Range(0, pixels.Length).Where(i => pixels[i].A > 0).ToList();
            if (ink.Count == 0)
                return Rectangle.Empty;
            int left = ink.Min(i => i % 1280), top = ink.Min(i => i / 1280);
            return new Rectangle(left, top, ink.Max(i => i % 1280) - left + 1, ink.Max(i => i / 1280) - top + 1);
        }

        [Fact]
        public void AButtonPressesWhenSelectedAndSelectOrWhenClicked()
        {
            Quiet();
            var presses = new List<bool>(); // wasTouch of each press
            var button = d.Run(() => new TextButton(d.Game, "level 1", "menu_button", "menu_button_pressed") { Position = new Vector2(640, 360) });
            button.ButtonPressed += (_, wasTouch) => presses.Add(wasTouch);
            try
            {
                d.Run(() => d.Game.Components.Add(button));
                LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, PlayerIndex.One);
                d.Press(Keys.Enter);
                Assert.Empty(presses);
                button.IsSelected = true;
                d.Press(Keys.Enter);
                d.PressButton(d.ConnectPad(), Buttons.A);
                Assert.Equal(new[] { false, false }, presses);
                // The pointer goes down on the button (selected or not); elsewhere it does nothing.
                button.IsSelected = false;
                d.Click(new Vector2(700, 400));
                d.Click(new Vector2(100, 100));
                Assert.Equal(new[] { false, false, true }, presses);
            }
            finally
            {
                d.Run(() => d.Game.Components.Remove(button));
                EndQuiet();
            }
        }

        [Fact]
        public void AJetComesForwardAsItGrowsAndFreesItsPlaceLeftOfTheScreen() => d.Run(() =>
        {
            var jet = new F14Sprite(d.Game) { MinDepth = 0.1f, MaxDepth = 0.9f, Scale = 0.1f, Position = new Vector2(640, 300) };
            jet.Initialize();
            jet.Update(Gt(0.01));
            Assert.Equal(0.9f, jet.Depth, 4);
            jet.ScaleVelocity = 45; // to 0.55, halfway
            jet.Update(Gt(0.01));
            Assert.Equal(0.5f, jet.Depth, 3);
            jet.Update(Gt(0.1));
            Assert.Equal(0.1f, jet.Depth, 4);
            jet.ScaleVelocity = 0;
            jet.Position = new Vector2(-jet.Width / 2 + 1, 300);
            jet.Update(Gt(0.01));
            Assert.True(jet.Enabled);
            jet.Velocity = new Vector2(-200, 0);
            jet.Update(Gt(0.01));
            Assert.False(jet.Enabled || jet.Visible);
        });

        [Fact]
        public void EachBoltPassDoublesTheTrunkAndForksAddBranches() => d.Run(() =>
        {
            Vector3 source = new Vector3(-5, 20, 0), destination = new Vector3(3, -20, 0);
            // A segment is four strips of two triangles across it; its ends are the middles of the outer edges.
            List<(Vector3 A, Vector3 B)> Segments(params LightningSubdivisionOp[] topology)
            {
                var descriptor = new LightningDescriptor();
                descriptor.Topology.AddRange(topology);
                var bolt = new LightningBolt(d.Game, source, destination, descriptor);
                bolt.GenerateTexture(Gt(0), Matrix.Identity, Matrix.Identity, Matrix.CreateOrthographic(40, 40, -1, 1));
                var v = ((VertexPositionColor[])Field(bolt, "vertexArray")).Select(x => x.Position).ToArray();
                return Enumerable.Range(0, v.Length / 24).Select(i => ((v[24 * i] + v[24 * i + 19]) / 2, (v[24 * i + 5] + v[24 * i + 20]) / 2)).ToList();
            }
            void Same(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 1e-3f, $"{a} != {b}");

            var trunk = Segments(LightningSubdivisionOp.Jitter, LightningSubdivisionOp.Jitter, LightningSubdivisionOp.Jitter);
            Assert.Equal(8, trunk.Count);
            // Still one unbroken line from source to destination, bent at the new points.
            Same(source, trunk[0].A);
            Same(destination, trunk[7].B);
            for (int i = 0; i < 7; i++)
                Same(trunk[i].B, trunk[i + 1].A);
            var line = Vector3.Normalize(destination - source);
            Assert.Contains(trunk, s => Vector3.Cross(line, Vector3.Normalize(s.B - source)).Length() > 1e-3f);
            // A fork pass adds a branch from each new middle point; later passes split branches too.
            var forked = Segments(LightningSubdivisionOp.JitterAndFork);
            Assert.Equal(3, forked.Count);
            Same(forked[0].B, forked[2].A);
            Assert.Equal(9, Segments(LightningSubdivisionOp.JitterAndFork, LightningSubdivisionOp.JitterAndFork).Count);
        });
    }
}
