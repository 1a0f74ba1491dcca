/*
 * Shows a two-choice panel: a semi-transparent black rectangle made by stretching the pixel_white
 * texture, with a title and two labels drawn over it. Show resets input, highlights the first
 * choice and switches the panel on. Update then moves the highlight with up and down for player
 * one, and also for player two when NumPlayers is 2, and hides the panel on select or B. The
 * outcome is left in SelectedIndex and DidCancel for the caller to read once the panel is hidden.
 */
using Rocketgirl;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RighteousRocket
{
    internal class PauseDialog : Sprite
    {
        private bool didCancel;
        private Rocketgirl.InputManager inputManager;
        private int selectedIndex;
        private TextHelper titleLabel;

        private List<TextHelper> choiceLabels = new List<TextHelper>();

        public bool DidCancel
        {
            get { return this.didCancel; }
        }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
        }

        public PauseDialog(MyGame game) : base(game, "pixel_white")
        {
            this.Alpha = 0.75f;
            this.Color = Color.Black;
            this.Enabled = false;
            // ScaleX and ScaleY stretch the pixel_white texture into the panel rectangle.
            this.ScaleX = 800;
            this.ScaleY = 400;
            this.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.Visible = false;
            this.inputManager = game.InputManager;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
            {
                return;
            }

            var spriteBatch = SpriteBatch;
            titleLabel.Draw(spriteBatch);

            foreach (TextHelper textHelper in this.choiceLabels)
            {
                textHelper.Draw(spriteBatch);
            }

            base.Draw(gameTime);
        }

        public void Hide()
        {
            this.Enabled = false;
            this.Visible = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SpriteFont mediumFont = Game.Content.Load<SpriteFont>("MediumFont");
            SpriteFont scoreFont = Game.Content.Load<SpriteFont>("ScoreFont");

            this.titleLabel = new TextHelper(mediumFont, "PAUSED", new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY - 120), TextAlignment.MiddleCenter, 1, Color.White);
            this.choiceLabels.Add(new TextHelper(scoreFont, "Resume", new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY - 20), TextAlignment.MiddleCenter, 1, Color.White));
            this.choiceLabels.Add(new TextHelper(scoreFont, "Quit", new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY + 30), TextAlignment.MiddleCenter, 1, Color.White));

            base.LoadContent();
        }

        public override void Reset()
        {
            base.Reset();

            // Reset applies alpha 0.9 and height 450, where the constructor uses 0.75 and 400.
            this.Alpha = 0.9f;
            this.Color = Color.Black;
            this.Enabled = false;
            this.ScaleX = 800;
            this.ScaleY = 450;
            this.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.Visible = false;
        }

        public void SelectItem(int index)
        {
            // index must be 0 or 1. Any other value throws from the list indexer after
            // selectedIndex has already been stored.
            this.selectedIndex = index;

            foreach (TextHelper textHelper in this.choiceLabels)
            {
                textHelper.fontColor = Color.Gray;
            }

            this.choiceLabels[index].fontColor = Color.White;
        }

        public void Show()
        {
            this.inputManager.Reset();
            this.SelectItem(0);

            this.Enabled = true;
            this.Visible = true;
        }

        public void Show(string title, string buttonText0, string buttonText1)
        {
            this.titleLabel.FontText = title;
            this.choiceLabels[0].FontText = buttonText0;
            this.choiceLabels[0].RecalculateMetrics();
            this.choiceLabels[1].FontText = buttonText1;
            this.choiceLabels[1].RecalculateMetrics();

            this.Show();
        }

        public override void Update(GameTime gameTime)
        {
            // Labels sit 0.001 below the panel's depth, so they sort apart from it.
            this.titleLabel.Depth = this.Depth - 0.001f;

            foreach (TextHelper textHelper in this.choiceLabels)
            {
                textHelper.Depth = this.Depth - 0.001f;
            }

            int newIndex;

            if (this.inputManager.DidMoveUp(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                newIndex = this.selectedIndex - 1;

                // Moving up from the first choice wraps to the last, so index 0 becomes 1.
                if (newIndex < 0)
                {
                    newIndex = this.choiceLabels.Count - 1;
                }

                this.SelectItem(newIndex);
            }

            if (this.inputManager.DidMoveDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                newIndex = this.selectedIndex + 1;

                // Moving down past the last choice wraps back to 0.
                if (newIndex >= this.choiceLabels.Count)
                {
                    newIndex = 0;
                }

                this.SelectItem(newIndex);
            }

            // Player two can move the highlight only in a two-player game. Selecting and
            // cancelling below still read only player one.
            if (LogicalGamer.NumPlayers == 2)
            {
                if (this.inputManager.DidMoveUp(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two)))
                {
                    newIndex = this.selectedIndex - 1;

                    if (newIndex < 0)
                    {
                        newIndex = this.choiceLabels.Count - 1;
                    }

                    this.SelectItem(newIndex);
                }

                if (this.inputManager.DidMoveDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two)))
                {
                    newIndex = this.selectedIndex + 1;

                    if (newIndex >= this.choiceLabels.Count)
                    {
                        newIndex = 0;
                    }

                    this.SelectItem(newIndex);
                }
            }

            // Pulses the highlighted label. Milliseconds % 256 gives 0 to 255, which is folded
            // around 128 and shifted up, so the grey runs from 256 down to 128 and back. For
            // example, 300 ms gives 44, and |44 - 128| + 128 = 212. This replaces the white that
            // SelectItem set.
            int grayValue = Math.Abs((gameTime.TotalGameTime.Milliseconds % 256) - 128) + 128;
            this.choiceLabels[this.selectedIndex].fontColor = new Color(grayValue, grayValue, grayValue);

            if (this.inputManager.DidSelect(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                this.didCancel = false;
                this.Enabled = false;
                this.Visible = false;
            }

            // B is checked after select, so if both arrive in the same frame the dialog ends
            // cancelled.
            if (this.inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
            {
                this.didCancel = true;
                this.Enabled = false;
                this.Visible = false;
            }

            base.Update(gameTime);
        }
    }
}
