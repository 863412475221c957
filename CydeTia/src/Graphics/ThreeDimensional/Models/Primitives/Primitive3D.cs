/*
 * Base for meshes that keep their vertex and index arrays alongside the matching GPU buffers;
 * subclasses fill the fields, and the draw methods bind those buffers to ClientManager.Device.
 */
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.Models.Primitives
{
	public abstract class Primitive3D
	{
		public int[] IndexData;
		public IndexBuffer IndexBuffer;

		public VertexPositionNormalTexture[] VertexData;
		public VertexBuffer VertexBuffer;
		public int VertexCount;

		public int TriCount;
		public PrimitiveType PrimType;
		
		public void SetDeviceToDrawPrimitive()
		{
			ClientManager.Device.Indices = IndexBuffer;
			ClientManager.Device.SetVertexBuffer(VertexBuffer);
		}

		public void DrawPrimitive()
		{
			ClientManager.Device.Indices = IndexBuffer;
			ClientManager.Device.SetVertexBuffer(VertexBuffer);
			// TriCount is passed as the primitive count, so it has to agree with PrimType and the
			// index data.
			ClientManager.Device.DrawIndexedPrimitives(PrimType, 0, 0, VertexCount, 0, TriCount);
		}

		public void Dispose()
		{
			VertexBuffer.Dispose();
			VertexBuffer = null;
			IndexBuffer.Dispose();
			IndexBuffer = null;
		}
	}
}
