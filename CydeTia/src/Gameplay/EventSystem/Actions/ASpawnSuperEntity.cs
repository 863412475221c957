/*
 * Serves as the base for event actions that spawn one main AI ship, the super entity, plus
 * entities attached to its nodes, and then announce what was spawned. DoActionLocal shifts
 * Position by the first target's position while SpawnRelative applies, runs the subclass's
 * DoUniqueActionLocal, raises OnSpawnAction with the UIDs collected in SpawnUIDs, and restores
 * Position. Subclasses call DoCommonSuperEntityLogic before DoCommonAttachLogic, since attaching
 * uses the SuperEntity it sets. The same UID list is what the activation packet writes and reads
 * back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public abstract class ASpawnSuperEntity : EventAction
    {
        public ETargets SpawnRelative;
        public Vector2 Position;
        public float Rotation;
        public FactionType Faction;
        public float Priority;
        public string Name;

        public AIShip SuperEntity;
        /// <summary>
        /// UIDs of attached entities for the current activation; cleared at the start of
        /// DoActionLocal and filled by DoCommonAttachLogic.
        /// </summary>
        protected List<ushort> SpawnUIDs = new List<ushort>(0);

        public ASpawnSuperEntity(Vector2 position, float rotation, FactionType faction, float priority, 
            string name, bool addFactionToName = false, ETargets spawnRelative = null)
            : base()
        {
            this.SpawnRelative = spawnRelative;
            this.Position = position;
            this.Rotation = rotation;
            this.Faction = faction;
            this.Priority = priority;
            // A null name becomes empty, and with addFactionToName the faction's enum name is
            // appended, e.g. "raceTrack" becomes "raceTrackFreeLancers".
            this.Name = name != null ? name : "";
            if (addFactionToName) { this.Name += faction.ToString(); }
        }

        public sealed override void DoActionLocal()
        {
            SpawnUIDs.Clear();
            Vector2 originalPosition = Position;

            // Allows us to spawn it relative to an entity
            if (SpawnRelative != null)
            {
                SpawnRelative.GetTargets(false);

                if (SpawnRelative.TargetUIDs.Count > 0)
                {
                    // Only the first resolved target is used; with no targets, Position is used
                    // unchanged.
                    Position += ClientManager.EByID[SpawnRelative.TargetUIDs[0]].Position2D;
                }
            }

            DoUniqueActionLocal();

            SuperEntity = null;
            if (EventManager.OnSpawnAction != null) { EventManager.OnSpawnAction(Name, SpawnUIDs); }

            // Restoring the saved Position keeps the relative offset from accumulating over
            // repeated activations.
            Position = originalPosition;
        }

        protected virtual void DoUniqueActionLocal() { }

        protected void DoCommonSuperEntityLogic(AIShip superEntity, float piloting = 0f)
        {
            SuperEntity = superEntity;

            SuperEntity.Faction = FactionManager.Factions[(byte)this.Faction];
            SuperEntity.Piloting = piloting;

            // The 2D Y coordinate maps onto the simulation's Z axis.
            SuperEntity.SimulationState.Position.X = Position.X;
            SuperEntity.SimulationState.Position.Z = Position.Y;
            SuperEntity.SimulationState.Rotation = Rotation;

            ClientManager.AddEntity(SuperEntity, true, false);
            SuperEntity.Spawn(true, true, true);
            // The super entity is announced separately under Name + "Super", apart from the
            // attached UIDs.
            if (EventManager.OnSpawnAction != null) { EventManager.OnSpawnAction(Name + "Super", new List<ushort>() { SuperEntity.UID }); }
        }

        public void DoCommonAttachLogic(AIShip attachee, float piloting, float priority, string nodeName)
        {
            attachee.Piloting = piloting; 
            attachee.Faction = FactionManager.Factions[(byte)this.Faction];
            // The attached entity's priority is this action's Priority times the given factor.
            attachee.Priority = this.Priority * priority;

            SuperEntity.AttachEntity(attachee, nodeName, true);
            attachee.Spawn(true, true, true);
            SpawnUIDs.Add(attachee.UID);
        }

        public override void WriteActivationPacketWithoutHeader(System.IO.BinaryWriter writer)
        {
            // Layout is a one-byte count, so at most 255 UIDs fit, followed by each UID as a
            // 16-bit value; ReadActivationPacket reads the same order back.
            writer.Write((byte)this.SpawnUIDs.Count);
            for (int i = 0; i < this.SpawnUIDs.Count; i++)
            {
                writer.Write(this.SpawnUIDs[i]);
            }
        }

        public override void ReadActivationPacket()
        {
            this.SpawnUIDs.Clear();
            byte count = NetManager.Reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                this.SpawnUIDs.Add(NetManager.Reader.ReadUInt16());
            }

            if (EventManager.OnSpawnAction != null) { EventManager.OnSpawnAction(Name, SpawnUIDs); }
        }

        protected string CommonToString(string name)
        {
            return "[" + name + "] - SpawnRelative: " + ETargets.ToString(SpawnRelative) + ", Position: " + Position
                + ", Rotation: " + Rotation + ", Faction: " + Faction + ", Priority: " + Priority + ", Name: " + Name;
        }
    }
}
