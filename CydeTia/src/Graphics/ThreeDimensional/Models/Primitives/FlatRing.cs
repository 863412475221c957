/*
 * Builds ring-shaped meshes on the graphics device: a flat annulus in the XY plane, drawn either
 * as a triangle strip or as an equivalent triangle list, a ring in the XZ plane whose normals
 * point radially outward, and a partial band swept along an arc in the XZ plane. Each builder
 * fills VertexData and IndexData on the CPU, sets VertexCount and TriCount, then uploads both
 * arrays into write-only buffers created on ClientManager.Device. The full rings store one
 * outer/inner vertex pair per angle step and close the loop with a duplicated seam pair carrying
 * the final u coordinate, so the texture can keep increasing around the circle.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public class FlatRing : Primitive3D
    {
        /// <summary>
        /// For the full rings, the number of angle steps around the circle; each step contributes
        /// one outer/inner vertex pair and two triangles.
        /// </summary>
        public int Divisions;
        /// <summary>
        /// Radial distance between the inner and outer edges of the full rings.
        /// </summary>
        public float Width;
        /// <summary>
        /// Set to (0, 0, -1) by both constructors; the static factories leave it at its default.
        /// </summary>
        public Vector3 Normal;
        /// <summary>
        /// Leaves every field at its default so the static factories can fill them in themselves.
        /// </summary>
        public FlatRing()
        { }
        /// <summary>
        /// Builds an annulus in the XY plane with inner radius radius and outer radius radius +
        /// ringWidth, drawn as a triangle strip. Example: with 6 divisions and uRepeat 2, du is
        /// 0.4, the pairs get u = 0, 0.4, 0.8, 1.2, 1.6, 2.0, and the seam pair gets 2.4.
        /// </summary>
        public FlatRing(int radialDivisions, float ringWidth, float uRepeat, float radius = 1)
        {
            PrimType = PrimitiveType.TriangleStrip;
            Divisions = radialDivisions;
            Width = ringWidth;

            // One outer/inner pair per division plus a duplicated seam pair, so 8 divisions give
            // 18 vertices.
            VertexCount = Divisions * 2 + 2;
            VertexData = new VertexPositionNormalTexture[VertexCount];

            float angle = 0;
            Debug.Assert(Divisions > 0);
            float da = MathHelper.TwoPi / Divisions;
            float u = 0;
            // Dividing by Divisions - 1 makes the last pair in the loop land exactly on uRepeat;
            // the seam pair then gets one step more.
            float du = uRepeat / (Divisions - 1);
            float externalRadius = radius + ringWidth;
            VertexPositionNormalTexture vec = new VertexPositionNormalTexture();
            // Runs Divisions times. Even indices are outer vertices with v = 1 and odd indices are
            // inner vertices with v = 0. The same vec is reused, so the +Z normal set here carries
            // over to the inner vertex.
            for (int i = 0; i < VertexCount - 2; i += 2)
            {
                vec.Position.X = (float)Math.Cos(angle) * externalRadius;
                vec.Position.Y = (float)Math.Sin(angle) * externalRadius;

                vec.TextureCoordinate.X = u;
                vec.TextureCoordinate.Y = 1;
                vec.Normal.Z = 1;
                VertexData[i] = vec;

                vec.Position.X = (float)Math.Cos(angle) * radius;
                vec.Position.Y = (float)Math.Sin(angle) * radius;
                vec.TextureCoordinate.Y = 0;

                VertexData[i + 1] = vec;

                angle += da;

                u += du;
            }
            // The seam pair repeats the first pair's positions at the end with the u reached after
            // the loop. This lets the last strip segment close the circle while the texture keeps
            // increasing instead of jumping back to 0.
            VertexData[VertexCount - 2] = VertexData[0];
            VertexData[VertexCount - 2].TextureCoordinate.X = u;
            VertexData[VertexCount - 1] = VertexData[1];
            VertexData[VertexCount - 1].TextureCoordinate.X = u;

            // A strip over the vertices in order needs identity indices; 2 * Divisions + 2 indices
            // yield 2 * Divisions triangles, matching TriCount.
            IndexData = new int[VertexCount];
            for (int i = 0; i < VertexCount; i++)
            {
                IndexData[i] = i;
            }

            TriCount = 2 * Divisions;

            // 32-bit index entries match the int array being uploaded.
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);

            this.VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            this.VertexBuffer.SetData<VertexPositionNormalTexture>(this.VertexData);

            this.Normal = new Vector3(0, 0, -1);
        }
        /// <summary>
        /// Same vertex layout as the strip constructor, but the inner radius is fixed at 1 and the
        /// strip order is expanded into explicit triangles for a triangle list.
        /// </summary>
        public FlatRing(int radialDivisions, float ringWidth, float uRepeat, bool useTriangleList)
        {
            PrimType = PrimitiveType.TriangleList;
            Divisions = radialDivisions;
            Width = ringWidth;

            VertexCount = Divisions * 2 + 2;
            VertexData = new VertexPositionNormalTexture[VertexCount];

            float angle = 0;
            Debug.Assert(Divisions > 0);
            float da = MathHelper.TwoPi / Divisions;
            float u = 0;
            float du = uRepeat / (Divisions - 1);
            float outerRadius = 1 + ringWidth;
            VertexPositionNormalTexture vec = new VertexPositionNormalTexture();
            for (int i = 0; i < VertexCount - 2; i += 2)
            {
                vec.Position.X = (float)Math.Cos(angle) * outerRadius;
                vec.Position.Y = (float)Math.Sin(angle) * outerRadius;

                vec.TextureCoordinate.X = u;
                vec.TextureCoordinate.Y = 1;
                vec.Normal.Z = 1;
                VertexData[i] = vec;

                vec.Position.X = (float)Math.Cos(angle);
                vec.Position.Y = (float)Math.Sin(angle);
                vec.TextureCoordinate.Y = 0;

                VertexData[i + 1] = vec;

                angle += da;

                u += du;
            }
            VertexData[VertexCount - 2] = VertexData[0];
            VertexData[VertexCount - 2].TextureCoordinate.X = u;
            VertexData[VertexCount - 1] = VertexData[1];
            VertexData[VertexCount - 1].TextureCoordinate.X = u;

            TriCount = 2 * Divisions;

            IndexData = new int[TriCount * 3];

            for (int i = 0; i < TriCount; i++)
            {
                int idx = i * 3;
                if (i % 2 == 0)
                {
                    IndexData[idx] = i;
                    IndexData[idx + 1] = i + 1;
                    IndexData[idx + 2] = i + 2;
                }
                else
                {
                    IndexData[idx] = i;
                    IndexData[idx + 1] = i + 2;
                    IndexData[idx + 2] = i + 1;
                }
            }

            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);

            this.VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            this.VertexBuffer.SetData<VertexPositionNormalTexture>(this.VertexData);

            this.Normal = new Vector3(0, 0, -1);
        }
        /// <summary>
        /// Builds the ring in the XZ plane as a triangle strip, with inner radius 1 and outer
        /// radius 1 + ringWidth. Unlike the constructors, the outer edge gets v = 0 and the inner
        /// edge gets v = 1, and the Normal field is not set.
        /// </summary>
        public static FlatRing CreateHaloRing(int radialDivisions, float ringWidth, float uRepeat)
        {
            FlatRing ring = new FlatRing();
            ring.PrimType = PrimitiveType.TriangleStrip;
            ring.Divisions = radialDivisions;
            ring.Width = ringWidth;

            ring.VertexCount = ring.Divisions * 2 + 2;
            ring.VertexData = new VertexPositionNormalTexture[ring.VertexCount];

            float angle = 0;
            Debug.Assert(ring.Divisions > 0);
            float da = MathHelper.TwoPi / ring.Divisions;
            float u = 0;
            float du = uRepeat / (ring.Divisions - 1);
            float externalRadius = 1 + ringWidth;
            VertexPositionNormalTexture vec = new VertexPositionNormalTexture();
            for (int i = 0; i < ring.VertexCount - 2; i += 2)
            {
                // The normal is the unit radial direction (cos a, 0, -sin a), which also serves as
                // the inner vertex position, so the normals point away from the center; position Y
                // stays zero from the fresh vec.
                vec.Normal.X = (float)Math.Cos(angle);
                vec.Normal.Y = 0;
                vec.Normal.Z = (float)Math.Sin(-angle);

                vec.Position.X = vec.Normal.X * externalRadius;
                vec.Position.Z = vec.Normal.Z * externalRadius;

                vec.TextureCoordinate.X = u;
                vec.TextureCoordinate.Y = 0;
                ring.VertexData[i] = vec;

                vec.Position.X = vec.Normal.X;
                vec.Position.Z = vec.Normal.Z;
                vec.TextureCoordinate.Y = 1;

                ring.VertexData[i + 1] = vec;

                angle += da;

                u += du;
            }
            // The seam pair sits one du past the last pair, at Divisions * du, so the closing
            // segment spans a full du like the others. For example, uRepeat = 3 and
            // Divisions = 4 gives 4.
            u = ring.Divisions * du;


            ring.VertexData[ring.VertexCount - 2] = ring.VertexData[0];
            ring.VertexData[ring.VertexCount - 2].TextureCoordinate.X = u;
            ring.VertexData[ring.VertexCount - 1] = ring.VertexData[1];
            ring.VertexData[ring.VertexCount - 1].TextureCoordinate.X = u;

            // Identity indices, as in the strip constructor.
            ring.IndexData = new int[ring.VertexCount];
            for (int i = 0; i < ring.VertexCount; i++)
            {
                ring.IndexData[i] = i;
            }

            ring.TriCount = 2 * ring.Divisions;

            ring.IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, ring.IndexData.Length, BufferUsage.WriteOnly);
            ring.IndexBuffer.SetData<int>(ring.IndexData);

            ring.VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, ring.VertexCount, BufferUsage.WriteOnly);
            ring.VertexBuffer.SetData<VertexPositionNormalTexture>(ring.VertexData);
            return ring;
        }

        /// <summary>
        /// Builds a band in the XZ plane that follows an arc starting at start and sweeping the
        /// angle MathUtil.GetDirectionalAngleBetweenPoints returns for end and rotationDirection.
        /// The band extends width to each side of the arc, so it is 2 * width across. Every vertex
        /// gets an up normal, and no texture coordinates are written.
        /// </summary>
        public static FlatRing CreateSector(Vector2 start, Vector2 end, int rotationDirection, float width, int divisionsPerPI)
        {
            FlatRing ring = new FlatRing();



            float totalRotation = MathUtil.GetDirectionalAngleBetweenPoints(start, end, rotationDirection);
            // Aims for about divisionsPerPI steps per half turn, rounded, plus one, and never
            // fewer than 2. Example: a quarter turn (π/2) with divisionsPerPI = 8 gives 4.5,
            // truncated to 4, plus 1, so 5 steps of π/10 each.
            int divisions = (int)(totalRotation / MathHelper.Pi * divisionsPerPI + .5f) + 1;
            divisions = Math.Max(2, divisions);
            float interval = (float)totalRotation / (float)divisions;

            // The sign of rotationDirection sets which way each step turns.
            interval *= rotationDirection;

            // The cosine and sine of the step are computed once and reused for every rotation.
            float cos = (float)Math.Cos(interval);
            float sin = (float)Math.Sin(interval);

            // The divisions steps need divisions + 1 spokes of one inner and one outer vertex
            // each, so both ends of the arc get vertices.
            ring.VertexCount = (divisions + 1) * 2;
            ring.VertexData = new VertexPositionNormalTexture[ring.VertexCount];

            Vector2 vec = start;
            Vector2 vec2;
            // Each pass writes two vertices and advances i inside the body. The even slot is
            // pulled toward the center by width along the spoke direction, and the odd slot is
            // pushed outward by width.
            for (int i = 0; i < ring.VertexCount; i ++)
            {
                vec2 = Vector2.Normalize(vec);
                Vector2 result = vec - vec2 * width;
                ring.VertexData[i].Position.X = result.X;
                ring.VertexData[i].Position.Z = result.Y;
                ring.VertexData[i].Normal = Vector3.Up;
                i++;
                result = vec + vec2 * width;
                ring.VertexData[i].Position.X =  result.X;
                ring.VertexData[i].Position.Z = result.Y;
                ring.VertexData[i].Normal = Vector3.Up;

                vec = vec.RotateVector2(cos, sin);
            }

            ring.TriCount = divisions * 2;
            ring.IndexData = new int[ring.TriCount * 3];

            int idx = 0;
            // Each step joins spoke i to spoke i + 1 with two triangles, (2i, 2i+1, 2i+2) and
            // (2i+1, 2i+3, 2i+2). With divisions = 5, the last triangle uses index 11, the final
            // one of 12 vertices.
            for (int i = 0; i < divisions; i++)
            {
                ring.IndexData[idx++] = i * 2;
                ring.IndexData[idx++] = i * 2 + 1;
                ring.IndexData[idx++] = i * 2 + 2;
                ring.IndexData[idx++] = i * 2 + 1;
                ring.IndexData[idx++] = i * 2 + 3;
                ring.IndexData[idx++] = i * 2 + 2;
            }

            ring.IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, ring.IndexData.Length, BufferUsage.WriteOnly);
            ring.IndexBuffer.SetData<int>(ring.IndexData);

            ring.VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, ring.VertexCount, BufferUsage.WriteOnly);
            ring.VertexBuffer.SetData<VertexPositionNormalTexture>(ring.VertexData);

            return ring;
        }
    }
}
