using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
    /// <summary>
    /// A button with its text centred over it. It shows the pressed texture while selected, and
    /// calls ButtonPressed2 when player one selects it while it is selected, or when the mouse
    /// clicks on it.
    /// </summary>
    public class TextButton : Sprite
    {
        /// <summary>
        /// wasTouch is true when the press came from the pointer.
        /// </summary>
        public delegate void ButtonPressedDelegate2(TextButton button, bool wasTouch);

        public ButtonPressedDelegate2 ButtonPressed2;

        public int Tag { get; set; }
        public bool IsSelected { get; set; }
        public Vector2 PositionOffset { get; set; }

        string text;
        string pressedTextureName;
        Texture2D normalTexture;
        Texture2D pressedTexture;
        TextHelper label;
        MouseState oldMouseState;

        public TextButton(Game game, string text, string textureName, string pressedTextureName)
            : base(game, textureName)
        {
            this.text = text;
            this.pressedTextureName = pressedTextureName;
        }

        public override void Initialize()
        {
            // A button held down while the button appears is not a click.
            oldMouseState = Mouse.GetState();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            normalTexture = texture;
            pressedTexture = Content.Load<Texture2D>(pressedTextureName);
            label = new TextHelper(Content.Load<SpriteFont>("MediumFont"), text, Position, TextAlignment.MiddleCenter, 1, Color.White);
        }

        public override void Update(GameTime gameTime)
        {
            // A click is the frame the left button goes down over the button.
            MouseState mouseState = Mouse.GetState();
            bool clicked = mouseState.LeftButton == ButtonState.Pressed &&
                oldMouseState.LeftButton == ButtonState.Released &&
                BoundingBox.Contains(new Vector3(mouseState.X, mouseState.Y, 0)) != ContainmentType.Disjoint;
            oldMouseState = mouseState;

            if (ButtonPressed2 != null && (clicked || IsSelected &&
                ((MyGame)Game).InputManager.DidSelect(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One))))
            {
                ButtonPressed2(this, clicked);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
            {
                return;
            }
            texture = IsSelected ? pressedTexture : normalTexture;
            // The text goes just in front of the button.
            label.fontPosition = Position;
            label.Depth = Depth - 0.001f;
            label.Draw(SpriteBatch);
            base.Draw(gameTime);
        }
    }
}
