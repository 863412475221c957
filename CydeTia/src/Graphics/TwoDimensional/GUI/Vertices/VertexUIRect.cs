/*
 * Describes one vertex of a UI rectangle for the GPU: position and direction, texture region, four
 * sizing floats and a tint. The static declaration reads the fields as three Vector4 elements plus
 * a color at 16-byte steps, so field order must match those offsets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.GUI;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.TwoDimensional.GUI.Vertices
{
	public struct VertexUIRect : IVertexType
	{
		/// <summary>
		/// Field order is the GPU layout: Position/Direciton, then TexCoordLoc/TexCoordSize, then
		/// the four floats, then Tint.
		/// </summary>
		public Vector2 Position;
		public Vector2 Direciton;
		public Vector2 TexCoordLoc;
		public Vector2 TexCoordSize;
		public float Length;
		public float Height;
		public float ULength;
		public float UOffset;
		public Color Tint;

		public VertexUIRect(Vector2 position, Vector2 direction, Vector2 texCoordLoc, Vector2 texCoordSize, float length, float width, float uLength, float uOffset, Color tint)
		{
			this.Position = position;
			this.Direciton = direction;
			this.TexCoordLoc = texCoordLoc;
			this.TexCoordSize = texCoordSize;
			// The width argument is stored in Height.
			this.Height = width;
			this.Length = length;
			this.ULength = uLength;
			this.UOffset = uOffset;
			this.Tint = tint;
		}

		/// <summary>
		/// Sets ULength from the rectangle's length-to-height proportion, choosing the aspect-ratio
		/// factor by whether Direciton.Y is zero; e.g. Length 2, Height 1, TexCoordSize (1,1), both
		/// other factors 1 gives ULength 2.
		/// </summary>
		public void InsureTextureProportionalUVCoordinates()
		{
			if (Direciton.Y == 0)
			{
				ULength = (Length * TexCoordSize.Y * UIManager.InverseTextureRatio) / (Height * ClientManager.InverseAspectRatio * TexCoordSize.X);
			}
			else
			{
				ULength = (Length * TexCoordSize.Y * UIManager.InverseTextureRatio) / (Height * ClientManager.AspectRatio * TexCoordSize.X);
			}
		}

		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
			new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.Position, 1),
			new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.Position, 2),
			new VertexElement(48, VertexElementFormat.Color, VertexElementUsage.Color, 0));
		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

	}
}
