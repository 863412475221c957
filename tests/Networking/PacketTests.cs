using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using Xunit;

namespace CydeTia.Tests.Networking
{
    public class PacketTests
    {
        [Fact]
        public void WhatTheWriterWritesTheReaderReadsBack()
        {
            // A packet type, a host flag, a UID and a boundary's time and vectors, as NetManager
            // and DynamicBoundary write them.
            PacketWriter writer = new PacketWriter();
            writer.Write((byte)7);
            writer.Write(true);
            writer.Write((ushort)513);
            writer.Write(12.5f);
            writer.Write(new Vector2(3f, -4f));
            writer.Write("Pilot");

            // Moved byte by byte into a reader of the packet's size, as PendingUpdate does.
            PacketReader reader = new PacketReader(writer.Length);
            writer.Position = 0;
            for (int i = 0; i < writer.Length; i++)
            {
                reader.BaseStream.WriteByte((byte)writer.BaseStream.ReadByte());
            }
            reader.Position = 0;

            Assert.Equal(7, reader.ReadByte());
            Assert.True(reader.ReadBoolean());
            Assert.Equal(513, reader.ReadUInt16());
            Assert.Equal(12.5f, reader.ReadSingle());
            Assert.Equal(new Vector2(3f, -4f), reader.ReadVector2());
            Assert.Equal("Pilot", reader.ReadString());
            Assert.Equal(reader.Length, reader.Position);
        }
    }
}
