/*
 * Vertex layout carrying a position, a tangent frame and one texture coordinate; the declaration
 * packs the five fields back to back at byte offsets 0, 12, 24, 36 and 48, in field order, giving
 * 56 bytes per vertex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace CydeTia.Graphics.ThreeDimensional.Models.Vertices
{
    public struct VertexPositionTBNTexture
    {
        public Vector3 Position;
        public Vector3 Tangent; //X (i)
        public Vector3 Bitangent; //Y (j)
        public Vector3 Normal; //Z (k)
        public Vector2 TextureCoordinate;

        public VertexPositionTBNTexture(Vector3 position, Vector3 tangent, Vector3 binormal, Vector3 normal, Vector2 texCoord)
        {
            Position = position;
            Tangent = tangent;
            Bitangent = binormal;
            Normal = normal;
            TextureCoordinate = texCoord;
        }
        /// <summary>
        /// Bitangent is declared with the Binormal usage, so shaders read it under that semantic;
        /// these offsets must change with any field reordering.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
            new VertexElement(24, VertexElementFormat.Vector3, VertexElementUsage.Binormal, 0),
            new VertexElement(36, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(48, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
        );
    }
}
