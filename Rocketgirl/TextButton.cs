using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Rocketgirl
{
    /// <summary>
    /// A button with its text centred over it. It shows the pressed texture while selected, and
    /// calls ButtonPressed when player one selects it while it is selected, or when the mouse
    /// clicks on it.
    /// </summary>
    public class TextButton : Sprite
    {
        /// <summary>
        /// wasTouch is true when the press came from the pointer.
        /// </summary>
        public delegate void ButtonPressedDelegate(TextButton button, bool wasTouch);

        public ButtonPressedDelegate ButtonPressed;

        public int Tag { get; set; }
        public bool IsSelected { get; set; }
        public Vector2 PositionOffset { get; set; }

        string text;
        string pressedTextureName;
        Texture2D normalTexture;
        Texture2D pressedTexture;
        TextHelper label;

        public TextButton(Game game, string text, string textureName, string pressedTextureName)
            : base(game, textureName)
        {
            this.text = text;
            this.pressedTextureName = pressedTextureName;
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
            InputManager inputManager = ((MyGame)Game).InputManager;
            MouseState mouseState = inputManager.MouseState;
            bool clicked = inputManager.DidClick() &&
                BoundingBox.Contains(new Vector3(mouseState.X, mouseState.Y, 0)) != ContainmentType.Disjoint;

            if (ButtonPressed != null && (clicked || IsSelected &&
                inputManager.DidSelect(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One))))
            {
                ButtonPressed(this, clicked);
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
