/*
 * Per-star vertex for the star field, laid out so its fields can be streamed as is to the GPU and
 * read by the shader through VertexDeclaration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace CydeTia.Graphics.TwoDimensional.StarField
{
    public struct VertexSpriteStar
    {
        /* WARNING: PLEASE do NOT change field/type order
         * Verts are binary streamed to the GPU in this exact form. */
        public Vector2 Position;
        public float ScaleModifier;
        public float TwinkleSpeedModifier;
        public Vector2 TexCoordLocation;
        public Vector2 TexCoordSize;
        public Color Color;

        public VertexSpriteStar(Vector2 position, float scaleModifier, float twinkleSpeedModifier, Vector2 texCoordLocation, Vector2 texCoordSize, Color color)
        {
            this.Position = position;
            this.ScaleModifier = scaleModifier;
            this.TexCoordLocation = texCoordLocation;
            this.TexCoordSize = texCoordSize;
            this.TwinkleSpeedModifier = twinkleSpeedModifier;
            this.Color = color;
        }

        /// <summary>
        /// Offsets follow the field order: Position with ScaleModifier and TwinkleSpeedModifier
        /// form one 16-byte Vector4 (usage Position, index 1), TexCoordLocation with TexCoordSize
        /// the Vector4 at 16, and Color the 4 bytes at 32, for a 36-byte vertex.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 1),
            new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Color, VertexElementUsage.Color, 0)
        );
    }
}
