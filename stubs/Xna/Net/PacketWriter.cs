// Stands in for Microsoft.Xna.Framework.Net.PacketWriter (XNA 4.0's
// Microsoft.Xna.Framework.Net.dll, which MonoGame does not ship): a BinaryWriter over a growing
// memory buffer that also writes the XNA math types.

using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Writes a packet into memory; PacketReader reads back what it writes.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : this(0)
        {
        }

        public PacketWriter(int capacity)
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
        /// Where the next byte goes.
        /// </summary>
        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }
    }
}
