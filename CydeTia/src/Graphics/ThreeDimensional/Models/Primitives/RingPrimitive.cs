/*
 * Builds a torus mesh around the Y axis in the constructor and uploads it to GPU vertex and index
 * buffers. Vertices form a (circleDivs + 1) by (tubeDivs + 1) grid in which the last row and
 * column repeat the first at angle 2π, so texture coordinates reach 1 at the seam. The index loop
 * then stitches each grid cell into two triangles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using CydeTia.Gameplay;
using Microsoft.Xna.Framework.Content;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public class RingPrimitive : Primitive3D
    {
        // Fields
        public float CircleRadius;
        public float TubeRadius;
        public int CircleDivs;
        public int TubeDivs;

        public RingPrimitive(float circleRadius, float tubeRadius, int circleDivs, int tubeDivs)
        {
            CircleRadius = circleRadius;
            TubeRadius = tubeRadius;
            CircleDivs = circleDivs;
            TubeDivs = tubeDivs;

            float circleR = circleRadius;
            float tubeR = tubeRadius;

            int stacks = circleDivs;
            int sliceStacks = circleDivs + 1;
            int slices = tubeDivs;
            int sliceSlices = tubeDivs + 1;

            // Example: circleDivs 4 and tubeDivs 3 give 5 × 4 = 20 vertices and 4 × 3 × 2 = 24
            // triangles.
            VertexCount = (sliceStacks) * (sliceSlices);
            VertexData = new VertexPositionNormalTexture[VertexCount];

            float stacksAngle = 0;
            float stacksStep = MathHelper.TwoPi / stacks;
            float sliceAngle = 0;
            float sliceStep = MathHelper.TwoPi / slices;
            Vector3 stacksCircleVector;
            Vector3 sliceCircleVector = Vector3.UnitY;
            Vector3 sliceCircleOffsetVector;

            int vertIndex = 0;

            for (int stackIndex = 0; stackIndex <= stacks; stackIndex++)
            {
                // This is the unit direction from the ring's centre in the XZ plane, and scaled by
                // CircleRadius it gives the centre of the tube's cross-section.
                stacksCircleVector = new Vector3((float)Math.Cos((double)stacksAngle), 0.0f, (float)Math.Sin((double)stacksAngle));
                sliceCircleOffsetVector = stacksCircleVector * circleR;
                sliceAngle = 0;

                for (int sliceIndex = 0; sliceIndex <= slices; sliceIndex++)
                {
                    // The normal mixes that outward direction with +Y, so each slice traces a
                    // circle in a plane containing the Y axis. The position pushes the tube centre
                    // out along the normal by TubeRadius; at sliceAngle 0, for example, the vertex
                    // lies CircleRadius + TubeRadius from the axis.
                    VertexData[vertIndex].Normal = (float)Math.Cos((double)sliceAngle) * stacksCircleVector + (float)Math.Sin((double)sliceAngle) * sliceCircleVector;
                    VertexData[vertIndex].Position = sliceCircleOffsetVector + VertexData[vertIndex].Normal * tubeR;
                    // u runs around the ring and v around the tube, and both reach 1 on the
                    // repeated last row and column.
                    VertexData[vertIndex].TextureCoordinate = new Vector2((stacksAngle / MathHelper.TwoPi), (sliceAngle / MathHelper.TwoPi));
                    sliceAngle += sliceStep;
                    vertIndex++;
                }

                stacksAngle += stacksStep;
            }

            //create triangle information
            TriCount = CircleDivs * TubeDivs * 2;
            IndexData = new int[TriCount * 3];

            int counter = 0;

            for (int circleIndex = 0; circleIndex < CircleDivs; circleIndex++)
            {
                for (int tubeIndex = 0; tubeIndex < TubeDivs; tubeIndex++)
                {

                    // The row stride is sliceSlices (tubeDivs + 1) rather than TubeDivs because of
                    // the extra seam column. Example with tubeDivs 3, which gives a stride of 4:
                    // cell (0,0) becomes triangles 0,4,1 and 1,4,5.
                    IndexData[counter++] = ((circleIndex) * sliceSlices) + tubeIndex;
                    IndexData[counter++] = ((circleIndex) * sliceSlices) + sliceSlices + tubeIndex;
                    IndexData[counter++] = ((circleIndex) * sliceSlices) + tubeIndex + 1;

                    IndexData[counter++] = ((circleIndex) * sliceSlices) + tubeIndex + 1;
                    IndexData[counter++] = ((circleIndex) * sliceSlices) + sliceSlices + tubeIndex;
                    IndexData[counter++] = ((circleIndex) * sliceSlices) + sliceSlices + tubeIndex + 1;


                }
            }

            // ClientManager.Device must exist before any RingPrimitive is built. 32-bit indices
            // allow vertex counts above 65,535.
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData(IndexData);

            //create vertex buffer
            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData(VertexData);
        }
    }
}
