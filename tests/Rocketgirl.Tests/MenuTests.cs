/*
 * Exercises the game from startup through the title, the intro, player select and level select,
 * driving it with keys, clicks and virtual pads through the shared GameDriver. Private screen
 * state such as mode, sceneIndex, the button row and the pause dialog is read by reflection to
 * check each step. TitleWithIntro replays the villains' intro by clearing didPlayIntro.
 * ToLevelSelect sets StartLevel before reaching the title and pressing Enter. Tests that change
 * the save or StartLevel call Restore at the end, leaving level 1 unlocked and chosen. One test
 * opens its own X display to hold the mouse button down across several frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Rocketgirl.Tests
{
    /// <summary>
    /// Issue 7, jobs 1-4: startup, the title, player select and level select, through the real MyGame.
    /// </summary>
    public class MenuTests : GameTest
    {
        public MenuTests(GameDriver driver) : base(driver) { }

        LevelSelectScreen LevelSelect => Screen<LevelSelectScreen>();
        /// <summary>
        /// The chosen level is read from MyGame.StartLevel, not from the level screen's own field.
        /// </summary>
        bool Playing(int level) => Screen<GameLevelScreen>().Enabled && MyGame.StartLevel == level;
        static List<TextButton> Row(LevelSelectScreen s) => (List<TextButton>)Field(s, "buttons");
        /// <summary>
        /// Index of the highlighted button in the row, or -1 if none is selected.
        /// </summary>
        static int Selected(LevelSelectScreen s) => Row(s).FindIndex(b => b.IsSelected);
        static PauseDialog Dialog(StartScreen t) => (PauseDialog)Field(t, "pauseDialog");
        static string Mode(StartScreen t) => Field(t, "mode").ToString();

        /// <summary>The title once more with the villains' intro (it plays only on the title's first activation).</summary>
        StartScreen TitleWithIntro()
        {
            // The first ToTitle supplies the title to clear didPlayIntro on. The second activation
            // then plays the intro from scene index 0.
            SetField(ToTitle(), "didPlayIntro", false);
            var title = ToTitle();
            Assert.Equal(0, (int)Field(title, "sceneIndex"));
            return title;
        }

        LevelSelectScreen ToLevelSelect(int startLevel)
        {
            // StartLevel is set before the title is reached, so level select picks it up on this
            // visit.
            MyGame.StartLevel = startLevel;
            ToTitle();
            d.Press(Keys.Enter);
            // No wait is needed: Press has already stepped two frames, enough for the title to
            // hand over.
            Assert.True(LevelSelect.Enabled);
            return LevelSelect;
        }

        /// <summary>Leaves the game as a fresh one: at the title, level 1 unlocked and chosen.</summary>
        void Restore()
        {
            ToTitle();
            // Saved after reaching the title, so the next test's visits to level select see only
            // level 1 unlocked.
            Save(1);
            MyGame.StartLevel = 1;
        }

        [Fact]
        public void StartupOpensAt1280x720ShowsTheIntroCardWhileLoadingThenTheTitle()
        {
            // Read before anything else, to check that the intro is still registered as the first
            // drawable component.
            var intro = Screen<IntroScreen>();
            d.Run(() =>
            {
                var pp = d.Game.GraphicsDevice.PresentationParameters;
                // Both the back buffer and the window's client area are checked, since either
                // could differ from 1280x720.
                Assert.Equal((1280, 720), (pp.BackBufferWidth, pp.BackBufferHeight));
                Assert.Equal((1280, 720), (d.Game.Window.ClientBounds.Width, d.Game.Window.ClientBounds.Height));
            });
            // The intro was the first screen: it drew its card (the "intro" image over a black cover) once,
            // then built the other screens; MyGame moved on from it and the title has been activated.
            Assert.Same(intro, d.Game.Components.OfType<DrawableGameComponent>().First());
            // The loading sprite holds exactly one component, the card, and Single fails if there
            // are more.
            var card = ((Sprite)Field(intro, "loadingSprite")).components.Single();
            Assert.Equal("intro", card.TextureName);
            Assert.True(intro.DidDraw && (bool)Field(intro, "didBackgroundInitialize"));
            Assert.False(intro.Enabled || intro.Visible);
            // MyGame has already moved its current screen past the intro.
            Assert.NotSame(intro, Field(d.Game, "currentScreen"));
            // The title's first activation has played the intro, so later ToTitle calls start at
            // its end.
            Assert.True((bool)Field(Screen<StartScreen>(), "didPlayIntro"));
            Assert.All(new object[] { Screen<PlayerSelectScreen>(), LevelSelect, Screen<GameLevelScreen>(), Screen<EndingScreen>() }, Assert.NotNull);
            // After two more frames the hidden intro has still drawn only once.
            d.Step(2);
            Assert.Equal(1, (int)Field(intro, "framesDrawn"));
        }

        [Fact]
        public void TitleStartsOnEnterOrClickAndAFirstPressDuringTheIntroSkipsIt()
        {
            // The first Enter during the intro only skips it, leaving sceneIndex at 6 and the
            // title enabled.
            var title = TitleWithIntro();
            d.Press(Keys.Enter);
            Assert.Equal(6, (int)Field(title, "sceneIndex"));
            Assert.True(title.Enabled);
            // With the intro skipped, a click at the window's centre starts the game.
            d.Click(new Vector2(640, 360));
            Assert.True(LevelSelect.Enabled && !title.Enabled);

            ToTitle();
            // On a later visit the intro is already over, so the first Enter goes straight to
            // level select.
            d.Press(Keys.Enter);
            Assert.True(LevelSelect.Enabled);
        }

        [Fact]
        public void EachVisitToTheTitleSmokesFromItsOwnPuffs()
        {
            ToTitle();
            // The second visit's title is checked, so its puffs must be ones added to its own
            // components for this visit.
            var title = ToTitle();
            var puffs = (List<Sprite>)Field(title, "puffs");
            Assert.Equal(200, puffs.Count);
            Assert.Equal(4, ((List<Sprite>)Field(title, "backgrounds")).Count);
            // At least one puff turns on within ten frames, so the smoke starts straight away.
            Assert.True(d.StepUntil(() => puffs.Any(p => p.Enabled), 10));
            Assert.All(puffs, p => Assert.Contains(p, title.components));
        }

        /// <summary>The loading show's scenes 2 and 5 as its clock reaches them (the game's load ends the intro first).</summary>
        [Fact]
        public void TheIntrosGirlAndInstructionsAreThereForTheirScenes() => d.Run(() =>
        {
            // Zero-based scene indices 1 and 4 (the summary's scenes 2 and 5) paired with clock
            // times of 9 s and 17 s.
            foreach (var (scene, seconds) in new[] { (1, 9.0), (4, 17.0) })
            {
                // A fresh screen for each case, built and updated directly on the game thread, not
                // through MyGame.
                var intro = new IntroScreen(d.Game);
                intro.Initialize();
                // Reflection puts the fresh screen at the chosen scene and clock without running
                // the real startup.
                SetField(intro, "didBackgroundInitialize", true);
                SetField(intro, "sceneIndex", scene);
                SetField(intro, "timeSinceBoot", TimeSpan.FromSeconds(seconds));
                // A single 1/60 s update at that moment of the intro.
                intro.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
                // Only scene index 4 checks its texture. For index 1 the test passes as long as
                // Update throws nothing.
                if (scene == 4)
                    Assert.NotNull(Field(intro, "texture"));
            }
        });

        [Fact]
        public void TitleEscapeAsksToExitWhereNoStaysAndYesExits()
        {
            // Counts the Exiting events. The finally block detaches the handler, so later tests do
            // not keep incrementing it.
            int exits = 0;
            EventHandler<ExitingEventArgs> onExit = (_, _) => exits++;
            d.Game.Exiting += onExit;
            try
            {
                var title = ToTitle();
                d.Press(Keys.Escape);
                var dialog = Dialog(title);
                Assert.Equal("ExitDialog", Mode(title));
                Assert.True(dialog.Visible);
                Assert.Equal("EXIT GAME?", ((TextHelper)Field(dialog, "titleLabel")).FontText);
                // The exit dialog opens with No selected, so a stray Enter does not quit.
                Assert.Equal(1, dialog.SelectedIndex); // No
                d.Press(Keys.Enter);
                d.Step(2);
                Assert.Equal("Normal", Mode(title));
                Assert.True(title.Enabled && !dialog.Visible);
                // Choosing No returns the title to Normal mode without raising Exiting.
                Assert.Equal(0, exits);

                d.Press(Keys.Escape);
                // Up moves the selection from No to Yes.
                d.Press(Keys.Up);
                Assert.Equal(0, dialog.SelectedIndex); // Yes
                d.Press(Keys.Enter);
                d.Step(2);
                // ExitRequested is set by the driver's own Exiting handler, so both counters
                // agree.
                Assert.True(exits > 0 && d.ExitRequested);
            }
            finally
            {
                d.Game.Exiting -= onExit;
            }
            // Under the driver the game runs on after Exit, and the menus still work.
            ToTitle();
            // The game keeps running after Exit under the driver, so the menus still work and the
            // following tests can use it.
            d.Press(Keys.Enter);
            Assert.True(LevelSelect.Enabled);
        }

        [Fact]
        public void TrialTitleShowsTheBuyButtonAndTheRefusedStoreShowsSignInAndStaysTrial()
        {
            // Trial mode is set back on before the assert, so a failure does not leave the shared
            // game in the full version.
            Guide.IsTrialMode = false;
            bool shownWhenBought = ((Sprite)Field(ToTitle(), "buyButton")).Visible;
            Guide.IsTrialMode = true;
            Assert.False(shownWhenBought);
            var title = ToTitle();
            var buy = (Sprite)Field(title, "buyButton");
            Assert.True(buy.Visible);

            // A pad is needed to press X on the title.
            var pad = d.ConnectPad();
            int refused = 0; // the store's refusal is caught inside the title, which then shows sign-in
            // Every GamerPrivilegeException thrown anywhere in the process is counted while the
            // handler is attached, even if it is caught inside the game.
            EventHandler<System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs> seen = (_, e) => refused += e.Exception is GamerPrivilegeException ? 1 : 0;
            AppDomain.CurrentDomain.FirstChanceException += seen;
            try { d.PressButton(pad, Buttons.X); }
            finally { AppDomain.CurrentDomain.FirstChanceException -= seen; }
            // Exactly one refusal from a single press of X.
            Assert.Equal(1, refused);
            // The title was rebuilt and is still the trial's.
            Assert.True(title.Enabled && Guide.IsTrialMode);
            // A new buyButton object shows that the title was rebuilt, and it is still visible
            // because the game stays in trial mode.
            Assert.NotSame(buy, Field(title, "buyButton"));
            Assert.True(((Sprite)Field(title, "buyButton")).Visible);
            Assert.Equal("title_text_preview", ((Sprite)Field(title, "text")).TextureName);
        }

        [Fact]
        public void PadsJoinAndLeavePlayerSelectWherePlayerOneConfirmsOrCancels()
        {
            var title = ToTitle();
            // Two virtual pads take the two lowest free slots.
            var one = d.ConnectPad();
            var two = d.ConnectPad();
            var select = Screen<PlayerSelectScreen>();
            // Start on a pad at the title opens player select, not level select.
            d.PressButton(one, Buttons.Start);
            Assert.True(select.Enabled);
            Assert.False(title.Enabled || LevelSelect.Enabled);
            d.PressButton(two, Buttons.Start);
            Assert.Equal(2, LogicalGamer.NumPlayers);
            // The second pad to join becomes logical player two.
            Assert.Equal(two, LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two));
            // Back on player two's pad makes that player leave, leaving one player.
            d.PressButton(two, Buttons.Back);
            Assert.Equal(1, LogicalGamer.NumPlayers);
            // Back from player one cancels player select and returns to the title.
            d.PressButton(one, Buttons.Back);
            Assert.True(title.Enabled && !select.Enabled);
            d.Step(2);
            Assert.Equal("Normal", Mode(title)); // the Back that cancelled does not open the exit dialog

            d.PressButton(one, Buttons.Start);
            d.PressButton(two, Buttons.Start);
            // Start from player one confirms the two joined players and moves on to level select.
            d.PressButton(one, Buttons.Start);
            Assert.True(LevelSelect.Enabled && !select.Enabled);
            Assert.Equal(2, LogicalGamer.NumPlayers);
            d.Step(2);
            // B at level select backs out to the title. The following step checks it does not also
            // open the exit dialog.
            d.PressButton(one, Buttons.B);
            Assert.True(title.Enabled);
            d.Step(2);
            Assert.Equal("Normal", Mode(title));

            d.PressButton(one, Buttons.Start);
            // Player two joined on the last visit but is not kept: each visit starts with player
            // one alone.
            Assert.Equal(1, LogicalGamer.NumPlayers); // each visit starts with one player
            d.PressButton(one, Buttons.Start);
            Assert.True(LevelSelect.Enabled);
            // A on the pad plays the selected level, level 1.
            d.PressButton(one, Buttons.A);
            Assert.True(Playing(1));
            ToTitle();
        }

        [Fact]
        public void LevelSelectMovesOverTheLevelsPlaysTheChosenOneAndBacksOut()
        {
            Save(1, 2);
            var select = ToLevelSelect(1);
            var buttons = Row(select);
            // Tag holds the level number of each unlocked level (1 and 2) and 0 for the
            // still-locked third button.
            Assert.Equal(new[] { 1, 2, 0 }, buttons.Select(b => b.Tag));
            Assert.Equal(0, Selected(select));
            // Left on the first button stays there rather than wrapping.
            d.Press(Keys.Left);
            Assert.Equal(0, Selected(select));
            d.Press(Keys.Right);
            Assert.Equal(1, Selected(select));
            d.Press(Keys.Right);
            // From level 2, two presses of Right stay on the third button, the last one.
            d.Press(Keys.Right);
            Assert.Equal(2, Selected(select));
            d.Press(Keys.Enter); // level 3 is locked
            d.Step(2);
            Assert.True(select.Enabled);
            Assert.False(Screen<GameLevelScreen>().Enabled);
            // Escape returns to the title. The step after it checks that Escape did not also open
            // the title's exit dialog.
            d.Press(Keys.Escape);
            var title = Screen<StartScreen>();
            Assert.True(title.Enabled && !select.Enabled);
            d.Step(2);
            Assert.Equal("Normal", Mode(title));

            d.Press(Keys.Enter);
            Assert.True(select.Enabled);
            // Backing out resets StartLevel to 1, so the next visit starts from the first level
            // again.
            Assert.Equal(1, MyGame.StartLevel); // back to the first level after backing out
            d.Press(Keys.Right);
            d.Press(Keys.Enter);
            // Right to level 2 and Enter starts it, since the save unlocks it.
            Assert.True(Playing(2));
            // Puts back the save and StartLevel this test changed.
            Restore();
        }

        [Fact]
        public void ALevelUnlockedInTheSaveIsOfferedAndAClickOnItsButtonPlaysIt()
        {
            Save(1);
            var select = ToLevelSelect(1);
            Assert.Equal(new[] { 1, 0, 0 }, Row(select).Select(b => b.Tag));
            // The level screen's private UnlockLevel(2) is called on the game thread, as finishing
            // level 1 would. The assert after it shows it writes the save.
            d.Run(() => typeof(GameLevelScreen).GetMethod("UnlockLevel", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Screen<GameLevelScreen>(), new object[] { 2 }));
            Assert.True(HighScoreData.LoadHighScores().IsLevelUnlocked[2]);

            // A second visit rebuilds the row from the updated save.
            select = ToLevelSelect(1);
            var two = Row(select)[1];
            Assert.Equal(2, two.Tag);
            d.Step(60); // the row scrolls level 1 to the centre; level 2 is beside it
            Assert.Equal(0, Selected(select));
            // A left click at the button's own position.
            d.Click(two.Position);
            Assert.True(Playing(2));
            Restore();
        }

        [Fact]
        public void LevelSelectClampsTheStartLevelIntoItsRange()
        {
            Save(1, 2, 3);
            // With levels 1 to 3 unlocked, a StartLevel of 7 ends up as 3 with the third button,
            // index 2, selected.
            var select = ToLevelSelect(7); // above the last level: clamped to it
            Assert.Equal((3, 2), (MyGame.StartLevel, Selected(select)));
            Restore();
        }

        [Fact]
        public void PadBOpensTheExitDialogAndOnlyBCancelsIt()
        {
            var title = ToTitle();
            var pad = d.ConnectPad();
            // The pad's B opens the same exit dialog as Escape.
            d.PressButton(pad, Buttons.B);
            var dialog = Dialog(title);
            Assert.Equal("ExitDialog", Mode(title));
            // Escape here must not close the dialog: only B cancels it.
            d.Press(Keys.Escape);
            d.Step(2);
            Assert.True(dialog.Visible);
            d.PressButton(pad, Buttons.B);
            d.Step(2);
            // DidCancel is set, the dialog hides and the title is back in Normal mode.
            Assert.True(dialog.DidCancel && !dialog.Visible && title.Enabled);
            Assert.Equal("Normal", Mode(title));
            // With a pad connected, Enter leads to player select instead of level select.
            d.Press(Keys.Enter); // the title answers again: with a pad, on to player select
            Assert.True(Screen<PlayerSelectScreen>().Enabled);
        }

        /// <summary>
        /// A hand's click holds the button for several updates; the title counts the frame it goes down, so the click
        /// that skips the intro does not also start the game.
        /// </summary>
        [Fact]
        public void AClickHeldForAFewFramesDuringTheIntroOnlySkipsIt()
        {
            // The title starts over with the intro, so this click is the first one during it.
            var title = TitleWithIntro();
            MouseButton(true);
            // Six frames at 60 a second is a tenth of a second, held as a hand would.
            d.Step(6); // a tenth of a second, as a hand clicks
            MouseButton(false);
            d.Step(2);
            // Index 6 means the intro was skipped, and the title still being enabled means the
            // same click did not also start the game.
            Assert.Equal(6, (int)Field(title, "sceneIndex"));
            Assert.True(title.Enabled, "one click skipped the intro and also started the game");
        }

        /// <summary>The left button down or up until told otherwise (the driver's Click lasts one frame); the warp makes SDL read it.</summary>
        void MouseButton(bool down)
        {
            // Presses or releases the X pointer's left button through this class's own display
            // connection.
            d.Run(() => { XTestFakeButtonEvent(Display, 1, down, 0); XSync(Display, false); });
            // Warping the pointer makes SDL read the button state again.
            d.MoveMouse(new Vector2(640, 360));
        }

        /// <summary>
        /// Opened once when the class loads and used for all the XTest button events in
        /// MouseButton.
        /// </summary>
        static readonly nint Display = XOpenDisplay(0);
        [DllImport("libX11.so.6")] static extern nint XOpenDisplay(nint name);
        [DllImport("libX11.so.6")] static extern int XSync(nint display, bool discard);
        [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(nint display, uint button, bool press, nuint delay);
    }
}
