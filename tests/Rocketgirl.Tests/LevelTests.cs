/*
 * Plays the levels through the real game to check songs, flying, scoring, crashes, the trial wall,
 * unlocking, pause, game over and the ending. Play reaches a level from the title through level
 * select, and Pad binds a virtual pad to logical player one. Private state such as lives, gameMode
 * and the labels is read and written by reflection through GameTest's Field and SetField. Seek
 * moves the song, which the level's script follows, so a test can jump to a moment near the trial
 * wall or the level's end. Each test that leaves a screen other than the title open finishes with
 * ToTitle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Rocketgirl.Tests
{
    /// <summary>
    /// The levels, pause, game over and the ending, played through the real MyGame. The level's script follows
    /// the song in real time, and frames here are slow (software GL), so waits are on conditions, not frame counts.
    /// </summary>
    public class LevelTests : GameTest
    {
        /// <summary>
        /// Expected ActiveSong names: the tests check Song1 under level 1, Song2 under level 2 and
        /// Song3 under level 3.
        /// </summary>
        const string Song1 = "fast forward 3min", Song2 = "blvd", Song3 = "here it comes";

        public LevelTests(GameDriver driver) : base(driver) { }

        /// <summary>
        /// Looked up again on every access, so it always reflects the one GameLevelScreen
        /// component, or null if none is registered.
        /// </summary>
        GameLevelScreen Level => Screen<GameLevelScreen>();
        /// <summary>
        /// The cast throws if the private lives field changes type, which surfaces as a test error
        /// rather than a wrong count.
        /// </summary>
        int Lives => (int)Field(Level, "lives");
        Sprite Player => (Sprite)Field(Level, "player");
        /// <summary>
        /// Reads the text a TextHelper field currently shows, e.g. pauseLabel or highScoreLabel.
        /// </summary>
        string Label(object screen, string name) => ((TextHelper)Field(screen, name)).FontText;

        /// <summary>Title, level select (Right to the level, Enter), until the level plays.</summary>
        GameLevelScreen Play(int level)
        {
            ToTitle();
            // Makes level select open on level 1, so reaching level n takes n-1 presses of Right;
            // Play(3) presses it twice.
            MyGame.StartLevel = 1;
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 120));
            for (int i = 1; i < level; i++)
                d.Press(Keys.Right);
            d.Press(Keys.Enter);
            // The wait is long because software GL makes frames slow, and the level has to be both
            // enabled and in the Playing mode.
            Assert.True(d.StepUntil(() => Level.Enabled && Mode(Level) == "Playing", 1200));
            // Guards against a locked or mis-selected level: the screen's own level field must
            // match the requested number.
            Assert.Equal(level, Field(Level, "level"));
            return Level;
        }

        /// <summary>The level's song is the one playing, and its position moves on.</summary>
        void AssertSong(string name)
        {
            // MediaPlayer is read through d.Run, so the query happens on the game thread.
            Assert.Equal(name, d.Run(() => MediaPlayer.Queue.ActiveSong.Name));
            var at = d.Run(() => MediaPlayer.PlayPosition);
            // Comparing against a snapshot of the position shows the song is actually advancing,
            // not just queued or paused.
            Assert.True(d.StepUntil(() => MediaPlayer.State == MediaState.Playing && MediaPlayer.PlayPosition > at, 600));
        }


        PlayerIndex Pad()
        {
            // ConnectPad hands back the slot MonoGame assigned, which is the lowest free
            // PlayerIndex.
            var pad = d.ConnectPad();
            // Binds logical player one to that slot, so the level's player-one input comes from
            // this pad.
            LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, pad);
            return pad;
        }

        /// <summary>Takes control with a tap of A and lets the girl fall until she crashes.</summary>
        void Crash(PlayerIndex pad)
        {
            // Waits until player_invincible has counted down to zero before taking control, so the
            // crash that follows can be registered.
            Assert.True(d.StepUntil(() => (TimeSpan)Field(Level, "player_invincible") == TimeSpan.Zero, 600));
            d.PressButton(pad, Buttons.A);
            // Leaving Playing also counts, because with no lives left the crash goes straight to
            // game over instead of setting player_dead.
            Assert.True(d.StepUntil(() => (bool)Field(Level, "player_dead") || Mode(Level) != "Playing", 1200));
        }

        [Fact]
        public void LevelOnePlaysItsSongAndTheGirlThrustsScoresAndCrashes()
        {
            // The save holds a high score of 0 and only level 1 unlocked.
            Save(1);
            var level = Play(1);
            AssertSong(Song1);
            var pad = Pad();
            // Ten frames with the pad attached but no input.
            d.Step(10);
            Assert.Equal(0, level.Score); // no score before the player takes control
            float y = Player.Position.Y;
            d.Hold(pad, Buttons.A);
            // Screen Y grows downwards, so a rise of more than 40 pixels shows up as Y dropping
            // below the start minus 40.
            Assert.True(d.StepUntil(() => Player.Position.Y < y - 40, 300), "rises while A is held");
            d.Release(pad, Buttons.A);
            y = Player.Position.Y;
            Assert.True(d.StepUntil(() => Player.Position.Y > y + 40, 300), "falls without A");
            int score = level.Score;
            Assert.True(score > 0);
            // Five more frames of play must raise the score again, so scoring continues over time.
            d.Step(5);
            Assert.True(level.Score > score);
            int lives = Lives;
            Crash(pad);
            Assert.True(d.StepUntil(() => Lives == lives - 1, 600), "a crash costs a life");
            // A life was left, so play carries on instead of ending the game.
            Assert.Equal("Playing", Mode(Level));
        }

        [Fact]
        public void TrialEndsLevelOneAtOneHundredSecondsAndAsksToBuy()
        {
            Save(1);
            // Guide.IsTrialMode is static and outlives this test; it is left on, which is also the
            // value the other tests restore it to.
            Guide.IsTrialMode = true;
            var level = Play(1);
            var pad = Pad();
            // Half a second before the 100 s trial wall.
            Seek(99.5);
            Assert.True(d.StepUntil(() => (bool)Field(level, "didShowTrialWall"), 600));
            Assert.True(d.Run(() => MediaPlayer.PlayPosition.TotalSeconds) > 100);
            Assert.Equal(0, Lives); // at once, not by deaths
            // With no lives left after the wall, the next crash ends the run in GameOver.
            Crash(pad);
            Assert.True(d.StepUntil(() => Mode(Level) == "GameOver", 600));
            Assert.Equal("WANT MORE? Buy the full game today!", Label(level, "pauseLabel"));
            // Returns to the title so the next test starts from a known screen.
            ToTitle();
        }

        [Fact]
        public void LevelTwoIsPlayedOnceTheSaveUnlocksIt()
        {
            Save(1);
            ToTitle();
            MyGame.StartLevel = 1;
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 120));
            // Level 2 is locked here, so Enter on it should leave level select in place.
            d.Press(Keys.Right);
            d.Press(Keys.Enter);
            d.Step(10);
            Assert.True(Screen<LevelSelectScreen>().Enabled, "a locked level does not start");
            Assert.False(Level.Enabled);

            // Rewrites the save with level 2 unlocked; Play visits level select again, which now
            // offers it.
            Save(1, 2);
            Play(2);
            AssertSong(Song2);
            ToTitle();
        }

        [Fact]
        public void LevelThreeIsPlayedFromTheSaveAndCompletingItReachesTheEnding()
        {
            // Index 0 is the slot the ending's HighScore is compared against below. Levels 1 to 3
            // are unlocked.
            SaveWithHighScore(9999, 1, 2, 3);
            var level = Play(3);
            AssertSong(Song3);
            // A known score below 9999 checks that the ending receives the level's score while the
            // saved high score stays 9999.
            SetField(level, "score", 4321);
            // Jumps close to the end of the song, so LevelComplete arrives within the 600-frame
            // wait.
            Seek(179.5);
            Assert.True(d.StepUntil(() => Mode(Level) == "LevelComplete", 600));
            Assert.Equal("LEVEL FINISHED!", Label(level, "pauseLabel"));
            var ending = Screen<EndingScreen>();
            // Level 3 is the last level, so completing it hands over to the ending screen instead
            // of a next level.
            Assert.True(d.StepUntil(() => ending.Enabled, 1200), "the ending follows level 3");
            Assert.False(level.Enabled);
            Assert.True(level.DidReachEnding);
            Assert.Equal(4321, ending.Score);
            Assert.Equal(9999, ending.HighScore);
            ToTitle();
        }

        [Fact]
        public void CompletingLevelOneUnlocksAndStartsLevelTwo()
        {
            Save(1);
            // Switches to the full game for this test. The finally block puts trial mode back even
            // if an assert fails, so later tests still see the trial.
            Guide.IsTrialMode = false;
            try
            {
                var level = Play(1);
                int lives = Lives;
                Seek(179.5);
                Assert.True(d.StepUntil(() => Mode(Level) == "LevelComplete", 600));
                Assert.Equal(lives, Lives); // the full game has no trial wall at 100 s
                // The same GameLevelScreen instance carries on into level 2; its level field moves
                // to 2 and it returns to Playing.
                Assert.True(d.StepUntil(() => (int)Field(level, "level") == 2 && Mode(Level) == "Playing", 1200), "level 2 follows");
                Assert.True(level.Enabled);
                // Reads the file back from disk, proving that completing level 1 wrote the unlock
                // into the save.
                Assert.True(HighScoreData.LoadHighScores().IsLevelUnlocked[2], "level 2 unlocked in the save");
                AssertSong(Song2);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            ToTitle();
        }

        [Fact]
        public void PauseResumesOrQuitsToTheMenus()
        {
            Save(1);
            var level = Play(1);
            var pad = Pad();
            // Kept as a reference, so its Visible flag can be checked both after pausing and after
            // resuming.
            var dialog = (Sprite)Field(level, "pauseDialog");
            d.Press(Keys.Escape);
            Assert.True(d.Game.IsPaused);
            Assert.True(dialog.Visible);
            // Pausing the game also pauses the song.
            Assert.Equal(MediaState.Paused, d.Run(() => MediaPlayer.State));
            d.Press(Keys.Down); // Quit
            d.Press(Keys.Up);   // back on Resume
            d.Press(Keys.Enter);
            d.Step(2);
            Assert.False(d.Game.IsPaused);
            Assert.False(dialog.Visible);
            AssertSong(Song1);

            // The pad's Start button opens the same pause dialog as Escape.
            d.PressButton(pad, Buttons.Start);
            Assert.True(d.Game.IsPaused);
            d.Press(Keys.Up); // wraps round to Quit
            d.Press(Keys.Enter);
            // Quit from the pause dialog closes the level and lifts the pause on the way back to
            // level select.
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 120), "Quit goes back to level select");
            Assert.False(level.Enabled);
            Assert.False(d.Game.IsPaused);
        }

        [Fact]
        public void GameOverReturnsToLevelSelectAndSavesTheHighScore()
        {
            Save(1);
            var level = Play(1);
            var pad = Pad();
            // With no lives left, the next crash ends the game.
            SetField(level, "lives", 0);
            Crash(pad);
            Assert.True(d.StepUntil(() => Mode(Level) == "GameOver", 600));
            Assert.Equal("GAME OVER", Label(level, "pauseLabel"));
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 600), "game over goes back to level select");
            Assert.False(level.Enabled);
            // Loaded fresh from the save, so this checks what game over wrote to disk, not just
            // the screen's memory.
            int high = HighScoreData.LoadHighScores().HighScoreForLevel[0];
            Assert.True(high > 0);
            Assert.Equal(level.HighScore, high);

            // Next play shows it; quitting with a lower score keeps it.
            d.Press(Keys.Enter);
            // Enter at level select starts level 1 again, the entry still selected.
            Assert.True(d.StepUntil(() => level.Enabled && Mode(Level) == "Playing", 1200));
            d.Step(2);
            // The two extra frames let the label show the saved high score.
            Assert.Equal("HI " + high, Label(level, "highScoreLabel"));
            // Escape pauses; Down then Enter picks Quit, leaving with the new run's lower score.
            d.Press(Keys.Escape);
            d.Press(Keys.Down);
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<LevelSelectScreen>().Enabled, 120));
            // The stored high score is unchanged, because a lower score does not replace it.
            Assert.Equal(high, HighScoreData.LoadHighScores().HighScoreForLevel[0]);
        }

        [Fact]
        public void EndingShowsTheScoresScrollsTheCreditsAndReturnsToTheTitle()
        {
            // Starts from the title, since Open hides the title before showing the ending.
            ToTitle();
            var ending = Screen<EndingScreen>();
            // As MyGame hands over from a level that reached the ending.
            void Open()
            {
                // Mimics MyGame's handover: hide the title, give the ending its scores, activate
                // it and make it currentScreen, so MyGame treats it as the active screen.
                d.Run(() =>
                {
                    Screen<StartScreen>().Enabled = Screen<StartScreen>().Visible = false;
                    ending.Score = 1234;
                    ending.HighScore = 5678;
                    ending.Activate();
                    SetField(d.Game, "currentScreen", ending);
                });
                // Two frames let the activated ending update and draw, so its labels hold the new
                // values.
                d.Step(2);
            }
            Open();
            Assert.True(ending.Enabled);
            Assert.Equal("1234", Label(ending, "scoreLabel"));
            Assert.Equal("HI 5678", Label(ending, "highScoreLabel"));
            // The credits' proxy sprite carries the scroll position, and Y falling over ten frames
            // means the credits move up.
            var credits = (Sprite)Field(ending, "creditsLabelProxy");
            float y = credits.Position.Y;
            d.Step(10);
            Assert.True(credits.Position.Y < y, "the credits scroll up");
            d.Press(Keys.Enter);
            Assert.True(d.StepUntil(() => Screen<StartScreen>().Enabled, 60), "Enter returns to the title");
            Assert.False(ending.Enabled);

            Open();
            // 43.9 s is just short of 44 s, so the next few updates cross the moment the final
            // fade starts.
            SetField(ending, "songPosition", TimeSpan.FromSeconds(43.9));
            Assert.True(d.StepUntil(() => (bool)Field(ending, "didStartFinalFadeout"), 60), "the final fade starts at 44 s");
            ((Sprite)Field(ending, "screenFader")).Alpha = 0.9f; // a second before the 10 s fade ends
            // Once the fade completes, the ending disables itself.
            Assert.True(d.StepUntil(() => !ending.Enabled, 600), "the fade's end closes the ending");
            // Two more frames let MyGame hand over to the title.
            d.Step(2);
            Assert.True(Screen<StartScreen>().Enabled, "the timer returns to the title");

            Open();
            // The centre of the 1280x720 back buffer.
            d.Click(new Vector2(640, 360));
            d.Step(5);
            Assert.False(ending.Enabled);
            // The failure message names whichever screen MyGame holds as current, to show where
            // the click led.
            Assert.True(Screen<StartScreen>().Enabled, "a click returns to the title and stays there, not on " + Field(d.Game, "currentScreen").GetType().Name);
        }
    }
}
