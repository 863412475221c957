/*
 * Describes one vertex of a screen-space sprite as a position offset and a texture-coordinate
 * offset. Both constructors simply store those values. The vertex declaration presents the two
 * Vector2 fields as a single four-component Position element, so a shader receives the position
 * offset in xy and the texture offset in zw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.TwoDimensional
{
    public struct VertexScreenSprite
    {
        public Vector2 PositionOffset;
        public Vector2 TexCoordOffset;

        public VertexScreenSprite(Vector2 positionOffset, Vector2 texCoordOffset)
        {
            PositionOffset = positionOffset;
            TexCoordOffset = texCoordOffset;
        }

        public VertexScreenSprite(float posOffsetX, float posOffsetY, float texCoordOffsetX, float texCoordOffsetY)
        {
            PositionOffset = new Vector2(posOffsetX, posOffsetY);
            TexCoordOffset = new Vector2(texCoordOffsetX, texCoordOffsetY);
        }

        /// <summary>
        /// The declaration has a single Vector4 element at byte offset 0, which spans both 8-byte
        /// Vector2 fields.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
                    new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 0)
            );
    }
}
