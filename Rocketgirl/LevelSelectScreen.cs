/*
 * Level-select menu. It shows a scene with rotating, fading background copies, a trembling girl
 * sprite and a stream of smoke puffs, plus one button per level in a horizontal strip that scrolls
 * to centre the selected button. The constructor builds the scene once and marks level 1 unlocked
 * in the saved data. Activate rebuilds the buttons from the saved unlock flags on each showing and
 * clears pending input. Update moves the selection with left and right, eases the strip, and
 * animates the scene. The screen hides either on Back, which sets MyGame.StartLevel to -1, or when
 * an unlocked button fires, which sets MyGame.StartLevel to that button's level.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
    public class LevelSelectScreen : Sprite
    {
        ContentManager contentManager;

        List<TextButton> buttons = new List<TextButton>();

        SoundEffect sound_click;
        SoundEffect soundEffectPause;
        /// <summary>
        /// Horizontal scroll of the whole button strip. Update adds it to each button's home
        /// PositionOffset, and scrollVelocity is the per-frame step applied to it.
        /// </summary>
        Vector2 positionOffset = Vector2.Zero;
        float scrollVelocity;

        static float DEPTH_OVERLAY = 0.1f;

        const int BUTTON_POSITION_Y = 551;
        const int BUTTON_WIDTH = 240;

        static int NUM_LEVELS = 3;
        static int NUM_PUFFS = 50;

        private const float DEPTH_TITLE_BACKGROUND = 0.9f;
        private const float DEPTH_TITLE_FLOOR = 0.8f;
        private const float DEPTH_TITLE_GIRL = 0.7f;
        private const float DEPTH_TITLE_TEXT = 0.4f;
        private const float DEPTH_TITLE_DIALOG = 0.1f;
        private Sprite background;
        private List<Sprite> backgrounds = new List<Sprite>();
        private ScreenFader screenFader;
        private InputManager inputManager;
        private Vector2 GIRL_POSITION = new Vector2(450, 720);
        private Sprite girl;
        private List<Sprite> puffs = new List<Sprite>();
        private static float DEPTH_PUFFS = 0.6f;

        static float ROCKETGIRL_SMOKE_OFFSET_X = -156f;
        static float ROCKETGIRL_SMOKE_OFFSET_Y = 141f;

        public LevelSelectScreen(MyGame game)
            : base(game, null)
        {
            contentManager = new ContentManager(Game.Services, "Content");

            // Only levels 1 through levels (here just 1) are forced unlocked. The data is saved at
            // once, so Activate, which reloads it, sees the change. IsLevelUnlocked is indexed by
            // level number starting at 1.
            int levels = 1;
            HighScoreData data = HighScoreData.LoadHighScores();
            for (var userLevel = 1; userLevel <= levels; userLevel++)
            {
                if (!data.IsLevelUnlocked[userLevel])
                {
                    data.IsLevelUnlocked[userLevel] = true;
                }
            }
            HighScoreData.SaveHighScores(data);

            background = new Sprite(Game, "title_background");
            background.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            background.Depth = DEPTH_TITLE_BACKGROUND;
            components.Add(background);

            // Four extra copies, fanned a quarter of pi apart in rotation, start at scales 2,
            // 2.125, 2.25 and 2.375, so each is at a different point of the shrink-and-reset cycle
            // in Update. Because i / 4 is integer division and is 0 for i from 0 to 3, all four
            // get a ScaleVelocity of -0.7.
            for( int i = 0; i < 4; ++i )
            {
                var back = new Sprite(Game, "title_background");
                back.Depth = 0.89f;
                back.Position = new Vector2(400, ScreenDimensions.MidY);
                back.Rotation = MathHelper.Pi + MathHelper.Pi * i / 4;
                back.RotationVelocity = 0.01f;
                back.ScaleX = Constants.TITLE_BACKGROUND_WIDTH / 2048f;
                back.ScaleY = Constants.TITLE_BACKGROUND_HEIGHT / 1024f;
                back.Scale = 2f + (0.5f * i / 4);
                back.ScaleVelocity = (0.7f + (0.5f * (i / 4))) * -1;
                backgrounds.Add(back);
                components.Add(back);
            }

            girl = new Sprite(Game, "rocketgirl_title");
            girl.Depth = DEPTH_TITLE_GIRL;
            girl.Position = GIRL_POSITION;
            components.Add(girl);

            screenFader = new ScreenFader(Game);
            screenFader.Depth = 0.401f;
            screenFader.SpriteBatch = game.spriteBatchOverlay;
            screenFader.Color = Color.White;
            components.Add(screenFader);



            for (int i = 0; i < NUM_PUFFS; ++i )
            {
                var puff = new Sprite(Game, "puff");
                // Puff depths spread over 0.6 to 0.601, which lies between the girl's 0.7 and the
                // title text's 0.4.
                puff.Depth = DEPTH_PUFFS + (float)(Randomizer.Instance.NextDouble() * 0.001);
                puff.Enabled = false;
                puff.Visible = false;
                puffs.Add(puff);
                components.Add(puff);
            }
            // Points every child, including the puffs and background copies, at the screen's own
            // ContentManager rooted at "Content".
            foreach (Sprite sprite in components)
            {
                sprite.AlternateContentManager = contentManager;
            }
        }

        /// <summary>
        /// Needs Initialize to have run first, because inputManager is assigned there and Reset is
        /// called on it below.
        /// </summary>
        public void Activate()
        {
            // Clamps StartLevel into 1..NUM_LEVELS (1..3 with 3 levels); this also turns the -1
            // that back() sets into 1.
            if (MyGame.StartLevel > NUM_LEVELS)
            {
                MyGame.StartLevel = NUM_LEVELS;
            }
            if (MyGame.StartLevel < 1)
            {
                MyGame.StartLevel = 1;
            }

            Enabled = true;
            Visible = true;
            MyGame.GlobalCamera2D.Jitter = new Vector2(2f, 2f);
            MyGame.GlobalCamera2D.JitterEnabled = false;

            // Buttons from the previous Activate are taken out of components first; otherwise each
            // visit would add another set.
            foreach (TextButton button in buttons)
            {
                components.Remove(button);
            }
            buttons.Clear();

            HighScoreData data = HighScoreData.LoadHighScores();
            int level = 1;
            // With NUM_LEVELS at 3, x takes the values 240, 480 and 720 while level runs from 1 to
            // 3, giving home x positions of 360, 720 and 1080. A locked level still gets a button,
            // with no text, no Tag and no ButtonPressed handler, so it keeps its slot in the strip
            // and in the buttons index.
            for (int x = BUTTON_WIDTH; x <= NUM_LEVELS * BUTTON_WIDTH; x += BUTTON_WIDTH)
            {
                if (level <= NUM_LEVELS)
                {
                    if (data.IsLevelUnlocked[level])
                    {
                        TextButton textButton = new TextButton(
                            Game,
                            "level " + level,
                            "menu_button",
                            "menu_button_pressed");
                        textButton.DebugName = "menu_button";
                        textButton.Depth = DEPTH_OVERLAY;
                        textButton.Position = new Vector2((0 + (x * 1.5f)),
                            BUTTON_POSITION_Y);
                        textButton.PositionOffset = textButton.Position;
                        textButton.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
                        textButton.Tag = level;
                        textButton.ButtonPressed += new TextButton.ButtonPressedDelegate(worldSelected);
                        textButton.Initialize();
                        components.Add(textButton);
                        buttons.Add(textButton);
                    }
                    else
                    {
                        TextButton textButton = new TextButton(
                            Game,
                            "",
                            "menu_button_locked",
                            "menu_button_locked");
                        textButton.DebugName = "menu_button_locked";
                        textButton.Depth = DEPTH_OVERLAY;
                        textButton.Position = new Vector2((0 + (x * 1.5f)), BUTTON_POSITION_Y);
                        textButton.PositionOffset = textButton.Position;
                        textButton.SpriteBatch = ((MyGame)Game).spriteBatchOverlay;
                        textButton.Initialize();
                        components.Add(textButton);
                        buttons.Add(textButton);
                    }
                }
                
                level++;
            }

            // Shifts the strip left by 360 px for each level before StartLevel; for example,
            // StartLevel 3 gives -720. Update then eases it toward centring the selected button.
            // Indexing buttons[StartLevel - 1] relies on there being one button per level, which
            // the loop provides for the clamped range 1 to 3.
            positionOffset.X = -((MyGame.StartLevel - 1) * BUTTON_WIDTH * 1.5f);
            buttons[MyGame.StartLevel - 1].IsSelected = true;

            // Clears edge state so the press that opened this screen is not read again as select
            // or back in its first Update.
            inputManager.Reset();

            screenFader.FadeOut(0.5f);
        }

        private void back()
        {
            sound_click.Play();
            Enabled = false;
            Visible = false;
            MyGame.StartLevel = -1;
        }

        public override void Initialize()
        {
            inputManager = ((MyGame)Game).InputManager;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            sound_click = Game.Content.Load<SoundEffect>("click");
            soundEffectPause = Game.Content.Load<SoundEffect>("pause2");

            base.LoadContent();
        }

        private void worldSelected(TextButton button, bool wasTouch)
        {
            soundEffectPause.Play(0.5f, 0f, 0f);

            MyGame.StartLevel = (int)button.Tag;
            Enabled = false;
            Visible = false;
        }

        public override void Update(GameTime gameTime)
        {
            // Back does not return early, so the rest of this Update still runs on the frame the
            // screen hides.
            if (inputManager.DidMoveBack(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                back();
            }

            // Because of the else, a frame with both right and left presses only moves right. The
            // scan keeps the last selected index, and locked buttons sit in the same list, so the
            // selection can land on them. The NUM_LEVELS - 1 bound keeps selected + 1 inside the
            // three buttons.
            if (inputManager.DidMoveRight(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                sound_click.Play();
                // move to the right stick
                int selected = -1;
                foreach (TextButton button in buttons)
                {
                    if (button.IsSelected) selected = buttons.IndexOf(button);
                }
                // if something was selected and there is something after it
                if (selected != -1 && selected < NUM_LEVELS - 1)
                {
                    buttons[selected].IsSelected = false;
                    buttons[selected + 1].IsSelected = true;
                }
            }
            else
            if (inputManager.DidMoveLeft(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)))
            {
                sound_click.Play();
                // move to the left stick
                int selected = -1;
                foreach (TextButton button in buttons)
                {
                    if (button.IsSelected) selected = buttons.IndexOf(button);
                }
                // if something was selected and there is something before it
                if (selected != -1 && selected > 0)
                {
                    buttons[selected].IsSelected = false;
                    buttons[selected - 1].IsSelected = true;
                }
            }

            // move the buttons along with a scroll
            scrollVelocity *= 0.9f;
            // float.MaxValue stands for "no target". The bounds set a target of 0 on the right or
            // -360 on the left, but a selected button overrides either one. Its target is MidX -
            // PositionOffset.X, because button.Position = PositionOffset + positionOffset; for the
            // button at 720, that is MidX - 720.
            float destX = float.MaxValue;
            if (positionOffset.X > 0)
            {
                destX = 0;
            }
            if (positionOffset.X < -(NUM_LEVELS - 2) * BUTTON_WIDTH * 1.5f)
            {
                destX = -(NUM_LEVELS - 2) * BUTTON_WIDTH * 1.5f;
            }
            float minDist = float.MaxValue;
            foreach (TextButton button in buttons)
            {
                if (button.IsSelected)
                {
                    float dist = MathHelper.Distance(button.Position.X, ScreenDimensions.MidX);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        destX = -button.PositionOffset.X + ScreenDimensions.MidX;
                    }
                }
            }
            // Velocity is set to a tenth of the remaining gap each frame, which gives an
            // exponential ease: a 360 px gap moves 36 px, then 32.4, and so on. With no target,
            // the velocity only decays by 10% per frame.
            if (destX != float.MaxValue)
                scrollVelocity = (destX - positionOffset.X) / 10f;

            positionOffset.X += scrollVelocity;
            foreach (TextButton button in buttons)
            {
                button.Position = button.PositionOffset + positionOffset;
            }

            // Bounded random walk around GIRL_POSITION: x and y each move up to 0.3 px per frame
            // but stay within 2 px of home, rotation stays within plus or minus pi/40, and scale
            // stays between 0.995 and 1.
            if(girl.Position.Y >= GIRL_POSITION.Y - 3)
            {
                girl.Position = new Vector2(
                    MathHelper.Clamp(girl.Position.X + Randomizer.NextFloat(-0.3f, 0.3f), GIRL_POSITION.X - 2, GIRL_POSITION.X + 2),
                    MathHelper.Clamp(girl.Position.Y + Randomizer.NextFloat(-0.3f, 0.3f), GIRL_POSITION.Y - 2, GIRL_POSITION.Y + 2)
                    );
                girl.Rotation = MathHelper.Clamp(
                    girl.Rotation + Randomizer.NextFloat(-0.0002f, 0.0002f),
                    -1 * MathHelper.PiOver4 / 10, MathHelper.PiOver4 / 10);
                girl.Scale = MathHelper.Clamp(
                    girl.Scale + Randomizer.NextFloat(-0.001f, 0.001f),
                    0.995f, 1);
            }

            // Launches at most one puff per Update. Each starts at the smoke offset from the girl,
            // (450 - 156, 720 + 141) = (294, 861), with velocity (-100, 100) plus a random -100 to
            // 99 on each axis.
            Sprite puff = GameLevelScreen.nextSpriteFromArray(puffs);
            if (puff != null)
            {
                puff.Color = Color.White;
                puff.Position = (GIRL_POSITION + new Vector2(ROCKETGIRL_SMOKE_OFFSET_X, ROCKETGIRL_SMOKE_OFFSET_Y));
                puff.Acceleration = new Vector2(-100, 100);
                puff.Velocity = new Vector2(-100, 100) + new Vector2(
                    Randomizer.Instance.Next(-100, 100),
                    Randomizer.Instance.Next(-100, 100));
                // time is a lifetime between 1 and 3, and the alpha and scale rates are divided by
                // it. For example, time 2 gives an AlphaVelocity of -0.4 and a ScaleVelocity of
                // 1.7, so shorter-lived puffs fade and grow faster.
                float time = (float)Randomizer.Instance.NextDouble() * 2f + 1;
                puff.Alpha = 0.8f;
                puff.Rotation = (float)Randomizer.Instance.NextDouble() * MathHelper.Pi * 2f;
                puff.Scale = 2f;
                puff.AlphaVelocity = -puff.Alpha / time;
                puff.ScaleAcceleration = 1f;
                puff.ScaleVelocity = 3.4f / time;
                puff.RotationVelocity = (float)(Randomizer.Instance.NextDouble()-0.5) * MathHelper.Pi * 2f;
            }

            // Each copy shrinks to scale 2 and then jumps back to 2.5. Alpha follows a triangle
            // over that range, 0 at 2.5, 0.5 at 2.25 and 0 again at 2, so the jump happens while
            // the copy is invisible.
            foreach (Sprite background in backgrounds)
            {
                if (background.Scale <= 2)
                {
                    background.Enabled = true;
                    background.Visible = true;
                    background.Scale = 2.5f;
                }
                background.Alpha = (0.25f - Math.Abs(background.Scale - 2.25f)) * 2f;
            }

            base.Update(gameTime);
        }
    }
}
