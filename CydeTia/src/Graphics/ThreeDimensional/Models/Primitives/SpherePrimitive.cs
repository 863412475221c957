/*
 * Builds UV spheres of a given radius as pole-and-ring meshes and uploads them into a vertex
 * buffer and a 32-bit index buffer on ClientManager.Device. The first constructor makes
 * position-normal-texture vertices around the Y axis, then rotates them so the poles sit on Z. The
 * other two build VertexPositionTBNTexture vertices with tangent and bitangent directly around Z.
 * All three share one layout: a bottom pole, heightSubDivisions - 1 latitude rings of
 * axisSubDivisions + 1 vertices each, and a top pole. Cap fans and quad bands join these parts,
 * and the sawToothUVs variant replaces each pole with one copy per column.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional.Models.Vertices;
using System.Collections.Generic;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public class SpherePrimitive : Primitive3D
    {
        public float Radius;
        public int AxisSubDivisions, HeightSubDivisions;

        /// <summary>
        /// Filled by the two tangent-frame constructors, which do not assign VertexData; the first
        /// constructor fills VertexData instead.
        /// </summary>
        public VertexPositionTBNTexture[] VertexDataWithTangentFrames;



        /// <summary>
        /// Generates around Y and applies a fixed rotation afterwards; both counts are raised to at
        /// least 5, so (r, 2, 2) builds the same mesh as (r, 5, 5).
        /// </summary>
        public SpherePrimitive(float radius, int axisSubDivisions, int heightSubDivisions)
        {
            axisSubDivisions = Math.Max(axisSubDivisions, 5);
            heightSubDivisions = Math.Max(heightSubDivisions, 5);

            List<int> indices = new List<int>();
            List<VertexPositionNormalTexture> vertexData = 
                new List<VertexPositionNormalTexture>();

            this.Radius = radius;
            this.AxisSubDivisions = axisSubDivisions;
            this.HeightSubDivisions = heightSubDivisions;

            // phi is the latitude: it starts at the bottom pole (-π/2) and climbs by diffY per
            // ring, so heightSubDivisions = 5 puts the rings at -54°, -18°, 18° and 54°. theta is
            // the longitude.
            float phi = -MathHelper.PiOver2,
                  theta = 0;
            float deltaAxial = 1.0f / axisSubDivisions,
                  deltaHeight = 1.0f / heightSubDivisions,
                  diffY = MathHelper.Pi / heightSubDivisions,
                  diffX = MathHelper.TwoPi / axisSubDivisions;

            // Bottom pole is vertex 0, with v = 1.
            vertexData.Add(
                new VertexPositionNormalTexture(
                    new Vector3(0, -radius, 0), new Vector3(0, -1, 0),
                    new Vector2(0.5f, 1)));

            // Only rings 1..heightSubDivisions - 1 are generated here; the poles are the single
            // vertices added before and after this loop.
            for (int i = 1; i < heightSubDivisions; i++)
            {
                phi += diffY;

                float sinPhi = (float)Math.Sin(phi),
                      cosPhi = (float)Math.Cos(phi);

                // v falls from near 1 at the bottom ring toward 0 at the top, ending at 0 on the
                // top pole.
                float v = 1 - deltaHeight * i;

                // j runs to axisSubDivisions inclusive, so the last vertex repeats the first one's
                // position at theta = 2π with u = 0 instead of 1, giving the seam its own vertex.
                for (int j = 0; j <= axisSubDivisions; j++)
                {
                    theta = diffX * j;
                    

                    VertexPositionNormalTexture vert = new VertexPositionNormalTexture();

                    // The normal is the unit direction for (theta, phi), and the position is that
                    // normal scaled by the radius, so the two always agree.
                    vert.Normal.X = (float)Math.Cos(theta) * cosPhi;
                    vert.Normal.Y = sinPhi;
                    vert.Normal.Z = (float)Math.Sin(theta) * cosPhi;

                    vert.Position.X = vert.Normal.X * radius;
                    vert.Position.Y = sinPhi * radius;
                    vert.Position.Z = vert.Normal.Z * radius;

                    vert.TextureCoordinate.X = 1f - deltaAxial * j;
                    vert.TextureCoordinate.Y = v;

                    vertexData.Add(vert);
                }
            }

            // Top pole is the last vertex, at index (heightSubDivisions - 1)(axisSubDivisions + 1)
            // + 1; for 5 and 5 that is 25 of 26 vertices.
            vertexData.Add(
                new VertexPositionNormalTexture(
                    new Vector3(0, radius, 0), new Vector3(0, 1, 0),
                    new Vector2(0.5f, 0)));

            // Bottom cap fan: pole 0 with ring-0 vertices i + 1 and i. Ring 0 occupies indices
            // 1..axisSubDivisions + 1, so i + 1 reaches the seam vertex.
            for (int i = 1; i <= axisSubDivisions; i++)
            {
                indices.Add(0);
                indices.Add(i + 1);
                indices.Add(i);
            }

            // Ring k starts at 1 + baseIndex·k; each of the heightSubDivisions - 2 bands between
            // ring i and ring i + 1 gets two triangles per column.
            int baseIndex = axisSubDivisions + 1;
            for (int i = 0; i < heightSubDivisions - 2; i++)
            {
                for (int j = 1; j <= axisSubDivisions; j++)
                {
                    indices.Add(j + baseIndex * i);
                    indices.Add(j + 1 + baseIndex * i);
                    indices.Add(j + baseIndex * (i + 1));

                    indices.Add(j + 1 + baseIndex * i);
                    indices.Add(j + 1 + baseIndex * (i + 1));
                    indices.Add(j + baseIndex * (i + 1));
                }
            }

            // Top cap fan: the top pole with consecutive vertices of the last ring, which starts
            // baseIndex before it.
            int index = vertexData.Count - 1;

            for (int i = 0; i < axisSubDivisions; i++)
            {

                indices.Add(index);
                indices.Add(index - baseIndex + i);
                indices.Add(index - baseIndex + (i + 1));
            }

            VertexCount = vertexData.Count;
            // Gives 2·axis·(height - 1) triangles, axis per cap plus 2·axis per band; 5 and 5 give
            // 5 + 30 + 5 = 40.
            TriCount = indices.Count / 3;

            IndexData = indices.ToArray();
            VertexData = vertexData.ToArray();

            // Rolls by -π/2 about Z, then yaws by -π/2 about Y, carrying the Y-axis poles onto Z:
            // the top pole (0, r, 0) ends at (0, 0, r), the pole placement the other constructors
            // build directly.
            Matrix transform = Matrix.CreateFromYawPitchRoll(
                -MathHelper.PiOver2, 0, -MathHelper.PiOver2);

            // The matrix is a pure rotation, so normals go through it unchanged in length
            // alongside the positions.
            for (int i = 0; i < VertexData.Length; i++)
            {
                VertexData[i].Position = Vector3.Transform(
                    VertexData[i].Position, transform);
                VertexData[i].Normal = Vector3.Transform(
                    VertexData[i].Normal, transform);
            }

            VertexBuffer = new VertexBuffer(
                ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration,
                VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);

            IndexBuffer = new IndexBuffer(ClientManager.Device,
                                          IndexElementSize.ThirtyTwoBits,
                                          IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);
        }


        /// <summary>
        /// Builds directly around Z with a tangent frame per vertex; unlike the first constructor,
        /// it uses the subdivision counts as given, with no minimum.
        /// </summary>
        public SpherePrimitive(float radius, int axisSubDivisions, int heightSubDivisions,
                               bool generateTangentFrames)
        {
            List<int> indices = new List<int>();
            List<VertexPositionTBNTexture> vertexData =
                new List<VertexPositionTBNTexture>();

            this.Radius = radius;
            this.AxisSubDivisions = axisSubDivisions;
            this.HeightSubDivisions = heightSubDivisions;

            float phi = -MathHelper.PiOver2,
                  theta = 0;
            float deltaAxial = 1.0f / axisSubDivisions,
                  deltaHeight = 1.0f / heightSubDivisions,
                  diffY = MathHelper.Pi / heightSubDivisions,
                  diffX = MathHelper.TwoPi / axisSubDivisions;

            // Bottom pole at (0, 0, -radius) gets fixed frame vectors instead of ones derived from
            // theta.
            vertexData.Add(
                new VertexPositionTBNTexture(
                    new Vector3(0, 0, -radius), 
                    new Vector3(0, 1, 0), new Vector3(-1, 0, 0),
                    new Vector3(0, 0, -1),
                    new Vector2(0.5f, 1)));

            for (int i = 1; i < heightSubDivisions; i++)
            {
                phi += diffY;

                float sinPhi = (float)Math.Sin(phi),
                      cosPhi = (float)Math.Cos(phi);

                float v = 1 - deltaHeight * i;

                for (int j = 0; j <= axisSubDivisions; j++)
                {
                    theta = diffX * j;

                    VertexPositionTBNTexture vert = new VertexPositionTBNTexture();

                    // Same spherical direction as the first constructor, but with latitude on Z
                    // and the Y component negated.
                    vert.Normal.X = (float)Math.Cos(theta) * cosPhi;
                    vert.Normal.Y = (float)-Math.Sin(theta) * cosPhi;
                    vert.Normal.Z = sinPhi;

                    // The tangent (sin θ, cos θ, 0) is horizontal, unit length and perpendicular
                    // to the normal, because their dot product cancels. It points the way theta
                    // decreases, which is the way u = 1 - j/axis increases.
                    vert.Tangent.X = (float)Math.Sin(theta);
                    vert.Tangent.Y = (float)Math.Cos(theta);
                    vert.Tangent.Z = 0;

                    // Tangent × normal of two perpendicular unit vectors is itself a unit vector,
                    // completing the frame.
                    vert.Bitangent = Vector3.Cross(vert.Tangent, vert.Normal);

                    vert.Position.X = vert.Normal.X * radius;
                    vert.Position.Y = vert.Normal.Y * radius;
                    vert.Position.Z = sinPhi * radius;

                    vert.TextureCoordinate.X = 1f - deltaAxial * j;
                    vert.TextureCoordinate.Y = v;

                    vertexData.Add(vert);
                }
            }

            vertexData.Add(
                new VertexPositionTBNTexture(
                    new Vector3(0, 0, radius), 
                    new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1),
                    new Vector2(0.5f, 0)));

            // Same index pattern as the first constructor, because the vertex layout is the same.
            for (int i = 1; i <= axisSubDivisions; i++)
            {
                indices.Add(0);
                indices.Add(i + 1);
                indices.Add(i);
            }

            int baseIndex = axisSubDivisions + 1;
            for (int i = 0; i < heightSubDivisions - 2; i++)
            {
                for (int j = 1; j <= axisSubDivisions; j++)
                {
                    indices.Add(j + baseIndex * i);
                    indices.Add(j + 1 + baseIndex * i);
                    indices.Add(j + baseIndex * (i + 1));

                    indices.Add(j + 1 + baseIndex * i);
                    indices.Add(j + 1 + baseIndex * (i + 1));
                    indices.Add(j + baseIndex * (i + 1));
                }
            }

            int index = vertexData.Count - 1;

            for (int i = 0; i < axisSubDivisions; i++)
            {

                indices.Add(index);
                indices.Add(index - baseIndex + i);
                indices.Add(index - baseIndex + (i + 1));
            }

            VertexCount = vertexData.Count;
            TriCount = indices.Count / 3;

            IndexData = indices.ToArray();
            VertexDataWithTangentFrames = vertexData.ToArray();

            // The buffer is declared with VertexPositionTBNTexture's layout, so the tangent and
            // bitangent reach the GPU along with position, normal and texture coordinate.
            VertexBuffer = new VertexBuffer(
                ClientManager.Device, VertexPositionTBNTexture.VertexDeclaration,
                VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionTBNTexture>(VertexDataWithTangentFrames);

            IndexBuffer = new IndexBuffer(ClientManager.Device,
                                          IndexElementSize.ThirtyTwoBits,
                                          IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);
        }

        /// <summary>
        /// Each pole becomes one copy per column, so every cap triangle samples the pole at its own
        /// column's u instead of a shared 0.5.
        /// </summary>
        public SpherePrimitive(float radius, int axisSubDivisions, int heightSubDivisions,
                               int sawToothUVs)
        {
            List<int> indices = new List<int>();
            List<VertexPositionTBNTexture> vertexData =
                new List<VertexPositionTBNTexture>();

            this.Radius = radius;
            this.AxisSubDivisions = axisSubDivisions;
            this.HeightSubDivisions = heightSubDivisions;

            float phi = -MathHelper.PiOver2,
                  theta = 0;
            float deltaAxial = 1.0f / axisSubDivisions,
                  deltaHeight = 1.0f / heightSubDivisions,
                  diffY = MathHelper.Pi / heightSubDivisions,
                  diffX = MathHelper.TwoPi / axisSubDivisions;

            // step is the number of copies per pole, and stepDelta is the u width of one column.
            int step = axisSubDivisions;
            float stepDelta = 1.0f / step;

            // Each copy sits mid-column at u = 1 - (j + 0.5)/axis, so axis = 4 gives 0.875, 0.625,
            // 0.375 and 0.125, halfway between ring vertices j and j + 1.
            float currentU = 1.0f - stepDelta * 0.5f;
            for (int j = 0; j < step; j++)
            {
                // Recovers the column's mid-angle (j + 0.5)·2π/axis from u, so the copy's tangent
                // matches that column.
                theta = (1.0f - currentU) * MathHelper.TwoPi;

                VertexPositionTBNTexture vert = new VertexPositionTBNTexture();

                vert.Normal.X = 0;
                vert.Normal.Y = 0;
                vert.Normal.Z = -1;

                vert.Tangent.X = (float)Math.Sin(theta);
                vert.Tangent.Y = (float)Math.Cos(theta);
                vert.Tangent.Z = 0;

                vert.Bitangent = Vector3.Cross(vert.Tangent, vert.Normal);

                vert.Position.X = 0;
                vert.Position.Y = 0;
                vert.Position.Z = -radius;

                vert.TextureCoordinate.X = currentU;
                vert.TextureCoordinate.Y = 1;

                currentU -= stepDelta; 

                vertexData.Add(vert);
            }
            

            // Rings match the tangent-frame constructor but start at index step instead of 1, so
            // ring i begins at step + i·(axis + 1).
            for (int i = 1; i < heightSubDivisions; i++)
            {
                phi += diffY;

                float sinPhi = (float)Math.Sin(phi),
                      cosPhi = (float)Math.Cos(phi);

                float v = 1 - deltaHeight * i;

                for (int j = 0; j <= axisSubDivisions; j++)
                {
                    theta = diffX * j;

                    VertexPositionTBNTexture vert = new VertexPositionTBNTexture();

                    vert.Normal.X = (float)Math.Cos(theta) * cosPhi;
                    vert.Normal.Y = (float)-Math.Sin(theta) * cosPhi;
                    vert.Normal.Z = sinPhi;

                    vert.Tangent.X = (float)Math.Sin(theta);
                    vert.Tangent.Y = (float)Math.Cos(theta);
                    vert.Tangent.Z = 0;

                    vert.Bitangent = Vector3.Cross(vert.Tangent, vert.Normal);

                    vert.Position.X = vert.Normal.X * radius;
                    vert.Position.Y = vert.Normal.Y * radius;
                    vert.Position.Z = sinPhi * radius;

                    vert.TextureCoordinate.X = 1f - deltaAxial * j;
                    vert.TextureCoordinate.Y = v;

                    vertexData.Add(vert);
                }
            }

            // Top pole copies reuse the same u sequence with v = 0 and normal +Z, and they take
            // the last step indices.
            currentU = 1.0f - stepDelta * 0.5f;
            for (int j = 0; j < step; j++)
            {
                theta = (1.0f - currentU) * MathHelper.TwoPi;

                VertexPositionTBNTexture vert = new VertexPositionTBNTexture();

                vert.Normal.X = 0;
                vert.Normal.Y = 0;
                vert.Normal.Z = 1; 

                vert.Tangent.X = (float)Math.Sin(theta);
                vert.Tangent.Y = (float)Math.Cos(theta);
                vert.Tangent.Z = 0;

                vert.Bitangent = Vector3.Cross(vert.Tangent, vert.Normal);

                vert.Position.X = 0;
                vert.Position.Y = 0;
                vert.Position.Z = radius;

                vert.TextureCoordinate.X = currentU;
                vert.TextureCoordinate.Y = 0;

                currentU -= stepDelta; 

                vertexData.Add(vert);
            }

            for (int i = 0; i < axisSubDivisions; i++)
            {
                // Bottom cap: copy i with ring-0 vertices i + 1 and i (indices i + step + 1 and i
                // + step), the same winding as the shared-pole fan.
                indices.Add(i);
                indices.Add(i + (step + 1));
                indices.Add(i + step);
            }

            // Bands are built as before, with the ring offset moved from 1 to step.
            int baseIndex = axisSubDivisions + 1;
            for (int i = 0; i < heightSubDivisions - 2; i++)
            {
                for (int j = 0; j < axisSubDivisions; j++)
                {
                    int index = j + step;

                    indices.Add(index + baseIndex * i);
                    indices.Add(index + 1 + baseIndex * i);
                    indices.Add(index + baseIndex * (i + 1));

                    indices.Add(index + 1 + baseIndex * i);
                    indices.Add(index + 1 + baseIndex * (i + 1));
                    indices.Add(index + baseIndex * (i + 1));
                }
            }


            // Top copies occupy lastVert - step + 1..lastVert, and the last ring starts baseIndex
            // before the first copy. Triangle i pairs copy i - 1 with last-ring vertices i - 1 and
            // i, so axis = 4 and height = 3 (18 vertices) gives 14, 9, 10 for i = 1.
            int lastVert = vertexData.Count - 1;

            for (int i = 1; i <= axisSubDivisions; i++)
            {
                indices.Add(lastVert - step + i);
                indices.Add(lastVert - baseIndex - step + i);
                indices.Add(lastVert - baseIndex - step + i + 1);
            }

            // There are 2·axis + (height - 1)(axis + 1) vertices, while the triangle count stays
            // 2·axis·(height - 1), 16 for that example.
            VertexCount = vertexData.Count;
            TriCount = indices.Count / 3;

            IndexData = indices.ToArray();
            VertexDataWithTangentFrames = vertexData.ToArray();

            VertexBuffer = new VertexBuffer(
                ClientManager.Device, VertexPositionTBNTexture.VertexDeclaration,
                VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionTBNTexture>(VertexDataWithTangentFrames);

            IndexBuffer = new IndexBuffer(ClientManager.Device,
                                          IndexElementSize.ThirtyTwoBits,
                                          IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);
        }
    }
}
