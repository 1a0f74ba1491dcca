/*
 * Defines a 28-byte vertex for lightning geometry. It holds a Vector3 position at offset 0,
 * followed by two Vector2 values bound as texture coordinate channels 0 and 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    struct LightningVertex : IVertexType
    {
        /// <summary>
        /// 12 bytes for the position, plus 8 for each Vector2, gives 28.
        /// </summary>
        public const int SizeInBytes = 28;

        public Vector3 Position;
        public Vector2 TextureCoordinates;
        /// <summary>
        /// Passed to the shader as the second texture coordinate channel (usage index 1) at offset
        /// 20.
        /// </summary>
        public Vector2 ColorGradient;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
			{
				new VertexElement(
					0,
					VertexElementFormat.Vector3,
					VertexElementUsage.Position,
					0),
				new VertexElement(
					12,
					VertexElementFormat.Vector2,
					VertexElementUsage.TextureCoordinate,
					0),
                new VertexElement(
					20,
					VertexElementFormat.Vector2,
					VertexElementUsage.TextureCoordinate,
					1)
			};

        public VertexDeclaration VertexDeclaration
        {
            // A new declaration is built on every access.
            get { return new VertexDeclaration(VertexElements); }
        }
    }
}
