using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.Lights;


using CydeTia.Gameplay.Items.Equip.Specialized;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Items.Equip;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    /// <summary>
    /// A spawning action for creating procedural enemies, that is, spawning enemy ships whose
    /// stats and weapons are derived from the common ship archetypes.  The rise in difficulty is
    /// accomplished by the number and level of the enemies as well as their reaction time, 
    /// faction relations, as well as special advantages and disadvantages.  See the AI spawning
    /// action base constructor for more ways to modify difficulties.
    /// </summary>
    public class ASpawnProceduralEntity : ASpawnAIEntity
    {
        /// <summary>
        /// The number of entities to spawn in which rank range.
        /// </summary>
        private byte BaseNumEntities;

        /// <summary>
        /// The ship types for this procedural entity spawn.  Empty immplies all.
        /// </summary>
        private Archetype[] ArchetypesToSpawn;

        /// <summary>
        /// The hulls for this procedural entity spawn.  Empty immplies all.
        /// </summary>
        private ushort[] HullsToSpawn;

        /// <summary>
        /// The minimum and maximum rank of entities to spawn.  Both zero implies custom hulls.
        /// </summary>
        private byte BaseMinRank;
        /// <summary>
        /// The current ranks are recomputed from the Base values on each activation; the Base
        /// values never change.
        /// </summary>
        private byte MinRank;
        private byte BaseMaxRank;
        private byte MaxRank;

        /// <summary>
        /// The piloting skill of the entity to spawn.  See AI.Piloting for reference.
        /// </summary>
        private float BasePiloting;

        /// <summary>
        /// The chance the entities to have sage equipment.
        /// </summary>
        private float BaseSageChance;
        public float SageChance;

        /// <summary>
        /// The chance the entities to have veteran equipment if applicable.
        /// </summary>
        private float BaseVeteranChance;
        public float VeteranChance;

        /// <summary>
        /// The scaling factors for the above properties.
        /// </summary>
        public float RankDelta;
        public float NumSpawnDelta;
        public float SageChanceDelta;
        public float VeteranChanceDelta;
        public float PilotingDelta;

        /// <summary>
        /// The number of times this procedural entity spawner has been activated.
        /// </summary>
        private ushort NumActivations;

        /// <summary>
        /// The valid auto equip check array.
        /// </summary>
        public InstanceBool<Equipment> ValidAutoEquip;

        /// <summary>
        /// For archetype defined spawning.
        /// </summary>
        public ASpawnProceduralEntity(string name, ETargets spawnRelativeTo, Vector2 spawnLocation, FactionType entityFaction, bool spawnImmediate = true, byte numLives = 1, float priority = 2, float leadershipMultiplier = 1f, float piloting = .5f, float minHostility = .5f, float maxHostility = .5f, float hostilityPower = 1f, byte numEntities = 1, float spawnRadius = 0f, float spawnRotation = 0f, byte minRank = 1, byte maxRank = 5, Entity entityType = null, params Archetype[] archetypesToSpawn)
            : base(name, spawnRelativeTo, spawnLocation, null, entityFaction, spawnImmediate, numLives, priority, leadershipMultiplier, piloting, minHostility, maxHostility, hostilityPower, numEntities, spawnRadius, spawnRotation)
        {
            // The archetype constructor leaves the sage and veteran bases and all deltas
            // at zero, so difficulty does not scale unless a clone supplies them.
            this.BaseNumEntities = numEntities;
            this.BasePiloting = piloting;
            this.MinRank = minRank;
            this.MaxRank = maxRank;
            this.BaseMinRank = minRank;
            this.BaseMaxRank = maxRank;
            this.ArchetypesToSpawn = archetypesToSpawn;
            this.HullsToSpawn = new ushort[0];
            if (entityType == null)
            {
                this.EntityID = EntityManager.AI_ProceduralShip.ID;
            }
            else
            {
                this.EntityID = entityType.ID;
            }
        }

        /// <summary>
        /// For hull defined spawing.
        /// </summary>
        public ASpawnProceduralEntity(string name, ETargets spawnRelativeTo, Vector2 spawnLocation, FactionType entityFaction, bool spawnImmediate = true, byte numLives = 1, float priority = 2, float leadershipMultiplier = 1f, float piloting = .5f, float minHostility = .5f, float maxHostility = .5f, float hostilityPower = 1f, byte numEntities = 1, float spawnRadius = 0f, float spawnRotation = 0f, Entity entityType = null, params Hull[] hullsToSpawn)
            : base(name, spawnRelativeTo, spawnLocation, null, entityFaction, spawnImmediate, numLives, priority, leadershipMultiplier, piloting, minHostility, maxHostility, hostilityPower, numEntities, spawnRadius, spawnRotation)
        {
            this.BaseNumEntities = numEntities;
            this.BasePiloting = piloting;
            // Hull spawns leave the ranks at 0, which makes GetHull choose from this hull list.
            this.HullsToSpawn = new ushort[hullsToSpawn.Length];
            for (int i = 0; i < this.HullsToSpawn.Length; i++)
            {
                this.HullsToSpawn[i] = hullsToSpawn[i].ID;
            }
            this.ArchetypesToSpawn = new Archetype[0];
            if (entityType == null)
            {
                this.EntityID = EntityManager.AI_ProceduralShip.ID;
            }
            else
            {
                this.EntityID = entityType.ID;
            }
        }

        /// <summary>
        /// Clone constructor.
        /// </summary>
        protected ASpawnProceduralEntity(string name, Vector2 spawnLocation, ETargets spawnRelativeTo, FactionType entityFaction, bool spawnImmediate, byte numLives, float priority, float leadershipMultiplier, float piloting, float minHostility, float maxHostility, float hostilityPower, byte numEntities, float spawnRadius, float spawnRotation, byte minRank, byte maxRank,
            Archetype[] archetypesToSpawn, ushort entityID, ushort[] hullsToSpawn,
            float sageChance, float veteranChance,
            float rankDelta, float numSpawnDelta, float sageChanceDelta, float veteranChanceDelta, ushort maxEntityClamp, float pilotingDelta, InstanceBool<Equipment> validAutoEquip,
            OutDelegate<float> numEntitiesLogic = null, ETargets maxEntityTarget = null)
            : base(name, spawnRelativeTo, spawnLocation, null, entityFaction, spawnImmediate, numLives, priority, leadershipMultiplier, piloting, minHostility, maxHostility, hostilityPower, numEntities, spawnRadius, spawnRotation, maxEntityClamp, numEntitiesLogic, maxEntityTarget)
        {
            this.BaseNumEntities = numEntities;
            this.MinRank = minRank;
            this.MaxRank = maxRank;
            this.BaseMinRank = minRank;
            this.BaseMaxRank = maxRank;
            this.ArchetypesToSpawn = archetypesToSpawn;
            this.HullsToSpawn = hullsToSpawn;
            this.EntityID = entityID;
            this.BaseSageChance = sageChance;
            this.SageChance = sageChance;
            this.BaseVeteranChance = veteranChance;
            this.VeteranChance = veteranChance;
            this.BasePiloting = piloting;
            this.RankDelta = rankDelta;
            this.NumSpawnDelta = numSpawnDelta;
            this.SageChanceDelta = sageChanceDelta;
            this.VeteranChanceDelta = veteranChanceDelta;
            this.PilotingDelta = pilotingDelta;
            this.ValidAutoEquip = validAutoEquip;
        }

        /// <summary>
        /// Also increment the number of procedural spawns since at the bare minimum, its local DoActionLocal is called
        /// during a mission, and thus should be properly incremented in preparation for DoSpawnLogic calls.
        /// </summary>
        public override void DoActionLocal()
        {
            //difficulty increment
            this.MinRank = (byte)Math.Min(5, this.BaseMinRank + this.NumActivations * this.RankDelta);
            // Ranks are capped at 5 but the count is not; the byte cast wraps it past 255, and
            // chances can go above 1.
            this.MaxRank = (byte)Math.Min(5, this.BaseMaxRank + this.NumActivations * this.RankDelta);
            // Example: a base of 2 and a delta of 0.5 on the third activation (NumActivations 2)
            // gives 2 + 2 * 0.5 = 3 entities.
            this.NumEntities = (byte)(this.BaseNumEntities + this.NumActivations * this.NumSpawnDelta);
            this.SageChance = this.BaseSageChance + this.NumActivations * this.SageChanceDelta;
            this.VeteranChance = this.BaseVeteranChance + this.NumActivations * this.VeteranChanceDelta;
            this.Piloting = this.BasePiloting + this.NumActivations * this.PilotingDelta;

            // Values are computed from the count before it is incremented, so the first activation
            // uses the base values unchanged.
            base.DoActionLocal();
            this.NumActivations++;
        }

        protected override Entity DoUniqueSpawnLogic()
        {
            //AI
            Entity instance = EntityManager.GetLocalEntityByID(this.EntityID);
            ((Ship)instance).SetHull(this.GetHull());

            //auto equip special handling
            InstanceBool<Equipment> autoEquipCheck = MissionManager.CurrentMission.ValidAutoEquipCheck;
            // Temporarily swaps in this spawner's equipment filter for the mission and restores
            // the previous one after equipping.
            if (ValidAutoEquip != null) { MissionManager.CurrentMission.ValidAutoEquipCheck = ValidAutoEquip; }
            // Each roll passes when the chance is greater than a uniform draw in [0, 1); a chance
            // of 0.25 passes a quarter of the time.
            instance.AutoEquip(this.SageChance > ClientManager.Rand.NextDouble(), this.VeteranChance > ClientManager.Rand.NextDouble());
            MissionManager.CurrentMission.ValidAutoEquipCheck = autoEquipCheck;

            return instance;
        }

        /// <summary>
        /// Returns a procedural hull depending on the clamps in the trigger.  Two zero clamps imply custom hulls borrowed
        /// from the current hull.
        /// </summary>
        protected Hull GetHull()
        {
            // Both ranks at zero mean custom hulls: pick one from the list, or copy the local
            // player's hull when the list is empty.
            if (this.MinRank == 0 && this.MaxRank == 0)
            {
                if (this.HullsToSpawn.Length > 0)
                {
                    return HullManager.Hulls[this.HullsToSpawn[ClientManager.Rand.Next(this.HullsToSpawn.Length)]].Clone();
                }
                else
                {
                    return HullManager.Hulls[ClientManager.LocalShip.Hull.ID].Clone();
                }
            }
            else
            {
                //enemy archetype
                Archetype archetype;
                if (this.ArchetypesToSpawn.Length == 0)
                {
                    // With no archetypes given, chooses among the first five archetype values.
                    archetype = (Archetype)ClientManager.Rand.Next(5);
                }
                else
                {
                    archetype = this.ArchetypesToSpawn[ClientManager.Rand.Next(this.ArchetypesToSpawn.Length)];
                }

                //rank selection
                byte rank = (byte)MathHelper.Clamp(ClientManager.Rand.Next(this.MinRank, this.MaxRank + 1), 1f, 5f);

                //selection of specific ship
                List<ushort> listArchtypeByRank = HullManager.HullIDsByArchetypeAndRank[archetype][rank];
                // Throws if no hull exists for this archetype and rank.
                return HullManager.Hulls[listArchtypeByRank[ClientManager.Rand.Next(listArchtypeByRank.Count)]].Clone();
            }
        }


        /// <summary>
        /// A client that joins late counts the activation here so its difficulty stays in step with
        /// the others.
        /// </summary>
        public override void FinishedOnJoinLogic()
        {
            this.NumActivations++;
        }

        /// <summary>
        /// Also read NumActivations for procedural action difficulty scaling.  This is also not taken into account
        /// for the ClientManager.GetAction switch that is responsible for many similar actions, so we do it here.
        /// </summary>
        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();

            // Remote activations also advance the count, keeping difficulty scaling the same on
            // every client.
            this.NumActivations++;
        }

        public override EventAction Clone()
        {
            return new ASpawnProceduralEntity(Name, SpawnLocation, SpawnRelativeTo, EntityFaction, SpawnImmediate, NumLives, Priority, LeadershipMultiplier, Piloting, MinHostility, MaxHostility, HostilityPower, NumEntities, SpawnRadius, SpawnRotation, MinRank, MaxRank, ArchetypesToSpawn, EntityID, HullsToSpawn, SageChance, VeteranChance, RankDelta, NumSpawnDelta, SageChanceDelta, VeteranChanceDelta, MaxEntityClamp, PilotingDelta, ValidAutoEquip, NumEntitiesLogic, MaxEntityTarget);
        }

        public override string ToString()
        {
            return this.CommonToString("ASpawnProcederulEntity");
        }
    }
}
