/*
 * Level piece that decorates itself from a seed, adding traffic emitters and randomly chosen
 * walls, shingles and marquees on its hull's attach nodes. Every random draw comes from one Random
 * seeded by Seed. The creation packet carries Seed, TrafficAmount and AttachChance, so a receiving
 * client rebuilds the same Random and gets the same layout. AttachLogic runs at most once, from
 * OnSpawnLogic or from ReadCreationPacket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Missions;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class CityPiece : LevelPiece
    {
        #region Variables

        public Random Rand;

        public int Seed;
        public float TrafficAmount, AttachChance;
        public string Shingle, Wall, Marqee;

        protected bool AttachLogicComplete;

        #endregion

        #region Initialization

        public CityPiece(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {}

        protected CityPiece(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs)
        {}

        #endregion

        #region Logic

        protected override void OnSpawnLogic()
        {
            base.OnSpawnLogic();
            AttachLogic();
        }

        protected void AttachLogic()
        {
            // Skipped once done or while Rand is null. On receiving clients Rand is created in
            // ReadCreationPacket, and AttachLogicComplete stops a later spawn from placing
            // everything again.
            if (AttachLogicComplete || Rand == null) { return; }

            // generate suburb logic
            var attach = Hull.EntityAttachNodes;
            // Walking the sorted keys keeps the order of Rand draws the same on every machine,
            // traffic first and then attachments, which the shared seed needs to give identical
            // results.
            var sorted = Hull.SortedAttachNodeKeys;
            var traffics = new List<EntityAttachNode>();

            // check for traffic
            foreach (var name in sorted)
            {
                // Matches names that start with car followed by a digit: car2 qualifies, while
                // cargo and a bare car do not.
                if (name.Length > 3 && name.Substring(0, 3) == "car" && Char.IsDigit(name.Substring(3, 1).ToCharArray()[0]))
                {
                    traffics.Add(attach[name]);
                }
            }

            // spawn traffic
            Level.AddTrafficEmitters(traffics, TrafficAmount, Rand);

            // draw any walls, shingles, or marqees
            foreach (var name in sorted)
            {
                var eAttach = attach[name];
                // AttachChance is compared with a draw in [0, 1): 0.25 attaches about a quarter of
                // matching nodes, 1 or more attaches all, and 0 or less attaches none.
                var chance = AttachChance;

                // Trailing numbers are trimmed, so wall1 and wall12 both reach the wall case.
                switch(name.TrimTrailingNumerals())
                {
                    case "wall":
                        // The roll uses Rand, which is also passed in to pick
                        // the look, so which walls appear is fixed by Seed.
                        if (chance > Rand.NextDouble()) { Level.AttachWall(eAttach, SimulationState.Rotation, Rand, Wall); }
                        break;

                    case "shin":
                        if (chance > Rand.NextDouble()) { Level.AttachShingle(eAttach, SimulationState.Rotation, Rand, Shingle); }
                        break;

                    case "mar":
                        if (chance > Rand.NextDouble()) { Level.AttachMarquee(eAttach, SimulationState.Rotation, Rand, Marqee); }
                        break;
                }
            }

            // mark as complete
            AttachLogicComplete = true;
        }

        // used to sync clients
        public void ForceOnSpawnLogic()
        {
            OnSpawnLogic();
        }

        #endregion

        #region Utility

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            base.WriteCreationPacketWithoutHeader(writer);
            writer.Write(Seed);
            writer.Write(TrafficAmount);
            writer.Write(AttachChance);
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID)
        {
            base.ReadCreationPacket(reader, uid, clientID);
            // Fields are read in the order WriteCreationPacketWithoutHeader writes them. Rand
            // itself is not sent; it is rebuilt from Seed before AttachLogic runs.
            Seed = reader.ReadInt32();
            TrafficAmount = reader.ReadSingle();
            AttachChance = reader.ReadSingle();
            Rand = new Random(Seed);
            AttachLogic();
        }

        #endregion

        #region Cloning

        public override Entity Clone(BinaryReader reader)
        {
            return new CityPiece(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal()
        {
            return new CityPiece(Hull, 1, ID, null);
        }

        #endregion
    }
}
