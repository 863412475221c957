/*
 * Holds spawn data for an entity whose UID is not yet known locally. The constructor reads a
 * Vector2 position and then a faction byte from NetManager.Reader, so it must be called exactly
 * where those fields come next in the packet. Update applies the data once the entity exists, or
 * gives up after 10 seconds.
 */
using Microsoft.Xna.Framework;

using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Networking
{
    public struct PendingEntitySpawn
    {
        #region Variables

        public ushort SpawnUID;
        public Vector2 SpawnPosition;
        public byte Faction;

        private float CreationTime;

        #endregion
        #region Constructor

        public PendingEntitySpawn(ushort uid)
        {
            SpawnUID = uid;
            SpawnPosition = NetManager.Reader.ReadVector2();
            Faction = NetManager.Reader.ReadByte();
            CreationTime = ClientManager.TotalGameTimeSeconds;
        }
        #endregion
        #region Functions

        public bool Update()
        {
            if (ClientManager.EByID.ContainsKey(SpawnUID))
            {
                ClientManager.EByID[SpawnUID].ReadSpawnPacket(SpawnPosition, Faction);
                return true;
            }
            else if (ClientManager.TotalGameTimeSeconds - CreationTime >= 10f)
                return true;

            else
                return false;
        }
        #endregion
    }
}
