using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Rocketgirl;

namespace GarbebexLib
{
    /// <summary>
    /// How a LightningBolt looks: its subdivision passes, its colours and how often it changes.
    /// </summary>
    public class LightningDescriptor
    {
        /// <summary>
        /// One subdivision pass over all segments per entry, in order.
        /// </summary>
        public List<LightningSubdivisionOp> Topology = new List<LightningSubdivisionOp>();
        public Color InteriorColor = Color.White;
        public Color ExteriorColor = Color.Blue;
        /// <summary>
        /// New jitters per second.
        /// </summary>
        public float AnimationFramerate = 10;
    }

    /// <summary>
    /// A forked bolt from Source to Destination, drawn with a BasicEffect into a render target the
    /// size of the viewport that is transparent (premultiplied) around the bolt.
    /// </summary>
    public class LightningBolt
    {
        // Half widths in world units: InteriorColor at the centre, ExteriorColor at CoreWidth,
        // transparent at GlowWidth. Forks are narrower than the segment they leave.
        const float CoreWidth = 0.15f, GlowWidth = 0.45f, ForkWidth = 0.6f;
        static readonly float[] across = { -GlowWidth, -CoreWidth, 0, CoreWidth, GlowWidth };

        readonly GraphicsDevice device;
        readonly LightningDescriptor descriptor;
        readonly BasicEffect effect;
        // Per channel maximum, so overlapping segments do not add up and the core stays on top.
        readonly BlendState maxBlend = new BlendState
        {
            ColorBlendFunction = BlendFunction.Max, AlphaBlendFunction = BlendFunction.Max,
            ColorSourceBlend = Blend.One, ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.One,
        };
        VertexPositionColor[] vertexArray;
        RenderTarget2D renderTarget;
        Vector3 source, destination;
        bool dirty = true;
        double sinceJitter;

        public LightningBolt(Game game, Vector3 source, Vector3 destination, LightningDescriptor descriptor)
        {
            device = game.GraphicsDevice;
            this.source = source;
            this.destination = destination;
            this.descriptor = descriptor;
            effect = new BasicEffect(device);
            effect.VertexColorEnabled = true;
        }

        public Vector3 Source
        {
            get { return source; }
            set { source = value; dirty = true; }
        }

        public Vector3 Destination
        {
            get { return destination; }
            set { destination = value; dirty = true; }
        }

        /// <summary>
        /// The last frame drawn by GenerateTexture; null before the first call.
        /// </summary>
        public Texture2D LightningTexture
        {
            get { return renderTarget; }
        }

        public void Update(GameTime gameTime)
        {
            sinceJitter += gameTime.ElapsedGameTime.TotalSeconds;
            if (sinceJitter * descriptor.AnimationFramerate >= 1)
            {
                sinceJitter = 0;
                dirty = true;
            }
        }

        /// <summary>
        /// Draws the bolt into LightningTexture, then puts back the render targets, viewport and
        /// states it found. The back buffer is neither cleared nor drawn to.
        /// </summary>
        public void GenerateTexture(GameTime gameTime, Matrix world, Matrix view, Matrix projection)
        {
            if (dirty)
            {
                Build();
            }
            Viewport viewport = device.Viewport;
            if (renderTarget == null || renderTarget.Width != viewport.Width || renderTarget.Height != viewport.Height)
            {
                if (renderTarget != null)
                {
                    renderTarget.Dispose();
                }
                renderTarget = new RenderTarget2D(device, viewport.Width, viewport.Height, false,
                    SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            }
            RenderTargetBinding[] targets = device.GetRenderTargets();
            BlendState blendState = device.BlendState;
            DepthStencilState depthStencilState = device.DepthStencilState;
            RasterizerState rasterizerState = device.RasterizerState;

            device.SetRenderTarget(renderTarget);
            device.Clear(Color.Transparent);
            device.BlendState = maxBlend;
            device.DepthStencilState = DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;
            effect.World = world;
            effect.View = view;
            effect.Projection = projection;
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.TriangleList, vertexArray, 0, vertexArray.Length / 3);

            // Setting the back buffer again clears it (to DiscardColor) when its usage is
            // DiscardContents, as XNA did on the Xbox; the frame drawn so far must stay.
            PresentationParameters presentation = device.PresentationParameters;
            RenderTargetUsage usage = presentation.RenderTargetUsage;
            presentation.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            device.SetRenderTargets(targets);
            presentation.RenderTargetUsage = usage;
            device.Viewport = viewport;
            device.BlendState = blendState;
            device.DepthStencilState = depthStencilState;
            device.RasterizerState = rasterizerState;
        }

        /// <summary>
        /// Subdivides the straight bolt once per Topology entry, then builds a quad of four strips
        /// across each segment.
        /// </summary>
        void Build()
        {
            dirty = false;
            List<(Vector3 A, Vector3 B, float Width)> segments = new List<(Vector3, Vector3, float)>();
            segments.Add((source, destination, 1));
            foreach (LightningSubdivisionOp op in descriptor.Topology)
            {
                List<(Vector3 A, Vector3 B, float Width)> next = new List<(Vector3, Vector3, float)>();
                foreach (var s in segments)
                {
                    Vector3 d = s.B - s.A;
                    Vector3 middle = (s.A + s.B) / 2 + Side(d) * d.Length() * Randomizer.NextFloat(-0.2f, 0.2f);
                    next.Add((s.A, middle, s.Width));
                    next.Add((middle, s.B, s.Width));
                    if (op == LightningSubdivisionOp.JitterAndFork)
                    {
                        float angle = Randomizer.NextFloat(0.3f, 0.8f) * (Randomizer.CoinFlip() ? 1 : -1);
                        Vector3 fork = Vector3.Transform(d, Matrix.CreateRotationZ(angle)) * Randomizer.NextFloat(0.3f, 0.5f);
                        next.Add((middle, middle + fork, s.Width * ForkWidth));
                    }
                }
                segments = next;
            }

            Color[] colors = { Color.Transparent, descriptor.ExteriorColor, descriptor.InteriorColor,
                descriptor.ExteriorColor, Color.Transparent };
            List<VertexPositionColor> vertices = new List<VertexPositionColor>();
            foreach (var s in segments)
            {
                Vector3 side = Side(s.B - s.A) * s.Width;
                for (int i = 0; i < 4; i++)
                {
                    VertexPositionColor a0 = new VertexPositionColor(s.A + side * across[i], colors[i]);
                    VertexPositionColor a1 = new VertexPositionColor(s.A + side * across[i + 1], colors[i + 1]);
                    VertexPositionColor b0 = new VertexPositionColor(s.B + side * across[i], colors[i]);
                    VertexPositionColor b1 = new VertexPositionColor(s.B + side * across[i + 1], colors[i + 1]);
                    vertices.AddRange(new[] { a0, a1, b1, a0, b1, b0 });
                }
            }
            vertexArray = vertices.ToArray();
        }

        /// <summary>
        /// Unit vector at right angles to d in the XY plane.
        /// </summary>
        static Vector3 Side(Vector3 d)
        {
            Vector3 side = Vector3.Cross(d, Vector3.UnitZ);
            return side == Vector3.Zero ? Vector3.UnitX : Vector3.Normalize(side);
        }
    }
}
