// Stands in for Microsoft.Xna.Framework.Net.PacketReader (XNA 4.0's
// Microsoft.Xna.Framework.Net.dll, which MonoGame does not ship): a BinaryReader over a growing
// memory buffer that also reads the XNA math types.

using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Reads a packet from memory, in the layout PacketWriter writes.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : this(0)
        {
        }

        public PacketReader(int capacity)
            : base(new MemoryStream(capacity))
        {
        }

        /// <summary>
        /// Bytes in the packet.
        /// </summary>
        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        /// <summary>
        /// Where the next byte is read from.
        /// </summary>
        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public Vector2 ReadVector2()
        {
            return new Vector2(ReadSingle(), ReadSingle());
        }
    }
}
