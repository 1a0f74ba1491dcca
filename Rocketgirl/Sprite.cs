using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    /// <summary>
    /// A texture drawn centred on Position that moves, spins, scales and fades by its rates per
    /// second. Child sprites in components are updated, drawn and initialised with it; they keep
    /// their own world positions.
    /// </summary>
    public class Sprite : DrawableGameComponent
    {
        protected Vector2 position;
        protected Vector2 velocity;
        protected Texture2D texture;
        protected BoundingBox boundingBox;

        public List<Sprite> components = new List<Sprite>();

        float scale = 1;
        float alpha = 1;
        // Alpha per second of the running FadeIn or FadeOut; 0 when none runs.
        float fadeVelocity;
        SpriteBatch spriteBatch;

        /// <summary>
        /// A null texture name gives a sprite that is never drawn and has no size.
        /// </summary>
        public Sprite(Game game, string textureName)
            : base(game)
        {
            TextureName = textureName;
        }

        #region Properties

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public Vector2 Acceleration { get; set; }
        public float Rotation { get; set; }
        public float RotationVelocity { get; set; }

        public virtual float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float ScaleVelocity { get; set; }
        public float ScaleAcceleration { get; set; }

        /// <summary>
        /// Kept within 0 to 1, so fades land exactly on their ends.
        /// </summary>
        public float Alpha
        {
            get { return alpha; }
            set { alpha = MathHelper.Clamp(value, 0, 1); }
        }

        public float AlphaVelocity { get; set; }
        public Color Color { get; set; } = Color.White;

        /// <summary>
        /// Layer depth; the batches sort back to front, so a smaller depth draws in front.
        /// </summary>
        public float Depth { get; set; }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch ?? ((MyGame)Game).spriteBatch; }
            set { spriteBatch = value; }
        }

        public ContentManager AlternateContentManager { get; set; }
        public bool FlipHorizontally { get; set; }

        public bool IsActive
        {
            get { return Enabled; }
            set { Enabled = Visible = value; }
        }

        /// <summary>
        /// When true, the sprite disables and hides itself once it has faded out or shrunk to
        /// nothing.
        /// </summary>
        public bool ShouldDisableAutomatically { get; set; } = true;

        public float Width
        {
            get { return Size.X; }
        }

        public float Height
        {
            get { return Size.Y; }
        }

        public string DebugName { get; set; }
        public string TextureName { get; private set; }
        public bool DidInitialize { get; private set; }
        public bool IsDestructible { get; set; }
        public bool IsBumper { get; set; }

        /// <summary>
        /// The drawn Width by Height box centred on Position.
        /// </summary>
        public virtual BoundingBox BoundingBox
        {
            get
            {
                Vector2 half = Size / 2;
                boundingBox.Min = new Vector3(position - half, 0);
                boundingBox.Max = new Vector3(position + half, 0);
                return boundingBox;
            }
        }

        protected ContentManager Content
        {
            get { return AlternateContentManager ?? Game.Content; }
        }

        /// <summary>
        /// The texture that Draw and the size use.
        /// </summary>
        protected virtual Texture2D CurrentTexture
        {
            get { return texture; }
        }

        Vector2 DrawScale
        {
            get { return new Vector2(ScaleX, ScaleY) * (Scale * ScreenDimensions.TextureScaleFactor); }
        }

        Vector2 Size
        {
            get
            {
                Texture2D current = CurrentTexture;
                return current == null ? Vector2.Zero : new Vector2(current.Width, current.Height) * DrawScale;
            }
        }

        #endregion

        public void FadeIn(TimeSpan duration)
        {
            Fade(0, 1, duration);
        }

        public void FadeOut(TimeSpan duration)
        {
            Fade(1, -1, duration);
        }

        /// <summary>
        /// Stops a running fade where it is; AlphaVelocity is not touched.
        /// </summary>
        public void CancelFade()
        {
            fadeVelocity = 0;
        }

        void Fade(float from, float direction, TimeSpan duration)
        {
            // A zero duration jumps straight to the end.
            if (duration <= TimeSpan.Zero)
            {
                Alpha = from + direction;
                fadeVelocity = 0;
                return;
            }
            Alpha = from;
            fadeVelocity = direction / (float)duration.TotalSeconds;
        }

        /// <summary>
        /// Makes a pooled sprite opaque and still again. Position, depth, scales, frame limits,
        /// Enabled and Visible are kept; callers set them.
        /// </summary>
        public virtual void Reset()
        {
            Alpha = 1;
            AlphaVelocity = 0;
            fadeVelocity = 0;
            velocity = Vector2.Zero;
            Acceleration = Vector2.Zero;
            RotationVelocity = 0;
            ScaleVelocity = 0;
            ScaleAcceleration = 0;
        }

        /// <summary>
        /// The level's sprite pool: the first disabled sprite, reset, enabled and shown; null when
        /// all are in use.
        /// </summary>
        public static Sprite NextSpriteFromArray(List<Sprite> sprites)
        {
            return GameLevelScreen.nextSpriteFromArray(sprites);
        }

        public override void Initialize()
        {
            base.Initialize();
            for (int i = 0; i < components.Count; i++)
            {
                components[i].Initialize();
            }
            DidInitialize = true;
        }

        protected override void LoadContent()
        {
            if (TextureName != null)
            {
                texture = Content.Load<Texture2D>(TextureName);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Explicit Euler: each value moves by last frame's rate before the rate changes.
            position += velocity * seconds;
            velocity += Acceleration * seconds;
            Rotation += RotationVelocity * seconds;
            if (ScaleVelocity != 0)
            {
                // Scale stops at 0 instead of flipping the sprite.
                Scale = Math.Max(Scale + ScaleVelocity * seconds, 0);
            }
            bool shrunk = Scale == 0 && ScaleVelocity < 0;
            ScaleVelocity += ScaleAcceleration * seconds;

            float alphaVelocity = AlphaVelocity + fadeVelocity;
            Alpha += alphaVelocity * seconds;
            if (Alpha == (fadeVelocity > 0 ? 1 : 0))
            {
                fadeVelocity = 0;
            }

            // Only fading out or shrinking switches the sprite off; a still Alpha of 0 does not.
            if (ShouldDisableAutomatically && (Alpha == 0 && alphaVelocity < 0 || shrunk))
            {
                IsActive = false;
            }

            // Indexing lets a child's update add or clear children without breaking the loop.
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].Enabled)
                {
                    components[i].Update(gameTime);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
            {
                return;
            }
            Texture2D current = CurrentTexture;
            if (current != null)
            {
                SpriteBatch.Draw(current, position, null, Color * Alpha, Rotation,
                    new Vector2(current.Width, current.Height) / 2, DrawScale,
                    FlipHorizontally ? SpriteEffects.FlipHorizontally : SpriteEffects.None, Depth);
            }
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].Visible)
                {
                    components[i].Draw(gameTime);
                }
            }
        }
    }
}
