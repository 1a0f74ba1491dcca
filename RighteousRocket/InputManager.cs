/*
 * Turns per-frame keyboard and gamepad polls into edge events: a press counts only in the frame
 * where the current state is down and the previous state was up. Update moves each current state
 * into the previous slot and then polls the keyboard and all four pads, so every query made
 * between two Updates compares the same pair of snapshots. The menu helpers combine a gamepad edge
 * with a keyboard key. Reset copies current into previous, so nothing already seen fires again
 * before the next poll.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RighteousRocket
{
    public class InputManager : GameComponent
    {
        /// <summary>
        /// Empty until the first Update, so gamepad queries before that throw KeyNotFoundException
        /// from the dictionary lookup. The previous states start with every pad released.
        /// </summary>
        private Dictionary<PlayerIndex, GamePadState> gamePadStates = new Dictionary<PlayerIndex, GamePadState>();
        /// <summary>
        /// Keyboard snapshot from the latest Update. Keyboard checks ignore the player index, so a
        /// query for any player sees the same keys.
        /// </summary>
        private KeyboardState newKeyboardState;
        private Dictionary<PlayerIndex, GamePadState> oldGamePadStates = new Dictionary<PlayerIndex, GamePadState>();
        private KeyboardState oldKeyboardState;

        public InputManager(Game game) : base(game)
        {
            // Relies on PlayerIndex One through Four being consecutive enum values.
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                oldGamePadStates[playerIndex] = new GamePadState();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public bool DidMoveBack(PlayerIndex playerIndex)
        {
            // Back fires on B, Back or Escape, and Escape is read from the shared keyboard
            // whatever the player index.
            return (DidPressButton(playerIndex, Buttons.B) || DidPressButton(playerIndex, Buttons.Back) || DidPressKey(Keys.Escape));
        }

        public bool DidMoveDown(PlayerIndex playerIndex)
        {
            return (GamePadDidMoveDown(playerIndex) || DidPressKey(Keys.Down));
        }

        public bool DidMoveLeft(PlayerIndex playerIndex)
        {
            return (GamePadDidMoveLeft(playerIndex) || DidPressKey(Keys.Left));
        }

        public bool DidMoveRight(PlayerIndex playerIndex)
        {
            return (GamePadDidMoveRight(playerIndex) || DidPressKey(Keys.Right));
        }

        public bool DidMoveUp(PlayerIndex playerIndex)
        {
            return (GamePadDidMoveUp(playerIndex) || DidPressKey(Keys.Up));
        }

        public bool DidPressKey(Keys key)
        {
            // True only in the first frame of a press. A key held across two Updates is down in
            // both snapshots, so it returns false.
            return ((newKeyboardState.IsKeyDown(key) && oldKeyboardState.IsKeyUp(key)));
        }

        public bool DidPressButton(PlayerIndex playerIndex, Buttons button)
        {
            return ((gamePadStates[playerIndex].IsButtonDown(button) && oldGamePadStates[playerIndex].IsButtonUp(button)));
        }

        public bool DidReleaseButton(PlayerIndex playerIndex, Buttons button)
        {
            return ((gamePadStates[playerIndex].IsButtonUp(button) && oldGamePadStates[playerIndex].IsButtonDown(button)));
        }

        public bool DidSelect(PlayerIndex playerIndex)
        {
            return (DidPressButton(playerIndex, Buttons.A) || DidPressKey(Keys.Enter));
        }

        private bool GamePadDidMoveDown(PlayerIndex playerIndex)
        {
            return (
                (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadDown) && oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadDown)) ||
                (gamePadStates[playerIndex].ThumbSticks.Left.Y < -0.5f && oldGamePadStates[playerIndex].ThumbSticks.Left.Y > -0.5f)
            );
        }

        private bool GamePadDidMoveLeft(PlayerIndex playerIndex)
        {
            return (
                (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadLeft) && oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadLeft)) ||
                (gamePadStates[playerIndex].ThumbSticks.Left.X < -0.5f && oldGamePadStates[playerIndex].ThumbSticks.Left.X > -0.5f)
            );
        }

        private bool GamePadDidMoveRight(PlayerIndex playerIndex)
        {
            return (
                (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadRight) && oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadRight)) ||
                (gamePadStates[playerIndex].ThumbSticks.Left.X > 0.5f && oldGamePadStates[playerIndex].ThumbSticks.Left.X < 0.5f)
            );
        }

        private bool GamePadDidMoveUp(PlayerIndex playerIndex)
        {
            return (
                (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadUp) && oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadUp)) ||
                (gamePadStates[playerIndex].ThumbSticks.Left.Y > 0.5f && oldGamePadStates[playerIndex].ThumbSticks.Left.Y < 0.5f)
            );
        }

        public void Reset()
        {
            // After this copy, every edge query returns false until the next Update, so a press
            // already handled this frame is not picked up again by a later caller.
            foreach (PlayerIndex playerIndex in gamePadStates.Keys)
            {
                oldGamePadStates[playerIndex] = gamePadStates[playerIndex];
            }

            oldKeyboardState = newKeyboardState;
        }

        public override void Update(GameTime gameTime)
        {
            // The shift must come before the poll. Polling first would leave both snapshots equal,
            // and no press would ever be seen.
            oldKeyboardState = newKeyboardState;
            newKeyboardState = Keyboard.GetState();

            // On the first call the dictionary is empty, so the previous gamepad states stay the
            // released ones set at construction until the second Update.
            foreach (PlayerIndex playerIndex in gamePadStates.Keys)
            {
                oldGamePadStates[playerIndex] = gamePadStates[playerIndex];
            }

            // Pads are polled by fixed index, so all four entries exist after the first Update.
            gamePadStates[PlayerIndex.One] = GamePad.GetState(PlayerIndex.One);
            gamePadStates[PlayerIndex.Two] = GamePad.GetState(PlayerIndex.Two);
            gamePadStates[PlayerIndex.Three] = GamePad.GetState(PlayerIndex.Three);
            gamePadStates[PlayerIndex.Four] = GamePad.GetState(PlayerIndex.Four);

            base.Update(gameTime);
        }
    }
}
