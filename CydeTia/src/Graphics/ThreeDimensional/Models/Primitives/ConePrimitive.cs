/*
 * Builds a cone mesh from a rim circle, a base-center vertex and an apex, then uploads it to GPU
 * buffers. The cone is either upright around the origin or laid along the segment between two
 * points. Both constructors fill the same vertex layout and the same index pattern. Each then
 * copies the arrays into a 32-bit IndexBuffer and a VertexBuffer on ClientManager.Device, so that
 * device has to exist before a cone is built.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public class ConePrimitive : Primitive3D
    {
        /// <summary>
        /// Number of rim segments; the rim holds one vertex more than this because the first
        /// position is repeated at the texture seam.
        /// </summary>
        public int Divisions;
        public float Radius, Height;


        /// <summary>
        /// Upright cone centered on the origin, with the base rim of the given radius at y =
        /// -height/2 and the apex at y = +height/2.
        /// </summary>
        public ConePrimitive(float height, float radius, int divisions, byte scaleAbleNormals)
        {
            this.Height = height;
            this.Radius = radius;
            this.Divisions = divisions;

            // Rim vertices take indices 0..divisions, followed by the base center and then the
            // apex, so divisions = 4 gives 7 vertices: rim 0-4, base 5, apex 6.
            int div = divisions + 1;

            VertexCount = div + 2;

            VertexData = new VertexPositionNormalTexture[VertexCount];

            float halfHeight = height * 0.5f;

            float theta = 0f;
            float diff = MathHelper.TwoPi / divisions;

            // Runs divisions + 1 times so the last vertex comes back to theta of about 2π. It
            // lands on the first vertex's position but with u near 1 instead of 0, so the texture
            // does not wrap back across the last segment.
            for (int i = 0; i <= divisions; i++)
            {
                VertexData[i].Position =
                    new Vector3(
                        (float)Math.Cos(theta) * radius, -halfHeight,
                        (float)Math.Sin(theta) * radius);

                // Rim normals point from the origin to the vertex, so they tilt outward and
                // downward rather than lying perpendicular to the slanted side.
                VertexData[i].Normal = Vector3.Normalize(VertexData[i].Position);
                VertexData[i].TextureCoordinate = 
                    new Vector2(theta / MathHelper.TwoPi, 0);

                theta += diff;
            }

            int bottomCenterIndex = VertexData.Length - 2;
            VertexData[bottomCenterIndex].Position = new Vector3(0, -halfHeight, 0);
            VertexData[bottomCenterIndex].Normal = Vector3.Down;
            VertexData[bottomCenterIndex].TextureCoordinate = new Vector2(0.5f, 0f);

            int topCenterIndex = VertexData.Length - 1;
            VertexData[topCenterIndex].Position = new Vector3(0, halfHeight, 0);
            VertexData[topCenterIndex].Normal = Vector3.Up;
            VertexData[topCenterIndex].TextureCoordinate = new Vector2(0.5f, 1f);

            // Two triangles per segment, one for the base fan and one for the side, so divisions =
            // 4 gives 8 triangles and 24 indices; this reads the Divisions field assigned above.
            TriCount = Divisions * 2;
            IndexData = new int[TriCount * 3];

            int index = 0;

            for (int i = 0; i < divisions; i++)
            {
                // Base fan triangle: rim i, base center, rim i + 1; seen from outside the cone it
                // winds the same way as the side triangles below.
                IndexData[index++] = i;
                IndexData[index++] = bottomCenterIndex;
                IndexData[index++] = i + 1;
            }

            for (int i = 0; i < divisions; i++)
            {
                // Side triangle: rim i, rim i + 1, apex; i + 1 reaches the duplicated seam vertex
                // on the last segment.
                IndexData[index++] = i;
                IndexData[index++] = i + 1;
                IndexData[index++] = topCenterIndex;
            }

            IndexBuffer = new IndexBuffer(
                ClientManager.Device, IndexElementSize.ThirtyTwoBits,
                IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);

            VertexBuffer = new VertexBuffer(
                ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration,
                VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);
        }


        /// <summary>
        /// Cone along a segment, with the rim of the given radius around start and the apex at end.
        /// </summary>
        public ConePrimitive(Vector3 start, Vector3 end, float radius, int divisions,
                             byte scaleAbleNormals = 0)
        {
            this.Radius = radius;
            this.Divisions = divisions;

            int div = divisions + 1;

            VertexCount = div + 2;

            VertexData = new VertexPositionNormalTexture[VertexCount];

            // Unit axis from start to end; it is reused negated as the base-center normal and
            // as-is for the apex normal.
            Vector3 delta = Vector3.Normalize(end - start);
            Vector3 v = MathUtil.GenerateOrthonormalVectorFromDirection(delta);

            // When the helper's v is a unit vector perpendicular to delta, w = -(delta × v)
            // completes the frame, and v and w span the base plane.
            Vector3 w = -Vector3.Cross(delta, v);
            Vector3 center = Vector3.Lerp(start, end, 0.5f);

            // Scaled to the radius so that start + cos·v + sin·w traces the rim circle around
            // start.
            v *= radius;
            w *= radius;

            float theta = 0f;
            float diff = MathHelper.TwoPi / divisions;

            for (int i = 0; i <= divisions; i++)
            {
                VertexData[i].Position =
                    start + (float)Math.Cos(theta) * v + (float)Math.Sin(theta) * w;

                // Rim normals point away from the midpoint of start and end, so they lean away
                // from the apex.
                VertexData[i].Normal = Vector3.Normalize(VertexData[i].Position - center);
                VertexData[i].TextureCoordinate =
                    new Vector2(theta / MathHelper.TwoPi, 0);

                theta += diff;
            }

            int bottomCenterIndex = VertexData.Length - 2;
            VertexData[bottomCenterIndex].Position = start;
            VertexData[bottomCenterIndex].Normal = -delta;
            VertexData[bottomCenterIndex].TextureCoordinate = new Vector2(0.5f, 0f);

            int topCenterIndex = VertexData.Length - 1;
            VertexData[topCenterIndex].Position = end;
            VertexData[topCenterIndex].Normal = delta;
            VertexData[topCenterIndex].TextureCoordinate = new Vector2(0.5f, 1f);

            TriCount = Divisions * 2;
            IndexData = new int[TriCount * 3];

            int index = 0;

            for (int i = 0; i < divisions; i++)
            {
                IndexData[index++] = i;
                IndexData[index++] = bottomCenterIndex;
                IndexData[index++] = i + 1;
            }

            for (int i = 0; i < divisions; i++)
            {
                IndexData[index++] = i;
                IndexData[index++] = i + 1;
                IndexData[index++] = topCenterIndex;
            }

            IndexBuffer = new IndexBuffer(
                ClientManager.Device, IndexElementSize.ThirtyTwoBits,
                IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);

            VertexBuffer = new VertexBuffer(
                ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration,
                VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);
        }

    }
}
