/*
 * Holds the entity and point a laser hit. Only the entity's UID goes over the network, with 0
 * standing for no entity.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Projectiles
{
    public struct LaserHitData
    {
        #region Instance Fields
        public Entity Entity;
        public Vector2 Position;
        #endregion

        #region Constructors
        public LaserHitData(Entity hitEntity, Vector2 hitPosition)
        {
            Entity = hitEntity;
            Position = hitPosition;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A miss writes UID 0, which ReadHitPacket turns back into a null Entity. Position is not
        /// written.
        /// </summary>
        public void WriteHitPacket()
        {
            if (Entity != null)
                NetManager.Writer.Write(Entity.UID);
            else
                NetManager.Writer.Write((ushort)0);
        }
        public void ReadHitPacket()
        {
            ushort uid = NetManager.Reader.ReadUInt16();
            // A non-zero UID unknown to this client yields null, the same as a miss.
            if (uid != 0 && ClientManager.EByID.ContainsKey(uid))
                Entity = ClientManager.EByID[uid];
            else
                Entity = null;
        }
        #endregion

    }
}
