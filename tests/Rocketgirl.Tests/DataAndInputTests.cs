/*
 * Checks the save file, input edge detection, camera easing and clamping, the pause dialog and the
 * unlock after a finished level, all driven through the shared game driver `d`. Game-side calls
 * run through d.Run, and frames advance with Step, Press or StepUntil. Each test that changes
 * shared state puts it back in a finally block, so later tests start from the same state: the save
 * is restored, held keys and buttons are released, and Quiet is closed with EndQuiet.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Rocketgirl.Tests
{
    /// <summary>The save file, input edges, the camera's bounds, the pause dialog and the unlocks.</summary>
    public class DataAndInputTests : RulesTest
    {
        public DataAndInputTests(GameDriver driver) : base(driver) { }

        [Fact]
        public void TheSaveRoundTripsAndAMissingOrUnreadableFileIsMadeAfresh() => d.Run(() =>
        {
            // Write below and the delete further down act on HighScoreData.FILENAME in this store,
            // which is the file LoadHighScores and Initialize read.
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            void Write(string text)
            {
                using var stream = store.OpenFile(HighScoreData.FILENAME, FileMode.Create, FileAccess.Write);
                stream.Write(Encoding.UTF8.GetBytes(text));
            }
            // A fresh save holds ten levels, each scored 0 and locked.
            void Fresh()
            {
                var fresh = HighScoreData.LoadHighScores();
                Assert.Equal(new int[10], fresh.HighScoreForLevel);
                Assert.Equal(new bool[10], fresh.IsLevelUnlocked);
            }
            // Kept so the finally block can write the player's save back, even when an assertion
            // fails midway.
            var before = HighScoreData.LoadHighScores();
            try
            {
                var data = new HighScoreData(10);
                data.HighScoreForLevel[0] = 4321;
                data.HighScoreForLevel[9] = 7;
                data.IsLevelUnlocked[1] = data.IsLevelUnlocked[3] = true;
                HighScoreData.SaveHighScores(data);
                var back = HighScoreData.LoadHighScores();
                Assert.Equal(data.HighScoreForLevel, back.HighScoreForLevel);
                Assert.Equal(data.IsLevelUnlocked, back.IsLevelUnlocked);
                // Count round-trips as the size given to the constructor.
                Assert.Equal(10, back.Count);
                // A shorter save replaces the file whole, and Initialize leaves a readable file alone.
                var small = new HighScoreData(2);
                small.HighScoreForLevel[0] = 12;
                HighScoreData.SaveHighScores(small);
                // Had Initialize rewritten the file, the load below would give ten zeros instead
                // of { 12, 0 }.
                HighScoreData.Initialize();
                Assert.Equal(new[] { 12, 0 }, HighScoreData.LoadHighScores().HighScoreForLevel);

                store.DeleteFile(HighScoreData.FILENAME);
                HighScoreData.Initialize();
                Assert.True(store.FileExists(HighScoreData.FILENAME));
                Fresh();
                // An XML save cut off mid-element cannot be read, so Initialize replaces it with a
                // fresh one.
                Write("<HighScoreData><HighScoreForLevel><int>5");
                HighScoreData.Initialize();
                Fresh();
                // A save without the unlock array loads with every level locked.
                Write("<HighScoreData><HighScoreForLevel><int>5</int></HighScoreForLevel><Count>1</Count></HighScoreData>");
                // Loaded directly, without Initialize, so the missing element itself must default
                // to all false.
                Assert.Equal(new bool[10], HighScoreData.LoadHighScores().IsLevelUnlocked);
            }
            finally
            {
                HighScoreData.SaveHighScores(before);
            }
        });

        [Fact]
        public void InputCountsAPressOnlyOnTheFrameItGoesDown()
        {
            Quiet();
            try
            {
                var input = d.Game.InputManager;
                d.KeyDown(Keys.Escape);
                d.Step();
                // Escape counts both as a key press and as a back move for player one.
                Assert.True(input.DidMoveBack(PlayerIndex.One) && input.DidPressKey(Keys.Escape));
                // Still held on the next frame, it is no longer a fresh press.
                d.Step();
                Assert.False(input.DidPressKey(Keys.Escape));
                // Reset drops the press that is fresh this frame (the one that opened a screen).
                d.KeyUp(Keys.Escape);
                d.KeyDown(Keys.Enter);
                d.Step();
                Assert.True(input.DidSelect(PlayerIndex.One));
                // Reset runs on the game thread, and only the press that is fresh this frame is
                // cleared.
                d.Run(input.Reset);
                Assert.False(input.DidSelect(PlayerIndex.One));

                var pad = d.ConnectPad();
                // One step lets the input manager see the pad before its buttons are held.
                d.Step();
                d.Hold(pad, Buttons.A | Buttons.DPadDown);
                d.Step();
                Assert.True(input.DidPressButton(pad, Buttons.A) && input.DidSelect(pad) && input.DidMoveDown(pad));
                // Another pad index reports nothing, and a button that is still down is not a
                // release.
                Assert.False(input.DidMoveUp(pad) || input.DidReleaseButton(pad, Buttons.A) || input.DidPressButton(pad + 1, Buttons.A));
                d.Step();
                Assert.False(input.DidPressButton(pad, Buttons.A) || input.DidMoveDown(pad));
                d.Release(pad, Buttons.A | Buttons.DPadDown);
                d.Hold(pad, Buttons.B);
                d.Step();
                // A release counts on the frame the button goes up, and B counts as back.
                Assert.True(input.DidReleaseButton(pad, Buttons.A) && input.DidMoveBack(pad));
                d.Run(input.Reset);
                Assert.False(input.DidMoveBack(pad) || input.DidReleaseButton(pad, Buttons.A));
            }
            finally
            {
                d.ReleaseAll();
                EndQuiet();
            }
        }

        [Fact]
        public void APadHeldAtTheFirstUpdateCountsAsPressedInBothFolders()
        {
            // A is already down before either manager exists, so each manager's first Update has
            // no earlier frame to compare against.
            var pad = d.ConnectPad();
            d.Hold(pad, Buttons.A);
            d.Step();
            try
            {
                d.Run(() =>
                {
                    var input = new InputManager(d.Game);
                    var old = new RighteousRocket.InputManager(d.Game);
                    input.Update(Gt(1 / 60.0));
                    old.Update(Gt(1 / 60.0));
                    Assert.True(input.DidPressButton(pad, Buttons.A) && input.DidSelect(pad));
                    Assert.True(old.DidPressButton(pad, Buttons.A) && old.DidSelect(pad));
                });
            }
            finally
            {
                d.ReleaseAll();
            }
        }

        [Fact]
        public void TheCameraEasesTowardItsTargetAndKeepsItsViewOnTheScreen()
        {
            // One 1/60 s step moves 5% of the gap: x goes 640 + 0.05 × 360 = 658, and y goes 360 −
            // 0.05 × 60 = 357.
            var camera = new Camera2d { Zoom = 2, ZoomTarget = 2, Pos = new Vector2(640, 360), PositionTarget = new Vector2(1000, 300) };
            camera.Update(Gt(1 / 60.0));
            Near(new Vector2(658, 357), camera.Pos);
            // At zoom 2 the view is 640 by 360, so its centre stays within 320..960 and 180..540.
            for (int i = 0; i < 400; i++)
                camera.Update(Gt(1 / 60.0));
            // Easing alone would reach x 1000, but the view's right edge holds the centre at 1280
            // − 320 = 960. The target y of 300 is within bounds.
            Near(new Vector2(960, 300), camera.Pos);
            camera.PositionTarget = new Vector2(-500, 2000);
            for (int i = 0; i < 400; i++)
                camera.Update(Gt(1 / 60.0));
            // −500 clamps to the left limit 320, and 2000 clamps to the bottom limit 540.
            Near(new Vector2(320, 540), camera.Pos);
        }

        [Fact]
        public void ThePauseDialogWrapsItsChoicesAndCancelResumeAndQuitDoWhatTheySay()
        {
            var level = StartLevel(1);
            var dialog = (PauseDialog)Field(level, "pauseDialog");
            d.Press(Keys.Escape);
            Assert.True(level.IsPaused);
            Assert.Equal(0, dialog.SelectedIndex);
            // The two choices wrap: Down from 1 returns to 0, and Up from 0 goes to 1.
            foreach (var (key, index) in new[] { (Keys.Down, 1), (Keys.Down, 0), (Keys.Up, 1), (Keys.Up, 0) })
            {
                d.Press(key);
                Assert.Equal(index, dialog.SelectedIndex);
            }
            // Enter on choice 0 resumes, which is a choice and not a cancel, so DidCancel stays
            // false.
            d.Press(Keys.Enter);
            Assert.False(level.IsPaused);
            Assert.False(dialog.DidCancel);
            // Escape or the pad's B cancel, even with Quit chosen.
            d.Press(Keys.Escape);
            d.Press(Keys.Down);
            d.Press(Keys.Escape);
            Assert.False(level.IsPaused);
            var pad = d.ConnectPad();
            d.Press(Keys.Escape);
            d.Press(Keys.Down);
            d.PressButton(pad, Buttons.B);
            // B cancels from the Quit choice as Escape does, and the level stays enabled.
            Assert.True(dialog.DidCancel && !level.IsPaused && level.Enabled);
            // Quit leaves the level for the level select.
            d.Press(Keys.Escape);
            d.Press(Keys.Down);
            d.Press(Keys.Enter);
            // Allows up to 60 steps for the transition to the level select.
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 60));
            Assert.False(level.Enabled);
        }

        [Fact]
        public void FinishingALevelUnlocksTheNextAndKeepsTheRestOfTheSave()
        {
            // The seeded save has level index 1 unlocked and a score on index 0, so the test can
            // show that finishing merges into the save and does not overwrite it.
            d.Run(() =>
            {
                var data = new HighScoreData(10);
                data.IsLevelUnlocked[1] = true;
                data.HighScoreForLevel[0] = 999999;
                HighScoreData.SaveHighScores(data);
            });
            // Level 1 ends with its song at 179 s: the girl flies off, the screen fades to white, level 2 starts.
            var level = StartLevel(1, 179.5);
            // Read before the finish, since completing the level adds one life.
            int lives = (int)Field(level, "lives");
            Assert.True(d.StepUntil(() => (int)Field(level, "level") == 2, 900));
            var saved = d.Run(HighScoreData.LoadHighScores);
            // Only index 2 is newly unlocked; index 1 stays unlocked, and indexes 0 and 3 stay
            // locked.
            Assert.Equal(new[] { false, true, true, false }, saved.IsLevelUnlocked[..4]);
            Assert.Equal(999999, saved.HighScoreForLevel[0]);
            Assert.Equal(lives + 1, (int)Field(level, "lives"));
            Assert.True(d.StepUntil(() => Mode(level) == "Playing", 600));
            // Returns to the title so later tests start from there.
            ToTitle();
        }
    }
}
