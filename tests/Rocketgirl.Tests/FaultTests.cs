using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarbebexLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Rocketgirl.Tests
{
    /// <summary>
    /// The faults of the first commit mended in 89df75b (issue 6) and after the review of the given files (issues 11
    /// and 12): each test fails without its mend.
    /// </summary>
    public class FaultTests : RulesTest
    {
        public FaultTests(GameDriver driver) : base(driver) { }

        [Fact]
        public void TheTRexProxyIsKeptAboveTheFloor()
        {
            // Level 2 brings the T. rex in at 18 s; its proxy wanders, held 300 above the floor's left end.
            var level = StartLevel(2, 20);
            var proxy = (Sprite)Field(level, "trexProxySprite");
            Assert.True(proxy.Enabled && (bool)Field(level, "effect_trex"));
            d.Run(() => proxy.Position = new Vector2(0, 700));
            UpdateWithLoadedDice(level, 250, 1); // not the rare jump to a random place
            float limit = ((float[])Field(level, "rocksMaxY"))[0] - 300;
            Assert.InRange(limit, 20, 680);
            Assert.Equal(limit, proxy.Position.Y);
            ToTitle();
        }

        [Fact]
        public void ShootersBeyondTheMaximumAreStruckByLightning()
        {
            // From 6 s level 1 sends one shooter at a time; at 16 s the maximum drops to none (no storm till 20 s).
            var level = StartLevel(1, 8);
            var shooters = ((List<Sprite>)Field(level, "shooters")).Cast<AnimatedSprite>().ToList();
            var bolt = (Sprite)Field(level, "lightningBolt");
            AnimatedSprite shooter = null;
            // A shooter may also crash into an enemy or a rock in that update; the next one is taken then.
            for (int tries = 0; shooter == null && tries < 5; tries++)
            {
                Assert.True(d.StepUntil(() => shooters.Any(s => s.Enabled && !s.IsDead), 600));
                UpdateWithLoadedDice(level, 120, 0); // the 1-in-120 chance comes up, but the shooter is within the maximum
                Assert.False(bolt.Enabled);
                shooter = shooters.SingleOrDefault(s => s.Enabled && !s.IsDead);
            }
            Assert.NotNull(shooter);
            Seek(16.5);
            var struckAt = shooter.Position / new Vector2(1280, 720) * 40 - new Vector2(20); // in the bolt's -20..20 space
            UpdateWithLoadedDice(level, 120, 0);
            Assert.Equal(0, (int)Field(level, "difficulty_shooters_max"));
            Assert.True(shooter.IsDead);
            Assert.True(bolt.Enabled);
            var at = ((LightningBolt)Field(bolt, "lightningBolt")).Destination;
            Near(struckAt, new Vector2(at.X, at.Y));
            ToTitle();
        }

        [Fact]
        public void TheRocketGirlIsDeadOnceSheDiesAndGoesOnceSheHasFallen() => d.Run(() =>
        {
            var girl = new RocketGirlSprite(d.Game) { Position = new Vector2(400, 300) };
            girl.Die();
            Assert.True(girl.IsDead);
            girl.Update(Gt(1 / 60.0));
            Assert.True(girl.Enabled);
            girl.Position = new Vector2(400, 800);
            girl.Update(Gt(1 / 60.0));
            Assert.False(girl.Enabled || girl.Visible);
        });

        [Fact]
        public void TheCloseupJetIsInFrontAtFullSizeAndBehindBelowIt() => d.Run(() =>
        {
            var jet = new F14CloseupSprite(d.Game) { DepthBack = 0.5f, DepthFront = 0.05f };
            jet.Initialize();
            // It enters at twice full size and shrinks to full size in 3 s, then chases.
            jet.Show();
            jet.Update(Gt(1 / 60.0));
            Assert.Equal(0.05f, jet.Depth);
            jet.Update(Gt(3));
            jet.Update(Gt(1 / 60.0));
            Assert.Equal(1f, jet.Scale, 2);
            Assert.Equal(0.05f, jet.Depth);
            jet.Scale = 0.8f;
            jet.Update(Gt(1 / 60.0));
            Assert.Equal(0.5f, jet.Depth);
        });

        [Fact]
        public void AnEnemyRocketTurnsAtMostOneFrameAnUpdateEitherWay() => d.Run(() =>
        {
            // Still in scale, its pose is frame 14.5 of 0..29.
            var rocket = new EnemyRocketSprite(d.Game) { TargetScale = 1, TargetScaleMin = 1, TargetScaleMax = 1 };
            rocket.Update(Gt(1 / 60.0));
            Assert.Equal(1f, rocket.FrameIndex);
            rocket.Update(Gt(1 / 60.0));
            Assert.Equal(2f, rocket.FrameIndex);
            rocket.FrameIndex = 29;
            rocket.Update(Gt(1 / 60.0));
            Assert.Equal(28f, rocket.FrameIndex);
        });

        [Fact]
        public void TheEndingShowsTheScoreAndHighScoreTheLevelHandsOver()
        {
            // As the last level ends: it has reached the ending and closes; MyGame hands its scores over.
            ToTitle();
            var level = Screen<GameLevelScreen>();
            d.Run(() =>
            {
                SetField(level, "score", 1234);
                SetField(level, "highScore", 5678);
                level.DidReachEnding = true;
            });
            CloseTitleFor(level);
            var ending = Screen<EndingScreen>();
            Assert.True(d.StepUntil(() => ending.Enabled, 10));
            Assert.Equal("1234", ((TextHelper)Field(ending, "scoreLabel")).FontText);
            Assert.Equal("HI 5678", ((TextHelper)Field(ending, "highScoreLabel")).FontText);
            ToTitle();
        }

        [Fact]
        public void SmokeWithEveryPooledPieceInUseIsLeftOut() => d.Run(() =>
        {
            var level = Screen<GameLevelScreen>();
            var pieces = (List<Sprite>)Field(level, "smokingShrapnels");
            pieces.ForEach(p => p.Enabled = true);
            try { typeof(GameLevelScreen).GetMethod("explodeWithSmoke", Any).Invoke(level, new object[] { new Vector2(400, 300) }); }
            finally { pieces.ForEach(p => p.IsActive = false); }
        });

        [Fact]
        public void ATiltedTRexKeepsAnUprightBoxInBothFolders() => d.Run(() =>
        {
            foreach (AnimatedSprite trex in new AnimatedSprite[] { new TRexSprite(d.Game), new RighteousRocket.TRexSprite(d.Game) })
            {
                trex.Position = new Vector2(400, 400);
                trex.Rotation = 0.5f; // within the ±45° it is held to
                var box = trex.BoundingBox;
                Assert.True(box.Min.X <= box.Max.X && box.Min.Y <= box.Max.Y);
                Assert.True(box.Intersects(new BoundingBox(new Vector3(460, 350, 0), new Vector3(470, 360, 0))));
            }
        });

        [Fact]
        public void ResettingAnEruptingVolcanoStopsItsShake() => d.Run(() =>
        {
            var volcano = new VolcanoSprite(d.Game);
            volcano.Initialize();
            volcano.Erupt();
            Assert.True(MyGame.GlobalCamera2D.JitterEnabled);
            volcano.Reset();
            Assert.False(MyGame.GlobalCamera2D.JitterEnabled);
        });

        [Fact]
        public void AShooterShowsEachAimPoseOnceInOrderAndPlaysItsWholeDeath() => d.Run(() =>
        {
            // Frames 90-144 stand in for aim poses 10-20, five frames a pose, and must show the same images.
            foreach (AnimatedSprite shooter in new AnimatedSprite[] { new ShooterSprite(d.Game), new RighteousRocket.ShooterSprite(d.Game) })
            {
                var names = Frames(Girl(shooter));
                for (int pose = 10; pose <= 20; pose++)
                    for (int copy = 0; copy < 5; copy++)
                        Assert.Equal(names[pose], names[90 + (pose - 10) * 5 + copy]);
            }
            // 001's first girl dies over frames 30-89.
            var old = new RighteousRocket.ShooterSprite(d.Game);
            old.Kill();
            for (int i = 0; i < 300; i++)
                old.Update(Gt(1 / 60.0));
            Assert.Equal(89f, Girl(old).FrameIndex);
        });

        [Fact]
        public void TheCloseupJetTiltsLevelHandsTheGirlOverAndDivesAway() => d.Run(() =>
        {
            F14CloseupSprite Chasing()
            {
                var jet = new F14CloseupSprite(d.Game) { DepthBack = 0.5f, DepthFront = 0.05f };
                jet.Initialize();
                jet.Show();
                jet.Update(Gt(3));
                jet.Update(Gt(1 / 60.0));
                Assert.Equal("Chasing", JetMode(jet));
                return jet;
            }
            void Step(F14CloseupSprite jet, int updates) { for (int i = 0; i < updates; i++) jet.Update(Gt(1 / 60.0)); }

            // Tilted and level, it holds the level pose, frame 80 of 70-89.
            var tilting = Chasing();
            tilting.CanTilt = true;
            SetField(tilting, "modeTime", TimeSpan.FromSeconds(11));
            Step(tilting, 1);
            Assert.Equal("Tilting", JetMode(tilting));
            for (int i = 0; i < 200 && JetMode(tilting) != "Tilted"; i++)
                Step(tilting, 1);
            Assert.Equal(80f, tilting.FrameIndex);
            for (int i = 0; i < 10; i++)
            {
                tilting.Velocity = Vector2.Zero;
                tilting.TargetPosition = tilting.Position;
                Step(tilting, 1);
            }
            Assert.Equal(80f, tilting.FrameIndex);

            // While the girl is in the air it still chases; once she lands it carries her piggyback.
            var jumping = Chasing();
            jumping.Jump();
            for (int i = 0; i < 400 && JetMode(jumping) != "JumpingGirl"; i++)
                Step(jumping, 1);
            Assert.True(jumping.IsChasing && !jumping.IsPiggyback);
            for (int i = 0; i < 400 && JetMode(jumping) != "PiggyBack"; i++)
                Step(jumping, 1);
            Assert.True(jumping.IsPiggyback && !jumping.IsChasing);

            // Leaving, it dives off the bottom, growing to twice its size in 2 s, then falls faster.
            var leaving = Chasing();
            leaving.Exit();
            for (int i = 0; i < 600 && JetMode(leaving) != "Exiting2"; i++)
                Step(leaving, 1);
            Step(leaving, 130);
            Assert.Equal(2f, leaving.Scale, 1);
            Assert.Equal(new Vector2(0, 100), leaving.Acceleration);
        });

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        static string JetMode(F14CloseupSprite jet) => Field(jet, "mode").ToString();
        static AnimatedSprite Girl(AnimatedSprite shooter) => (AnimatedSprite)Field(shooter, "girl");
        static List<string> Frames(AnimatedSprite sprite) => (List<string>)typeof(AnimatedSprite).GetField("frameNames", Any).GetValue(sprite);
    }
}
