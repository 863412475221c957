/*
 * Builds a flat rectangular grid mesh in the XY plane at Z = 0, from min to max, cut into
 * xDivisions by yDivisions cells, and uploads it to GPU vertex and index buffers on
 * ClientManager.Device. Vertices are laid out column by column, so the vertex at column i and row
 * j sits at i * (yDivisions + 1) + j. Every vertex faces Vector3.Backward. U runs 0 to 1 along X
 * and V runs 1 down to 0 along Y, so the top of the texture lands at max.Y.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
    public class PlanePrimitive : Primitive3D
    {
        public Vector2 Min;
        public Vector2 Max;
        public float XDivisions;
        public float YDivisions;

        public PlanePrimitive(Vector2 min, Vector2 max, int xDivisions, int yDivisions)
        {
            // Each axis has one more vertex line than cells: 2 by 3 divisions give 3 * 4 = 12
            // vertices.
            int planesX = xDivisions + 1;
            int planesY = yDivisions + 1;
            VertexCount = planesX * planesY;
            VertexData = new VertexPositionNormalTexture[VertexCount];
            float currX = min.X;
            float dX = (max.X - min.X) / xDivisions;
            float normDX = (1.0f / xDivisions);
            float currU = 0;
            float currY = min.Y;
            float dY = (max.Y - min.Y) / yDivisions;
            float normDV = -1.0f / yDivisions;
            float currV = 1;
            int currIndex;

            for (int i = 0; i <= xDivisions; ++i)
            {
                currY = min.Y;
                currV = 1;
                currIndex = i * planesY;
                for (int j = 0; j <= yDivisions; ++j)
                {
                    int vertIndex = currIndex + j;
                    VertexData[vertIndex].Position.X = currX;
                    VertexData[vertIndex].Position.Y = currY;
                    VertexData[vertIndex].Position.Z = 0;
                    VertexData[vertIndex].Normal = Vector3.Backward;
                    VertexData[vertIndex].TextureCoordinate.X = currU;
                    VertexData[vertIndex].TextureCoordinate.Y = currV;
                    currY += dY; currV += normDV;
                }
                currX += dX; currU += normDX;
            }

            // Each cell is split into two triangles, so 2 by 3 divisions give 12 triangles and 36
            // indices.
            TriCount = xDivisions * yDivisions * 2;
            IndexData = new int[TriCount * 3];
            int index = 0;

            for (int i = 0; i < xDivisions; ++i)
            {
                currIndex = i * planesY;
                int j;
                for (j = 0; j < yDivisions; ++j)
                {
                    // yDivisions + 1 is the next column's vertex at the same row, and yDivisions +
                    // 2 is that column's next row. With 1 by 1 divisions the corners are 0
                    // (minX,minY), 1 (minX,maxY), 2 (maxX,minY) and 3 (maxX,maxY), which gives
                    // triangles 0,1,3 and 0,3,2.
                    IndexData[index++] = currIndex + j + 0;
                    IndexData[index++] = currIndex + j + 1;
                    IndexData[index++] = currIndex + j + yDivisions + 2;
                    IndexData[index++] = currIndex + j + 0;
                    IndexData[index++] = currIndex + j + yDivisions + 2;
                    IndexData[index++] = currIndex + j + yDivisions + 1;
                }
            }
            VertexBuffer = new VertexBuffer(ClientManager.Device, VertexPositionNormalTexture.VertexDeclaration, VertexCount, BufferUsage.WriteOnly);
            VertexBuffer.SetData<VertexPositionNormalTexture>(VertexData);
            // Indices are stored as 32-bit values, so vertex counts above 65535 still index
            // correctly.
            IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
            IndexBuffer.SetData<int>(IndexData);
        }
    }
}
