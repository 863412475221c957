/*
 * A vertex holding a position at offset 0 and a normal at offset 12, for a 24-byte stride. It does
 * not implement IVertexType, so the static VertexDeclaration has to be supplied wherever this
 * layout is used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.ThreeDimensional.Models.Vertices
{
    public struct VertexPositionNormal
    {
        #region Data

        public Vector3 Position;
        public Vector3 Normal;

        #endregion
        #region Constructor

        public VertexPositionNormal(Vector3 position, Vector3 normal)
        {
            Position = position;
            Normal = normal;
        }

        #endregion
        #region Vertex declaration.

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)
        );

        #endregion
    }
}
