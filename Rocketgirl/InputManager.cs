/*
 * Tracks the keyboard, the mouse and four gamepads as pairs of current and previous snapshots, so
 * callers can ask whether an input went down or up this frame rather than whether it is held.
 * Update moves each current snapshot into the previous slot and reads fresh ones, and the Did* and
 * GamePadDidMove* queries compare the two. Reset copies current into previous, so every edge query
 * returns false until the next Update. That swallows an input that was already down when a screen
 * or dialog opened. The menu-style queries merge a gamepad test with an arrow, Enter or Escape
 * key.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
	public class InputManager : GameComponent
	{
	    KeyboardState newKeyboardState;
        public KeyboardState KeyboardState
        {
            get { return newKeyboardState; }
        }
		KeyboardState oldKeyboardState;
		MouseState newMouseState;
		public MouseState MouseState
		{
			get { return newMouseState; }
		}
		MouseState oldMouseState;

		/// <summary>
		/// Pads are read only in Update, so the new map is empty until the first Update; any Did*
		/// query on a pad before then throws KeyNotFoundException. The old map starts with every
		/// pad released.
		/// </summary>
		Dictionary<PlayerIndex, GamePadState> gamePadStates =
			new Dictionary<PlayerIndex, GamePadState>();
		Dictionary<PlayerIndex, GamePadState> oldGamePadStates =
			new Dictionary<PlayerIndex, GamePadState>();

		public InputManager(Game game)
			: base(game)
		{
			// Seeds PlayerIndex.One to Four with default states, in which every button is released
			// and both sticks are centred, so a button already held at the first real read counts
			// as a press.
			for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
				oldGamePadStates[playerIndex] = new GamePadState();
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// The keyboard half ignores playerIndex, so whatever pad index is passed, an Escape press
		/// makes this true.
		/// </summary>
		public bool DidMoveBack(PlayerIndex playerIndex)
		{
			return DidPressButton(playerIndex, Buttons.B) ||
				DidPressButton(playerIndex, Buttons.Back) ||
                DidPressKey(Keys.Escape);
		}
		public bool DidMoveDown(PlayerIndex playerIndex)
		{
			return GamePadDidMoveDown(playerIndex) || 
                DidPressKey(Keys.Down);
		}
		public bool DidMoveLeft(PlayerIndex playerIndex)
		{
			return GamePadDidMoveLeft(playerIndex) || 
                DidPressKey(Keys.Left);
		}
		public bool DidMoveRight(PlayerIndex playerIndex)
		{
			return GamePadDidMoveRight(playerIndex) || 
                DidPressKey(Keys.Right);
		}
		public bool DidMoveUp(PlayerIndex playerIndex)
		{
			return GamePadDidMoveUp(playerIndex)  ||
                DidPressKey(Keys.Up);
		}
		/// <summary>
		/// True only on the frame the left mouse button goes down.
		/// </summary>
		public bool DidClick()
		{
			return newMouseState.LeftButton == ButtonState.Pressed &&
				oldMouseState.LeftButton == ButtonState.Released;
		}
        public bool DidPressKey(Keys key)
        {
            return newKeyboardState.IsKeyDown(key) && 
                oldKeyboardState.IsKeyUp(key);
        }
		/// <summary>
		/// Down in the current snapshot and up in the previous one, so a held button yields true
		/// for only one Update.
		/// </summary>
		public bool DidPressButton(PlayerIndex playerIndex, Buttons button)
		{
			if (gamePadStates[playerIndex].IsButtonDown(button))
				return oldGamePadStates[playerIndex].IsButtonUp(button);
			return false;
		}
		public bool DidReleaseButton(PlayerIndex playerIndex, Buttons button)
		{
			if (gamePadStates[playerIndex].IsButtonUp(button))
				return oldGamePadStates[playerIndex].IsButtonDown(button);
			return false;
		}
		public bool DidSelect(PlayerIndex playerIndex)
		{
		    return DidPressButton(playerIndex, Buttons.A) ||
                    DidPressKey(Keys.Enter);
		}

		/// <summary>
		/// A D-pad press edge returns true first. Otherwise the left stick must have crossed below
		/// -0.5 this frame: previous Y -0.3 and current -0.7 gives true, but previous -0.6 and
		/// current -0.9 gives false because the stick was already past the threshold. The other
		/// three directions follow the same pattern, with X &gt; 0.5 for right and Y &gt; 0.5 for
		/// up.
		/// </summary>
		bool GamePadDidMoveDown(PlayerIndex playerIndex)
		{
			if (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadDown))
				if (oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadDown))
					return true;
			if (!(gamePadStates[playerIndex].ThumbSticks.Left.Y < -0.5f))
				return false;
            return (oldGamePadStates[playerIndex].ThumbSticks.Left.Y > -0.5f);
		}
		bool GamePadDidMoveLeft(PlayerIndex playerIndex)
		{
			if (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadLeft))
				if (oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadLeft))
					return true;
			if (!(gamePadStates[playerIndex].ThumbSticks.Left.X < -0.5f))
				return false;
            return (oldGamePadStates[playerIndex].ThumbSticks.Left.X > -0.5f);
		}
		bool GamePadDidMoveRight(PlayerIndex playerIndex)
		{
			if (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadRight))
				if (oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadRight))
					return true;
			if (!(gamePadStates[playerIndex].ThumbSticks.Left.X > 0.5f))
				return false;
            return (oldGamePadStates[playerIndex].ThumbSticks.Left.X < 0.5f);
		}
		bool GamePadDidMoveUp(PlayerIndex playerIndex)
		{
			if (gamePadStates[playerIndex].IsButtonDown(Buttons.DPadUp))
				if (oldGamePadStates[playerIndex].IsButtonUp(Buttons.DPadUp))
					return true;
			if (!(gamePadStates[playerIndex].ThumbSticks.Left.Y > 0.5f))
				return false;
            return (oldGamePadStates[playerIndex].ThumbSticks.Left.Y < 0.5f);
		}
		/// <summary>
		/// The pad loop only covers indices already read, so before the first Update it leaves the
		/// old pad map untouched.
		/// </summary>
		public void Reset()
		{
			// reset the old pad state to the new pad state
			foreach (PlayerIndex playerIndex in gamePadStates.Keys)
				oldGamePadStates[playerIndex] = gamePadStates[playerIndex];

            // reset the old key state to the new key state
            oldKeyboardState = newKeyboardState;
            oldMouseState = newMouseState;
		}

		/// <summary>
		/// Each old slot must be written from the last snapshot before the new one is read;
		/// reversing that order would make old equal new, and no edge would ever be reported. On
		/// the first call the pad map is empty, so the copy loop does nothing and the old pads keep
		/// the released defaults set in the constructor.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			// reset the old key state to the new key state
			oldKeyboardState = newKeyboardState;
            // set the new key state for all keys
            newKeyboardState = Keyboard.GetState();
            oldMouseState = newMouseState;
            newMouseState = Mouse.GetState();

			// reset the old pad state to the new pad state
			foreach (PlayerIndex playerIndex in gamePadStates.Keys)
				oldGamePadStates[playerIndex] = gamePadStates[playerIndex];

			// set the new pad state
			gamePadStates[PlayerIndex.One] = GamePad.GetState(PlayerIndex.One);
			gamePadStates[PlayerIndex.Two] = GamePad.GetState(PlayerIndex.Two);
			gamePadStates[PlayerIndex.Three] = GamePad.GetState(PlayerIndex.Three);
			gamePadStates[PlayerIndex.Four] = GamePad.GetState(PlayerIndex.Four);

			base.Update(gameTime);
		}
	}
}
