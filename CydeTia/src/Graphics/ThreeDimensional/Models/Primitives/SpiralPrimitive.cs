/*
 * Builds a tube mesh that follows a flat spiral in the XZ plane. It sweeps from startTheta through
 * thetaDelta radians while the radius moves linearly from startRadius to endRadius. The
 * constructor first lays down one ring of vertices per step along the spiral. It then stitches
 * each pair of neighbouring rings with two triangles per segment. Finally it uploads both arrays
 * to index and vertex buffers on ClientManager.Device.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Gameplay;
using CydeTia.Util;
#endregion

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public class SpiralPrimitive : Primitive3D
    {
        public SpiralPrimitive(float startTheta, float startRadius,
            float thetaDelta, float endRadius,
            int divsPerPI, int cylinderDivs, float thickness)
        {
            // "delta" denotes an increase from start value to end value

            float radDelta = endRadius - startRadius;
            // Rounds thetaDelta/π × divsPerPI to the nearest integer and adds one; for thetaDelta
            // 2π and divsPerPI 8 that gives 16 + 1 = 17 steps.
            int iterations = (int)(thetaDelta / MathHelper.Pi * (float)divsPerPI + 0.5f) + 1;
            // One more ring than steps, so the last ring lands exactly at startTheta + thetaDelta
            // and endRadius (18 rings in the example).
            int ptsPerIter = iterations+1;
            // The extra vertex repeats the first one at bulge angle 2π, closing the tube seam;
            // cylinderDivs 6 gives 7 vertices per ring.
            int circleDivs = cylinderDivs+1;
            float thetaDeltaPerIteration = thetaDelta / (float)iterations;
            radDelta /= iterations;

            Vector2 curOffset = new Vector2((float)Math.Cos(startTheta), (float)Math.Sin(startTheta));
            Vector3 offsetNormal = new Vector3(curOffset.X, 0, curOffset.Y);

            Vector3 curPosition = default(Vector3);
            float curRadius = startRadius;
            float cosTheta = (float)Math.Cos(thetaDeltaPerIteration);
            float sinTheta = (float)Math.Sin(thetaDeltaPerIteration);

            // In the example: 18 rings × 7 = 126 vertices.
            VertexCount = ptsPerIter * circleDivs;
            VertexData = new VertexPositionNormalTexture[VertexCount];

            int index = 0;
            float bulgeTheta;
            float bulgeThetaDelta = MathHelper.TwoPi / (float)cylinderDivs;
            
            for (int i = 0; i <= iterations; i++)
            {
                // go around circle
                bulgeTheta = 0;
                // Centre of the current ring; Y stays 0 from the default value, so the spiral lies
                // flat.
                curPosition.X = offsetNormal.X * curRadius;
                curPosition.Z = offsetNormal.Z * curRadius;
                for (int j = 0; j <= cylinderDivs; j++)
                {
                    // The normal sweeps around the tube as cos(bulge) along the outward radial
                    // direction plus sin(bulge) along +Y, so it has unit length; the vertex sits
                    // thickness units out along it.
                    VertexData[index].Normal =
                        (float)Math.Cos(bulgeTheta) * offsetNormal
                        + new Vector3(0, (float)Math.Sin(bulgeTheta), 0);
                    VertexData[index].Position = curPosition + VertexData[index].Normal*thickness;
                    index++;
                    bulgeTheta += bulgeThetaDelta;
                }

                var newOffset = curOffset;
                // RotateVector2 turns the offset by the step angle, using the cosine and sine
                // computed once before the loop.
                newOffset = MathUtil.RotateVector2(newOffset, cosTheta, sinTheta);
                curOffset = newOffset;

                offsetNormal = new Vector3(curOffset.X, 0, curOffset.Y);
                curRadius += radDelta;
            }

            // Two triangles per segment between consecutive rings: 17 × 6 × 2 = 204 in the
            // example.
            TriCount = iterations * cylinderDivs * 2;
            IndexData = new int[TriCount * 3];

            index = 0;
            for (int i = 0; i < iterations; i++)
            {
                for (int j = 0; j < cylinderDivs; j++)
                {
                    // Quad corners are a = i*circleDivs+j and b = (i+1)*circleDivs+j; with
                    // circleDivs 7, i 0 and j 0 the two triangles are (0,7,1) and (1,7,8).
                    IndexData[index++] = i * circleDivs + j;
                    IndexData[index++] = (i + 1) * circleDivs + j;
                    IndexData[index++] = i * circleDivs + 1 + j;

                    IndexData[index++] = i * circleDivs + 1 + j;
                    IndexData[index++] = (i + 1) * circleDivs + j;
                    IndexData[index++] = (i + 1) * circleDivs + 1 + j;
                }
            }
            // Uses 32-bit indices, so meshes with more than 65535 vertices can still be indexed.
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits,
                IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(IndexData);

            VertexBuffer = new VertexBuffer(ClientManager.Device,
                VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData(VertexData);
        }
    }
}
