/*
 * Per-vertex data for a space speck billboard, with a declaration that packs the fields into three
 * Vector4 elements and one Color. The field order must match the declaration offsets: 12 + 4
 * bytes, then 8 + 8, then 8 + 4 + 4, then a 4-byte colour, for 52 bytes in all.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.ThreeDimensional.SpaceSpeck3D
{
    /// <summary>
    /// 3D Bilboard vertex implementation
    /// </summary>
    public struct VertexSpaceSpeck3D
    {
        /// <summary>
        /// Position and Scale together fill the Vector4 at offset 0, with Scale in w.
        /// </summary>
        public Vector3 Position;
        public float Scale;
        public Vector2 TexCoordLoc;
        public Vector2 TexCoordSize;
        /// <summary>
        /// WrapDistance, InitialRotation and AngularFrequency together fill the second texture
        /// coordinate at offset 32.
        /// </summary>
        public Vector2 WrapDistance;
        public float InitialRotation;
        public float AngularFrequency;
        public Color Tint;

        public VertexSpaceSpeck3D(
            Vector3 position,
            float scale,
            Vector2 texCoordLoc,
            Vector2 texCoordSize,
            Vector2 wrapDistance,
            float initialRotation,
            float angularFrequency,
            Color tint)
        {
            Position = position;
            Scale = scale;
            TexCoordLoc = texCoordLoc;
            TexCoordSize = texCoordSize;
            WrapDistance = wrapDistance;
            InitialRotation = initialRotation;
            AngularFrequency = angularFrequency;
            Tint = tint;
        }

        /// <summary>
        /// The shader input must use semantic index 1 for position and indices 1 and 2 for the
        /// texture coordinates.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
            (
                new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 1), //0 //Base
                new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1), //1
                new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2), //2
                new VertexElement(48, VertexElementFormat.Color, VertexElementUsage.Color, 0) //3
            );
    }
}
