/*
 * Builds a mesh of four rows of vertices that share X positions running from 1 to -1, each row at
 * its own Y and Z. It joins each pair of neighbouring rows with a band of triangles and uploads
 * both arrays to GPU buffers on ClientManager.Device. Texture X is 1 on the two middle rows and 0
 * on the outer ones, so it ramps up across the first band and down across the last.
 */
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
	public class CircleSector : Primitive3D
	{
		public CircleSector(int numDivisions, float fadeLineInnerRadiusRatio, float fadeLineOuterRadiusRatio, float minNRadiusRatio)
		{
			// There is one more column than divisions: 360 divisions give 361 columns, 1444
			// vertices and 2160 triangles (three bands of 360 quads, two triangles each).
			int numSides = numDivisions + 1;
			VertexData = new VertexPositionNormalTexture[numSides * 4];
			VertexCount = VertexData.Length;
			TriCount = numDivisions * 6;
			// This steps X from 1 to -1 over numDivisions steps; each row loop resets xBase so all
			// four rows line up column for column.
			float xIncr = (float)-2 / numDivisions;
			float xBase = 1;
			int vertIndex = 0;
			// min N
			for (int i = 0; i < numSides; i++)
			{
				VertexData[vertIndex].Position.X = xBase;
				VertexData[vertIndex].Position.Y = 0;
				VertexData[vertIndex].Position.Z = minNRadiusRatio;
				VertexData[vertIndex].TextureCoordinate.X = 0;
				xBase += xIncr;
				vertIndex++;
			}
			// fade line inner
			xBase = 1;
			for (int i = 0; i < numSides; i++)
			{
				VertexData[vertIndex].Position.X = xBase;
				VertexData[vertIndex].Position.Y = fadeLineInnerRadiusRatio;
				VertexData[vertIndex].Position.Z = fadeLineInnerRadiusRatio + minNRadiusRatio;
				VertexData[vertIndex].TextureCoordinate.X = 1;
				xBase += xIncr;
				vertIndex++;
			}
			// fade line outer
			xBase = 1;
			for (int i = 0; i < numSides; i++)
			{
				VertexData[vertIndex].Position.X = xBase;
				VertexData[vertIndex].Position.Y = fadeLineOuterRadiusRatio;
				VertexData[vertIndex].Position.Z = fadeLineOuterRadiusRatio;
				VertexData[vertIndex].TextureCoordinate.X = 1;
				xBase += xIncr;
				vertIndex++;
			}
			// max N
			xBase = 1;
			for (int i = 0; i < numSides; i++)
			{
				VertexData[vertIndex].Position.X = xBase;
				VertexData[vertIndex].Position.Y = 1;
				VertexData[vertIndex].Position.Z = 1;
				VertexData[vertIndex].TextureCoordinate.X = 0;
				xBase += xIncr;
				vertIndex++;
			}
			IndexData = new int[TriCount * 3];

			vertIndex = 0;
			// Vertex index is row * numSides + column, and vertIndex is reused as the index
			// cursor. Each quad is split along the diagonal from (row up, column i) to (row up+1,
			// column i+1).
			for (int up = 0; up < 3; up++)
			{
				for (int i = 0; i < numDivisions; i++)
				{
					IndexData[vertIndex++] = (up + 0) * numSides + i;
					IndexData[vertIndex++] = (up + 1) * numSides + i;
					IndexData[vertIndex++] = (up + 1) * numSides + i + 1;

					IndexData[vertIndex++] = (up + 0) * numSides + i;
					IndexData[vertIndex++] = (up + 1) * numSides + i + 1;
					IndexData[vertIndex++] = (up + 0) * numSides + i + 1;
				}
			}
			IndexBuffer = new IndexBuffer(ClientManager.Device, IndexElementSize.ThirtyTwoBits, IndexData.Length, BufferUsage.WriteOnly);
			IndexBuffer.SetData(IndexData);

			VertexBuffer = new VertexBuffer(ClientManager.Device,
				VertexPositionNormalTexture.VertexDeclaration, VertexData.Length, BufferUsage.WriteOnly);
			VertexBuffer.SetData(VertexData);
		}
	}
}
