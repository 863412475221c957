/*
 * A level piece that holds a traffic amount and a list of 2D directions. Once the piece spawns, or
 * once its creation packet is read, it registers a traffic emitter with the level for each
 * direction, and a flag keeps that from happening twice. The creation packet carries
 * TrafficAmount, then the direction count as a byte, then each direction as a half-precision
 * Vector2, all after the base fields; reading follows the same order.
 */
namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities {

    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Xna.Framework;
    using Graphics.ThreeDimensional.Models;
    using Items.Equip;
    using Missions;
    using Util;

    public class CityTower : LevelPiece {

        public float TrafficAmount;
        public List<Vector2> Directions;
        /// <summary>
        /// Set only after at least one direction has been registered, which blocks repeat
        /// registration from spawn and packet reads.
        /// </summary>
        protected bool AttachLogicComplete;

        public CityTower(Hull hull, params Equipment[] equipment) : base(hull, equipment) { }

        protected CityTower(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs) : base(hull, isLocal, id, defaultEquipmentIDs) {
            Directions = new List<Vector2>();
        }

        protected override void OnSpawnLogic() {
            base.OnSpawnLogic();
            AttachLogic();
        }

        protected void AttachLogic() {
            // With no directions the method returns without setting the flag, so a later call made
            // after directions arrive can still attach.
            if (AttachLogicComplete || Directions.Count == 0) {
                return;
            }
            for(int i = 0; i < Directions.Count; i++) {
                Level.AddEmittersToTrafficTower(this, Directions[i], 5000f, TrafficAmount);
            }
            AttachLogicComplete = true;
        }

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer) {
            base.WriteCreationPacketWithoutHeader(writer);
            writer.Write(TrafficAmount);
            // The count is stored in one byte, and ReadCreationPacket reads that byte back as the
            // loop bound.
            writer.Write((byte)Directions.Count);
            for (int i = 0; i < Directions.Count; i++) {
                writer.WriteAsHalfVector2(Directions[i]);
            }
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID) {
            base.ReadCreationPacket(reader, uid, clientID);
            TrafficAmount = reader.ReadSingle();
            byte c = reader.ReadByte();
            for (int i = 0; i < c; i++) {
                // Read directions are appended to Directions, which is not cleared first.
                Directions.Add(reader.ReadHalfVector2());
            }
            AttachLogic();
        }

        public override Entity Clone(BinaryReader reader) {
            // The hull ID is read as a ushort index into HullManager.Hulls. The tower is created
            // with isLocal 0 and no default equipment IDs, while CloneAsLocal passes 1.
            return new CityTower(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal() {
            return new CityTower(Hull, 1, ID, null);
        }
    }
}
