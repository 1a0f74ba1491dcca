/*
 * Builds and runs the level picker. At construction it marks levels 1 and 2 unlocked in the saved
 * high-score data, then assembles a title scene of rotating backgrounds, a hovering girl sprite
 * and a pool of smoke puffs. Activate clamps the stored start level, rebuilds one button per level
 * (locked levels get a button with no handler) and selects the button matching the start level.
 * Each Update moves the selection with left and right, hides the screen on back or on a button
 * press, and animates the scene. The result is left in MyGame.StartLevel: the chosen level's Tag,
 * or -1 after backing out.
 */
using Rocketgirl;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace RighteousRocket
{
    public class LevelSelectScreen : Sprite
    {
        private const float DEPTH_TITLE_BACKGROUND = 0.9f;
        private const float DEPTH_TITLE_FLOOR = 0.8f;
        private const float DEPTH_TITLE_GIRL = 0.7f;
        private const float DEPTH_TITLE_TEXT = 0.4f;
        private const float DEPTH_TITLE_DIALOG = 0.1f;

        private static float DEPTH_OVERLAY = 0.1f;
        private static int NUM_LEVELS = 2;

        private static float DEPTH_PUFFS = 0.6f;
		private static int NUM_PUFFS = 50;
		private static float ROCKETGIRL_SMOKE_OFFSET_X = -156f;
		private static float ROCKETGIRL_SMOKE_OFFSET_Y = 141f;

        private SoundEffect sound_click;

        private bool didCenterLeftThumbstick;
        private Sprite background;
        private ContentManager contentManager;
        private Sprite girl;

        private Rocketgirl.InputManager inputManager;
        private List<TextButton> buttons = new List<TextButton>();

        private Vector2 positionOffset = Vector2.Zero;

        /// <summary>
        /// Rest position of the girl. Update clamps her jitter around it, and puffs are emitted
        /// from a fixed offset to it.
        /// </summary>
        private Vector2 GIRL_POSITION = new Vector2(830f, ScreenDimensions.MaxY - 256f) + new Vector2(2f, 5f);

        private List<Sprite> backgrounds = new List<Sprite>();
        private List<Sprite> puffs = new List<Sprite>();

        public LevelSelectScreen(MyGame game) : base(game, null)
        {
            this.contentManager = new ContentManager(Game.Services, "Content");

            // Unlocks levels 1 and 2 and writes the data back, so Activate finds them unlocked
            // when it reloads. IsLevelUnlocked is indexed by level number starting at 1.
            int numVisibleLevels = 2;
            HighScoreData highScoreData = HighScoreData.LoadHighScores();
            for (int i = 1; i <= numVisibleLevels; i++)
            {
                if (!highScoreData.IsLevelUnlocked[i])
                {
                    highScoreData.IsLevelUnlocked[i] = true;
                }
            }
            HighScoreData.SaveHighScores(highScoreData);

            this.background = new Sprite(Game, "title_background");
            background.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            background.Depth = DEPTH_TITLE_BACKGROUND;
            this.components.Add(background);

            for (int i = 0; i < 4; i++)
            {
                Sprite backgroundSetting = new Sprite(Game, "title_background");
                backgroundSetting.Depth = 0.89f;
                backgroundSetting.Position = new Vector2(400, ScreenDimensions.MidY);

                // The four copies start 45 degrees apart (π, 1.25π, 1.5π, 1.75π) and spin at the
                // same rate.
                backgroundSetting.Rotation = (float)Math.PI + ((float)Math.PI * i / 4f);
                backgroundSetting.RotationVelocity = 0.01f;
                backgroundSetting.ScaleX = (Constants.TITLE_BACKGROUND_WIDTH / 2048f);
                backgroundSetting.ScaleY = (Constants.TITLE_BACKGROUND_HEIGHT / 1024f);
                // Starting scales of 2, 2.125, 2.25 and 2.375 stagger the copies through the
                // shrink-and-reset cycle in Update.
                backgroundSetting.Scale = 2 + 0.5f * i / 4f;
                backgroundSetting.ScaleVelocity = -(0.7f + 0.5f * (i / 4));

                backgrounds.Add(backgroundSetting);
                this.components.Add(backgroundSetting);
            }

			this.girl = new Sprite(Game, "rocketgirl_title");
            girl.Depth = DEPTH_TITLE_GIRL;
			this.girl.Position = GIRL_POSITION;
			this.components.Add(girl);

			for (int i = 0; i < NUM_PUFFS; i++)
			{
				Sprite puff = new Sprite(Game, "puff");
				// A random depth offset below 0.001 spreads the puffs over slightly different sort
				// values.
				puff.Depth = DEPTH_PUFFS + (float)Randomizer.Instance.NextDouble() * 0.001f;
				// Puffs start disabled and hidden. Update takes one from the pool each frame
				// through GameLevelScreen.nextSpriteFromArray.
				puff.Enabled = false;
				puff.Visible = false;
				puffs.Add(puff);
				components.Add(puff);
			}

            // Only the sprites present at construction get this screen's content manager. Buttons
            // made later in Activate are not in the list yet.
            foreach (Sprite child in this.components)
            {
                child.AlternateContentManager = contentManager;
            }
        }

        public void Activate()
        {
			// Clamps the start level to 1 through NUM_LEVELS - 1. With NUM_LEVELS at 2, 5 becomes
			// 1 through the first check, and 0 or -1 becomes 1 through the second.
			if (MyGame.StartLevel >= NUM_LEVELS)
			{
				MyGame.StartLevel = NUM_LEVELS - 1;
			}

			if (MyGame.StartLevel < 1)
			{
				MyGame.StartLevel = 1;
			}

            this.Enabled = true;
            this.Visible = true;
			MyGame.GlobalCamera2D.JitterEnabled = false;

            // Removes the previous activation's buttons from both the component list and the
            // button list before rebuilding, so repeated Activate calls do not stack duplicates.
            foreach (TextButton button in this.buttons)
            {
                this.components.Remove(button);
            }
            this.buttons.Clear();

            HighScoreData highScoreData = HighScoreData.LoadHighScores();

            int level = 1;
            // i steps through 240 and 480 for levels 1 and 2, which places the buttons at MinX +
            // 360 and MinX + 720. level advances in step with i.
            for (int i = 240; i <= NUM_LEVELS * 240; i += 240)
            {
                if (level <= NUM_LEVELS)
                {
                    if (highScoreData.IsLevelUnlocked[level])
                    {
                        TextButton button = new TextButton(Game, "level " + level.ToString(), "menu_button", "menu_button_pressed");
                        button.DebugName = "menu_button";
                        button.Depth = DEPTH_OVERLAY;
                        button.Position = new Vector2(ScreenDimensions.MinX + i * 1.5f, ScreenDimensions.MidY);
                        // PositionOffset keeps the home position, and Update adds the screen-wide
                        // positionOffset to it each frame.
                        button.PositionOffset = button.Position;
                        button.Tag = level;
                        button.ButtonPressed = new TextButton.ButtonPressedDelegate(this.worldSelected);
                        button.Initialize();
                        this.components.Add(button);
                        this.buttons.Add(button);
                    }
                    else
                    {
                        // A locked level gets a textless button with no Tag and no ButtonPressed
                        // handler, so worldSelected is never reached from it.
                        TextButton button = new TextButton(Game, "", "menu_button_locked", "menu_button_locked");
                        button.DebugName = "menu_button_locked";
                        button.Depth = DEPTH_OVERLAY;
                        button.Position = new Vector2(ScreenDimensions.MinX + i * 1.5f, ScreenDimensions.MidY);
                        button.PositionOffset = button.Position;
                        button.Initialize();
                        this.components.Add(button);
                        this.buttons.Add(button);
                    }
                }
                level++;
            }

            // Buttons are added in level order, so index StartLevel - 1 is the start level's
            // button. After the clamp above, that is index 0.
            this.buttons[MyGame.StartLevel - 1].IsSelected = true;

            this.inputManager.Reset();
        }

        private void back()
        {
            this.sound_click.Play();
            this.Enabled = false;
            this.Visible = false;
            // -1 marks that the screen closed without a level being picked.
            MyGame.StartLevel = -1;
        }

        public override void Initialize()
        {
            this.inputManager = ((MyGame)(Game)).InputManager;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            this.sound_click = Game.Content.Load<SoundEffect>("click");

            base.LoadContent();
        }

        private void worldSelected(TextButton button, bool wasTouch)
        {
            this.sound_click.Play();
            // Tag holds the level number set in Activate, so StartLevel becomes 1 or 2.
            MyGame.StartLevel = button.Tag;
            this.Enabled = false;
            this.Visible = false;
        }

        public override void Update(GameTime gameTime)
        {
            // The back check does not return, so left/right handling and the animation still run
            // in the frame the screen hides itself.
            if (this.inputManager.DidMoveBack(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                this.back();
            }

            if (this.inputManager.DidMoveRight(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                this.sound_click.Play();

                int selected = -1;
                // If more than one button is selected, the last one wins. -1 means none is
                // selected, and then the move is ignored.
                foreach (TextButton button in this.buttons)
                {
                    if (button.IsSelected)
                    {
                        selected = this.buttons.IndexOf(button);
                    }
                }

                // Stops at the last level, so with two levels only index 0 can move right. Locked
                // buttons are still valid targets, and the click plays even when nothing moves.
                if (selected != -1 && selected < NUM_LEVELS - 1)
                {
                    this.buttons[selected].IsSelected = false;
                    this.buttons[selected + 1].IsSelected = true;
                }
            }
            else if (this.inputManager.DidMoveLeft(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                this.sound_click.Play();

                int selected = -1;
                foreach (TextButton button in this.buttons)
                {
                    if (button.IsSelected)
                    {
                        selected = this.buttons.IndexOf(button);
                    }
                }

                if (selected != -1 && selected > 0)
                {
                    this.buttons[selected].IsSelected = false;
                    this.buttons[selected - 1].IsSelected = true;
                }
            }

            foreach (TextButton button in this.buttons)
            {
                button.Position = button.PositionOffset + this.positionOffset;
            }

            // A small random walk kept within ±2 pixels of GIRL_POSITION, with rotation held
            // within ±0.0785 radians and scale between 0.995 and 1, so the girl hovers without
            // drifting away.
            this.girl.Position = new Vector2(
                MathHelper.Clamp(girl.Position.X + Randomizer.NextFloat(-0.3f, 0.3f), GIRL_POSITION.X - 2, GIRL_POSITION.X + 2),
                MathHelper.Clamp(girl.Position.Y + Randomizer.NextFloat(-0.3f, 0.3f), GIRL_POSITION.Y - 2, GIRL_POSITION.Y + 2)
            );
            girl.Rotation = MathHelper.Clamp(girl.Rotation + Randomizer.NextFloat(-0.0002f, 0.0002f), -0.07853982f, 0.07853982f);
            girl.Scale = MathHelper.Clamp(girl.Scale + Randomizer.NextFloat(-0.001f, 0.001f), 0.995f, 1);

            // At most one puff is launched per frame. When the pool yields null, none is launched.
            Sprite sprite = GameLevelScreen.nextSpriteFromArray(puffs);
            if (sprite != null)
            {
                sprite.Color = Color.White;
                sprite.Position = GIRL_POSITION + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y);
				sprite.Acceleration = new Vector2(-100, 100);
				sprite.Velocity = new Vector2(-100, 100);
				sprite.Velocity += new Vector2(Randomizer.Instance.Next(-100, 100), Randomizer.Instance.Next(-100, 100));
				// lifespan lies between 1 and 3. Both velocities are divided by it, so each puff
				// fades from 0.8 to zero over its own lifespan. For example, a lifespan of 2 gives
				// AlphaVelocity -0.4 and ScaleVelocity 1.7.
				float lifespan = (float)Randomizer.Instance.NextDouble() * 2f + 1f;
				sprite.Alpha = 0.8f;
				sprite.Rotation = (float)Randomizer.Instance.NextDouble() * (float)Math.PI * 2;
				sprite.Scale = 2;
				sprite.AlphaVelocity = -sprite.Alpha / lifespan;
				sprite.ScaleAcceleration = 1f;
				sprite.ScaleVelocity = 3.4f / lifespan;
				sprite.RotationVelocity = (float)(Randomizer.Instance.NextDouble() - 0.5) * (float)Math.PI * 2;
            }

            foreach (Sprite background in this.backgrounds)
            {
                // Backgrounds shrink until their scale reaches 2, then jump back to 2.5 and are
                // switched on, which repeats the cycle.
                if (background.Scale <= 2)
                {
                    background.Enabled = true;
                    background.Visible = true;
                    background.Scale = 2.5f;
                }
                // Alpha peaks at 0.5 when the scale is 2.25 and falls to 0 at 2 and 2.5, so the
                // reset jump is not visible. A scale of 2.375 gives (0.25 - 0.125) * 2 = 0.25.
                background.Alpha = (float)(0.25 - System.Math.Abs(background.Scale - 2.25)) * 2f;
            }

            base.Update(gameTime);
        }
    }
}
