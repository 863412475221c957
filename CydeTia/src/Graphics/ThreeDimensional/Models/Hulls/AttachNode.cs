/*
 * Reads one hull attach node from compiled content field by field, in a fixed order that must
 * match how the data was written.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace CydeTia.Graphics.ThreeDimensional.Models.Hulls
{
	public class AttachNode
	{
		public Vector3 Position;
		public float Rotation;
		public float Radius;
		public string Name;
		public float OffsetMultiplier;
		public float SpawnRadiusMultiplier;
		public bool DrawDepth;
		public Dictionary<string, string> Data;

		public AttachNode(ContentReader input)
		{
			Position = input.ReadVector3();
			Rotation = input.ReadSingle();
			Radius = input.ReadSingle();
			Name = input.ReadString();
			OffsetMultiplier = input.ReadSingle();
			SpawnRadiusMultiplier = input.ReadSingle();
			DrawDepth = input.ReadBoolean();
			Data = new Dictionary<string, string>();

			// The count is one byte, so there are at most 255 entries; Dictionary.Add throws on a
			// repeated key.
			byte count = input.ReadByte();

			for (int i = 0; i < count; i++)
			{
				Data.Add(input.ReadString(), input.ReadString());
			}
		}
	}
}
