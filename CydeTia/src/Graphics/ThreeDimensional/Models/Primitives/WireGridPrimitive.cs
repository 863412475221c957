using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    /// <summary>
    /// A primitive object representing a wireframe plane which can be created manually.
    /// </summary>
    public class WireGridPrimitive : Primitive3D
    {
        public Vector2 Min;
        public Vector2 Max;
        public int Divisions;

        /// <summary>
        /// Constructs a new wireframe plane primitive, with specified min, max, and divsions.
        /// </summary>
        /// <param name="min">The minimum point of our grid bounding box.</param>
        /// <param name="max">The maximum point of our grid bounding box.</param>
        /// <param name="divisions">How many times to space out the max-min interval.</param>
        public WireGridPrimitive(Vector2 min, Vector2 max, int divisions)
        {
            // The grid has (divisions + 1) vertices per side, for example 4 divisions give 25
            // vertices.
            int vertsPerRow = divisions + 1;
            int rows = divisions + 1;
            VertexCount = vertsPerRow * rows;

            // Create the VertexData array
            VertexData = new VertexPositionNormalTexture[VertexCount];

            // Setup temp meta-data
            float x = min.X;
            float xInc = (max.X - min.X) / divisions;
            // Texture V runs from 1 down to 0 along the Y axis, so the top of the texture lands at
            // min.Y.
            float xTexInc = 1.0f / (float)(divisions);

            float y = 0;
            float yInc = (max.Y - min.Y) / divisions;
            float yTexInc = -1.0f / (float)(divisions);

            float xTex = 0;
            float yTex = 1;

            // Fill the TLDR outer border interval
            int i, j, VertLoc;
            for (i = 0; i <= divisions; ++i) // Rows                
            {
                y = min.Y;
                yTex = 1.0f;
                // Rows and columns have the same count, so multiplying by rows gives the same
                // offset as multiplying by the row length.
                VertLoc = i * rows;
                for (j = 0; j <= divisions; ++j) // Columns
                {
                    int curVert = VertLoc + j;

                    VertexData[curVert].Position.X = x;
                    VertexData[curVert].Position.Y = y;
                    VertexData[curVert].Position.Z = 0;

                    VertexData[curVert].Normal = Vector3.Backward;
                    VertexData[curVert].TextureCoordinate.X = xTex;
                    VertexData[curVert].TextureCoordinate.Y = yTex;

                    y += yInc;
                    yTex += yTexInc;
                }
                x += xInc;
                xTex += xTexInc;
            }

            // Each grid line segment is one degenerate triangle (a, b, a) so wireframe drawing
            // shows it as a single edge; there are (divisions + 1) × divisions segments in each
            // direction.
            TriCount = divisions * (divisions + 1) * 2;
            IndexData = new int[TriCount * 3];

            // Create a index array for a wireframe border around the border
            int IndexLoc = 0;
            int verticalRightMost = divisions + 1;
            int Cur;

            // Set indicies in an alternating manner, to ensure every triangle runs through verticies
            for (int m = 0; m <= divisions; ++m)
            {
                for (int c = 0; c < divisions; ++c)
                {
                    // First pass joins neighbouring vertices within a row, which runs along Y
                    // because the inner loop steps Y.
                    Cur = m * verticalRightMost + c;
                    IndexData[IndexLoc++] = Cur;
                    IndexData[IndexLoc++] = Cur + 1;
                    IndexData[IndexLoc++] = Cur;
                }
            }

            for (int l = 0; l <= divisions; ++l)
            {
                for (int p = 0; p < divisions; ++p)
                {
                    // Second pass joins each vertex to the one a full row later, giving the lines
                    // along X.
                    Cur = p * verticalRightMost + l;
                    IndexData[IndexLoc++] = Cur;
                    IndexData[IndexLoc++] = Cur + verticalRightMost;
                    IndexData[IndexLoc++] = Cur;
                }
            }

            // Load the array into the VertexBuffer
            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);

            // Load the array into the IndexBuffer
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);
        } // End constructor                
    }
}
