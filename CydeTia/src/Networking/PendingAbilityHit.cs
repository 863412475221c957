/*
 * Buffers an ability hit packet whose entity or ability is not yet known and replays it later. The
 * constructor copies packetSize bytes out of NetManager.Reader, so it must run while that reader
 * is positioned at the hit data. Update swaps the copy in for ReadHitPacket and restores the
 * original; it returns true when replayed or after 10 seconds, and false to keep waiting.
 */
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay;

namespace CydeTia.Networking
{
    public class PendingAbilityHit
    {
        public PacketReader Reader;
        public ushort EntityUID, AbilityID;
        private float CreationTime;
        public PendingAbilityHit(ushort entityUID, ushort abilityID, ushort packetSize)
        {
            EntityUID = entityUID;
            AbilityID = abilityID;

            Reader = new PacketReader(packetSize);
            for (int i = 0; i < packetSize; i++)
                Reader.BaseStream.WriteByte((byte)NetManager.Reader.BaseStream.ReadByte());
            Reader.Position = 0;

            CreationTime = ClientManager.TotalGameTimeSeconds;
        }
        public bool Update()
        {
            if (ClientManager.EByID.ContainsKey(EntityUID) && ClientManager.EByID[EntityUID].Abilities.ContainsKey(AbilityID))
            {
                Gameplay.Entities.Entity e = ClientManager.EByID[EntityUID];
                PacketReader r = NetManager.Reader;
                NetManager.Reader = Reader;
                e.Abilities[AbilityID].ReadHitPacket();
                NetManager.Reader = r;
                return true;
            }
            else if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10f)
                return true;
            return false;
        }
    }
}
