using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    /// <summary>
    /// A sprite that shows one of its frames, picked by FrameIndex. The frame advances by
    /// FrameIndexVelocity every update and stops at the ends of MinFrameIndex..MaxFrameIndex.
    /// </summary>
    public class AnimatedSprite : Sprite
    {
        protected List<Texture2D> textures = new List<Texture2D>();
        protected int numTextures;

        List<string> frameNames = new List<string>();
        int? maxFrameIndex;

        public AnimatedSprite(Game game)
            : base(game, null)
        {
        }

        #region Properties

        public float FrameIndex { get; set; }
        public float FrameIndexVelocity { get; set; }
        public int MinFrameIndex { get; set; }

        /// <summary>
        /// The last frame added, until the code sets it.
        /// </summary>
        public int MaxFrameIndex
        {
            get { return maxFrameIndex ?? numTextures - 1; }
            set { maxFrameIndex = value; }
        }

        public bool IsDead { get; set; }
        public Sprite ProxySprite { get; set; }
        public float Strength { get; set; }

        /// <summary>
        /// Limits that Update keeps Scale and Velocity within.
        /// </summary>
        public float ScaleMin { get; set; }
        public float ScaleMax { get; set; } = float.PositiveInfinity;
        public Vector2 VelocityMin { get; set; } = new Vector2(float.NegativeInfinity);
        public Vector2 VelocityMax { get; set; } = new Vector2(float.PositiveInfinity);

        /// <summary>
        /// When false, Initialize does nothing, so a later Initialize still loads the frames.
        /// </summary>
        public bool ShouldInitialize { get; set; } = true;

        public List<Sprite> AssociatedSprites = new List<Sprite>();

        protected override Texture2D CurrentTexture
        {
            get
            {
                // The frame index may lie outside the loaded frames, e.g. with no lower limit.
                List<Texture2D> frames = textures;
                return frames.Count == 0 ? null : frames[(int)MathHelper.Clamp(FrameIndex, 0, frames.Count - 1)];
            }
        }

        #endregion

        /// <summary>
        /// Only records the name; LoadContent loads the frames.
        /// </summary>
        public void AddFrame(string textureName)
        {
            frameNames.Add(textureName);
            numTextures++;
        }

        public override void Initialize()
        {
            if (!ShouldInitialize)
            {
                return;
            }
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The full list replaces the empty one at once, so a sprite drawn meanwhile only skips.
            textures = frameNames.ConvertAll(name => Content.Load<Texture2D>(name));
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Frames advance per update, not per second. Out of range, also when set directly,
            // the index lands exactly on the limit and the animation stops.
            FrameIndex += FrameIndexVelocity / ScreenDimensions.FrameRateScaleFactor;
            if (FrameIndex < MinFrameIndex || FrameIndex > MaxFrameIndex)
            {
                FrameIndex = MathHelper.Clamp(FrameIndex, MinFrameIndex, MaxFrameIndex);
                FrameIndexVelocity = 0;
            }

            base.Update(gameTime);

            if (Scale < ScaleMin || Scale > ScaleMax)
            {
                Scale = MathHelper.Clamp(Scale, ScaleMin, ScaleMax);
            }
            velocity = Vector2.Clamp(velocity, VelocityMin, VelocityMax);
        }
    }
}
