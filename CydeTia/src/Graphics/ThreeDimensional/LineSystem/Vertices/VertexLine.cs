/*
 * Describes the per-vertex layout for line rendering. Position and Length fill a Vector4 at offset
 * 0, Direction and Width a Vector3 at offset 16, and the two texture-coordinate Vector2s a Vector4
 * at offset 28. Tint sits at offset 44, for a 48-byte stride.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.ThreeDimensional.LineSystem.Vertices
{
    public struct VertexLine : IVertexType
    {
        #region IVertexType Members

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        #endregion
        #region VertexDeclaration

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0,  VertexElementFormat.Vector4, VertexElementUsage.Position,    1),
            new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Position, 2),
            new VertexElement(28, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(44, VertexElementFormat.Color, VertexElementUsage.Color, 0)   //color, duh
        );

        #endregion
        /// <summary>
        /// The field order and types must match the declaration's offsets, because the GPU reads
        /// the struct bytes in that packing.
        /// </summary>
        public Vector3 Position;
        public float Length;

        public Vector2 Direction;
        public float Width;

        public Vector2 TexCoordLocation;
        public Vector2 TexCoordSize;

        public Color Tint;
    }
}
