/*
 * Modal pause box: a pixel_white sprite tinted black and scaled into a semi-transparent rectangle,
 * with a title and two choice labels drawn over it. Show clears pending input, selects the first
 * choice and enables the dialog. Update then moves the selection, pulses the selected label's
 * brightness, and hides the dialog on select or B. The result is left in DidCancel and
 * SelectedIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
    class PauseDialog : Sprite
    {
        bool didCancel;
        InputManager inputManager;
        int selectedIndex;
        TextHelper titleLabel;

        public bool DidCancel
        {
            get { return didCancel; }
        }
        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        List<TextHelper> choiceLabels = new List<TextHelper>();

        public PauseDialog(MyGame game)
            : base(game, "pixel_white")
        {
            Alpha = 0.75f;
            Color = Color.Black;
            Enabled = false;
            ScaleX = 800;
            ScaleY = 400;
            Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            Visible = false;

            inputManager = game.InputManager;
        }

        public override void Draw(GameTime gameTime)
        {
            // The labels are only created in LoadContent, so Draw and the three-argument Show need
            // content loaded first.
            if (!Visible) return;

            base.Draw(gameTime);
            

            SpriteBatch spriteBatch = SpriteBatch;
            titleLabel.Draw(spriteBatch);
            foreach (TextHelper helper in choiceLabels)
            {
                helper.Draw(spriteBatch);
            }
        }

        public void Hide()
        {
            Enabled = false;
            Visible = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SpriteFont titleFont = Game.Content.Load<SpriteFont>("MediumFont");
            SpriteFont buttonFont = Game.Content.Load<SpriteFont>("ScoreFont");

            titleLabel = new TextHelper(titleFont, "PAUSED",
                new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY-120),
                TextAlignment.MiddleCenter, 1f, Color.White);
            choiceLabels.Add(new TextHelper(buttonFont, "Resume",
                new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY-20),
                TextAlignment.MiddleCenter, 1f, Color.White));
            choiceLabels.Add(new TextHelper(buttonFont, "Quit",
                new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY+30),
                TextAlignment.MiddleCenter, 1f, Color.White));


            base.LoadContent();
        }

        public override void Reset()
        {
            base.Reset();
            Alpha = 0.9f;
            Color = Color.Black;
            Enabled = false;
            ScaleX = 800;
            ScaleY = 450;
            Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            Visible = false;
        }

        /// <summary>
        /// Greys every choice and then whites the chosen one. With two labels, index must be 0 or
        /// 1; any other value throws from the list indexer.
        /// </summary>
        public void SelectItem(int index)
        {
            selectedIndex = index;
            foreach (TextHelper helper in choiceLabels)
            {
                helper.fontColor = Color.Gray;
            }
            choiceLabels[index].fontColor = Color.White;
        }

        public void Show()
        {
            // Without this, the key that opened the pause could also select or cancel on the
            // dialog's first Update.
            inputManager.Reset();
            SelectItem(0);
            Enabled = true;
            Visible = true;
        }

        public void Show(string title, string buttonText0, string buttonText1)
        {
            titleLabel.FontText = title;
            choiceLabels[0].FontText = buttonText0;
            choiceLabels[0].RecalculateMetrics();
            choiceLabels[1].FontText = buttonText1;
            choiceLabels[1].RecalculateMetrics();

            Show();
        }

        public override void Update(GameTime gameTime)
        {
            // The labels take a depth 0.001 below the box each frame, so they follow any depth
            // change made to the dialog.
            titleLabel.Depth = Depth - 0.001f;
            foreach (TextHelper helper in choiceLabels)
            {
                helper.Depth = Depth - 0.001f;
            }

            if(inputManager.DidMoveUp(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                // Up and down wrap around: up from choice 0 goes to the last choice, and down from
                // the last choice goes back to 0.
                int newSelectedIndex = selectedIndex - 1;
                if (newSelectedIndex < 0)
                {
                    newSelectedIndex = choiceLabels.Count - 1;
                }
                SelectItem(newSelectedIndex);
            }
            if (inputManager.DidMoveDown(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                int newSelectedIndex = selectedIndex + 1;
                if (newSelectedIndex >= choiceLabels.Count)
                {
                    newSelectedIndex = 0;
                }
                SelectItem(newSelectedIndex);
            }

            // Triangle-wave pulse. Milliseconds % 256 runs from 0 to 255, so color goes from 256
            // down to 128 and back; for example, 64 gives |64 - 128| + 128 = 192. Milliseconds
            // restarts every second, so the wave jumps at each whole second. This overrides the
            // white that SelectItem set.
            int color = Math.Abs(gameTime.TotalGameTime.Milliseconds % 256 - 128) + 128;
            choiceLabels[selectedIndex].fontColor = new Color(color, color, color);

            // A or Enter confirms, and only the pad's B cancels, because Escape is not checked
            // here. Both tests run in the same Update, so a frame with both pressed ends
            // cancelled.
            if (inputManager.DidSelect(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                didCancel = false;
                Enabled = false;
                Visible = false;
            }

            if (inputManager.DidPressButton(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
            {
                didCancel = true;
                Enabled = false;
                Visible = false;
            }

            base.Update(gameTime);
        }

    }
}
