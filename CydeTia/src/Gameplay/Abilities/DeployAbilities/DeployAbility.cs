/*
 * Spawns allied AI ships for an owning entity, caps how many stay alive and keeps other clients'
 * lists of them in step. DeployAI copies or takes a ship, places it at the owner plus SpawnOffset,
 * runs the subclass hooks for equipment, buffs and naming, then records it in DeployedAI and
 * RecentlyDeployedUIDs. At the cap, a uselessness score built from distance, hull ratio and
 * battle-hardened buffs picks the ship to kill. UniqueCanActivate uses the same score to refuse
 * activation when every ship scores at or below a cutoff. RecentlyDeployedUIDs travels in the
 * activation packet, and death and removal events prune DeployedAI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    /// <summary>
    /// A subset of abilities focusing on spawning and maintaining allied ship entities.
    /// Any ability that spawns ally ships should derive from here.
    /// </summary>
    public abstract class DeployAbility : Ability
    {

        /// <summary>
        /// Scales the sum of an entity's bounding radius and SpawnRadius in the obstruction check
        /// of UniqueCanActivate.
        /// </summary>
        public const float ProximityNoDropRadiusMultiplier = 2f;

        /// <summary>
        /// Piloting, Priority and Hostility are copied onto each ship in DeployAI.
        /// </summary>
        public float Piloting;
        public float Priority;
        public float Hostility;
        public List<Entity> DeployedAI;
        /// <summary>
        /// Base cap on live deployments; GetMaxDeployCount lets an event handler replace it.
        /// </summary>
        public byte MaxActive;
        /// <summary>
        /// UIDs spawned by the current activation. It is cleared before activating, written by
        /// WriteUniqueActivationData and refilled by ReadActivationPacket.
        /// </summary>
        protected List<ushort> RecentlyDeployedUIDs;
        public bool ForceLocalControl;
        /// <summary>
        /// Offset in the 2D plane; DeployAI adds its Y component to the world Z coordinate.
        /// </summary>
        protected Vector2 SpawnOffset = Vector2.Zero;

        /// <summary>
        /// Radius of the partition search around the spawn point, also added to each nearby
        /// entity's bounding radius.
        /// </summary>
        public float SpawnRadius = 20f; //In Units
        public bool CheckForEntityCollision = true;
        protected bool SetsHullName = true;
        /// <summary>
        /// A quarter of this is the distance used to build the priority protection cutoff.
        /// </summary>
        public float EffectiveRadius = 750f; //In units

        public DeployAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, byte maxActive, float priority = 1f, float hostility = .5f) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Piloting = piloting;
            Priority = priority;
            Hostility = hostility;
            MaxActive = maxActive;

            IsDeployAbility = true;
            DeployedAI = new List<Entity>();
            RecentlyDeployedUIDs = new List<ushort>();
        }

        /// <summary>
        /// Subclass Clone methods build copies through this overload. It subscribes the death and
        /// removal handlers that Dispose unsubscribes.
        /// </summary>
        protected DeployAbility(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive, float priority = 1f, float hostility = .5f) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            DeployedAI = new List<Entity>();
            RecentlyDeployedUIDs = new List<ushort>();
            Piloting = piloting;
            Priority = priority;
            Hostility = hostility;
            MaxActive = maxActive;

            EventManager.OnDeath += OnEntityDeath;
            EventManager.OnEntityRemoved += OnEntityRemove;
        }

        /// <summary>
        /// At the cap, one existing ship is killed first so the new one fits. With cloneAI false
        /// the passed ship itself is deployed, which suits callers that build a fresh ship.
        /// </summary>
        protected virtual void DeployAI(AIShip ai, bool cloneAI = true)
        {
            if (DeployedAI.Count == GetMaxDeployCount())
            {
                KillMostUselessDeployable();
            }

            Entity thisEntity = ClientManager.EByID[OwnerUID];

            if (cloneAI)
                ai = (AIShip)ai.CloneAsLocal();

            ai.Faction = thisEntity.Faction;
            ai.Piloting = Piloting;
            ai.Priority = Priority;
            ai.Hostility = Hostility;

            // World X and Z take the 2D offset's X and Y, and Position2D is then copied from the
            // simulation state so both positions agree.
            ai.SimulationState.Position.X = thisEntity.SimulationState.Position.X + SpawnOffset.X;
            ai.SimulationState.Position.Z = thisEntity.SimulationState.Position.Z + SpawnOffset.Y;
            ai.SimulationState.Rotation = thisEntity.SimulationState.Rotation;
            ai.SimulationState.Velocity = thisEntity.SimulationState.Velocity;
            ai.Position2D.X = ai.SimulationState.Position.X;
            ai.Position2D.Y = ai.SimulationState.Position.Z;

            // Equipment is applied before the ship is added and spawned; buffs and naming are
            // applied after Spawn.
            DoEquipingLogic(ai);
            ClientManager.EByID[OwnerUID].AddActiveEntity(ai, true, ForceLocalControl);
            ai.Spawn(true);
            DoBuffLogic(ai);
            SetHullName(ai);

            // Appending keeps the newest ship last, which LastDeployed relies on.
            DeployedAI.Add(ai);
            RecentlyDeployedUIDs.Add(ai.UID);
        }

        protected virtual int GetMaxDeployCount()
        {
            int count = MaxActive;

            // The handler's return value replaces the count; with several handlers subscribed, C#
            // returns only the last one's value.
            if (EventManager.OnGetMaxDeploy != null)
                count = EventManager.OnGetMaxDeploy(OwnerUID, ref count);

            return count;
        }

        /// <summary>
        /// Kills the ship with the highest uselessness score. The strict comparison keeps the
        /// earlier index on ties, and starting at float.MinValue makes index 0 the fallback.
        /// </summary>
        protected virtual void KillMostUselessDeployable()
        {
            Entity ownerEntity = ClientManager.EByID[OwnerUID];

            Entity compared;
            float mostUselessValue = float.MinValue;
            float usefulness;
            int mostUselessIndex = 0;
            Vector2 differenceVector = new Vector2();

            for (int i = 0; i < DeployedAI.Count; i++)
            {
                compared = DeployedAI[i];

                differenceVector.X = ownerEntity.Position2D.X - compared.Position2D.X;
                differenceVector.Y = ownerEntity.Position2D.Y - compared.Position2D.Y;

                usefulness = GetDeployableUselessness((float)Math.Sqrt(differenceVector.X * differenceVector.X + differenceVector.Y * differenceVector.Y),
                    compared.HPRatio, compared.GetNumberOfBuffsByID(BuffManager.S_BHD1.ID) + compared.GetNumberOfBuffsByID(BuffManager.S_BHD2.ID) + compared.GetNumberOfBuffsByID(BuffManager.S_BHD3.ID));

                if (usefulness > mostUselessValue)
                {
                    mostUselessValue = usefulness;
                    mostUselessIndex = i;
                }
            }

            // Records the owner as last hitter of the ship it kills.
            DeployedAI[mostUselessIndex].LastHitterUID = OwnerUID;
            DeployedAI[mostUselessIndex].Kill(true);
        }

        /// <summary>
        /// Larger means more expendable. The last factor falls as battle-hardened buffs rise: 0
        /// buffs gives 4^1.3333 ≈ 6.35, 2 gives about 2.52, 3 gives 1. Distance scales the result
        /// linearly.
        /// </summary>
        protected virtual float GetDeployableUselessness(float distance, float hpRatio, int battleHardened)
        {
            return distance * (GlobalCooldownLong - hpRatio) * (float)Math.Pow(4 - battleHardened, 1.3333f);
        }

        /// <summary>
        /// Overridable naming step; here it only sets the entity name when SetsHullName is true.
        /// </summary>
        protected virtual void SetHullName(Entity entity)
        {
            if (SetsHullName)
                entity.Name = Name;
        }

        /// <summary>
        /// Hook with no default behaviour; ForkedPath overrides it to copy the owner's equipment.
        /// </summary>
        protected virtual void DoEquipingLogic(AIShip shipToEquip)
        { }

        /// <summary>
        /// Hook with no default behaviour; called in DeployAI locally and in ReadActivationPacket
        /// remotely.
        /// </summary>
        protected virtual void DoBuffLogic(Entity shipToBuff)
        { }

        /// <summary>
        /// Equips the exact duplicate of the owner's equipment to the deployed ai
        /// </summary>
        /// <param name="shipToEquip"></param>
        protected void EquipWithOwnerEquipment(AIShip shipToEquip)
        {
            // The cast requires the owner to be a Ship. Every equipped ID on every equip node is
            // looked up in EquipmentManager and equipped on the new ship.
            CydeTia.Gameplay.Entities.Ships.Ship ownerShip = (CydeTia.Gameplay.Entities.Ships.Ship)ClientManager.EByID[OwnerUID];
            int eLen = ownerShip.Hull.EquipNodes.Length;

            for (int i = 0; i < eLen; i++)
            {
                int equipmentCount = ownerShip.Hull.EquipNodes[i].EquippedObjectIDs.Count;

                for (int j = 0; j < equipmentCount; j++)
                {
                    shipToEquip.Equip(EquipmentManager.EquipmentByID[ownerShip.Hull.EquipNodes[i].EquippedObjectIDs[j]], -1);
                }
            }
        }

        /// <summary>
        /// Shared by both event handlers; subclasses can override to react when a deployed ship
        /// leaves.
        /// </summary>
        protected virtual void RemoveDeadDeployedAI(Entity e)
        {
            DeployedAI.Remove(e);
        }

        #region Interface
        public override void TryActivate(bool forceActivation = false)
        {
            // Clears the previous activation's UIDs before the base activation flow runs.
            RecentlyDeployedUIDs.Clear();
            base.TryActivate(forceActivation);
        }

        /// <summary>
        /// Refuses activation when the ship list is full and no ship is expendable enough, or when
        /// a friendly owned entity blocks the spawn point.
        /// </summary>
        public override bool UniqueCanActivate()
        {
            Entity ownerEntity = ClientManager.EByID[OwnerUID];

            //Priority protection
            if (DeployedAI.Count == GetMaxDeployCount())
            {
                // Cutoff for a ship at a quarter of EffectiveRadius with full hull and no buffs,
                // times 1.5. With the default 750 that distance is 187.5.
                float uselessnessCutoff = GetDeployableUselessness(EffectiveRadius * .25f, 1f, 0) * 1.5f;
                bool anyMoreUseful = true;
                Entity compared;
                Vector2 differenceVector = new Vector2();

                for (int i = 0; i < DeployedAI.Count; i++)
                {
                    compared = DeployedAI[i];

                    differenceVector.X = ownerEntity.Position2D.X - compared.Position2D.X;
                    differenceVector.Y = ownerEntity.Position2D.Y - compared.Position2D.Y;

                    if (GetDeployableUselessness((float)Math.Sqrt(differenceVector.X * differenceVector.X + differenceVector.Y * differenceVector.Y), compared.HPRatio,
                        compared.GetNumberOfBuffsByID(BuffManager.S_BHD1.ID) + compared.GetNumberOfBuffsByID(BuffManager.S_BHD2.ID) + compared.GetNumberOfBuffsByID(BuffManager.S_BHD3.ID)) > uselessnessCutoff)
                    {
                        anyMoreUseful = true;
                        break;
                    }
                    else
                        anyMoreUseful = false;
                }

                // With an empty list the loop never runs, anyMoreUseful stays true and the check
                // passes.
                if (anyMoreUseful == false)
                {
                    if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityDeploymentPriorityProtection);
                    return false;
                }
            }

            if (CheckForEntityCollision)
            {
                Vector2 spawnPosition = ownerEntity.Position2D + SpawnOffset;

                Vector2 differenceVector = new Vector2();

                ClientManager.EntityByPartition.Filter(spawnPosition, SpawnRadius);

                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                {
                    Entity other = ClientManager.EntityByPartition.FilteredResult[i];

                    // Only owned, unattached, non-enemy entities other than the owner can block
                    // the spawn.
                    if (other.UID != ownerEntity.UID && other.UIDofOwner != 0 && !other.IsAttached && !ownerEntity.EntityIsEnemySmart(other))
                    {
                        differenceVector.X = other.Position2D.X - spawnPosition.X;
                        differenceVector.Y = other.Position2D.Y - spawnPosition.Y;

                        // Compared as squares to avoid a square root. Example: bounding radius 30
                        // and SpawnRadius 20 give (30+20)*2 = 100, so any entity within 100 units,
                        // a squared distance of 10000, blocks.
                        float distanceLimit = (other.BoundingSphere.Radius + SpawnRadius) * ProximityNoDropRadiusMultiplier;
                        distanceLimit *= distanceLimit;

                        float distanceSquared = differenceVector.X * differenceVector.X + differenceVector.Y * differenceVector.Y;

                        if (distanceSquared <= distanceLimit)
                        {
                            if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityDeploymentObstructed);
                            return false;
                        }
                    }
                }
            }

            // Starts this activation with an empty list so only its own spawns are sent.
            RecentlyDeployedUIDs.Clear();
            return true;
        }

        /// <summary>
        /// Packet format is one count byte, then one UInt16 per UID; ReadActivationPacket reads the
        /// same order.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            NetManager.Writer.Write((byte)RecentlyDeployedUIDs.Count);
            for (int i = 0; i < RecentlyDeployedUIDs.Count; i++)
            {
                NetManager.Writer.Write(RecentlyDeployedUIDs[i]);
            }
        }

        /// <summary>
        /// Registers the received entities in DeployedAI and runs the buff and naming hooks on
        /// each, mirroring the steps DeployAI performs locally.
        /// </summary>
        public override void ReadActivationPacket()
        {
            RecentlyDeployedUIDs.Clear();
            byte count = NetManager.Reader.ReadByte();

            for (int i = 0; i < count; i++)
            {
                RecentlyDeployedUIDs.Add(NetManager.Reader.ReadUInt16());
                DeployedAI.Add(ClientManager.EByID[RecentlyDeployedUIDs[i]]);
            }

            for (int i = 0; i < RecentlyDeployedUIDs.Count; i++)
            {
                DoBuffLogic(ClientManager.EByID[RecentlyDeployedUIDs[i]]);
                SetHullName(ClientManager.EByID[RecentlyDeployedUIDs[i]]);
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool OnEntityDeath(Entity dead, Entity killer)
        {
            if (DeployedAI.Contains(dead))
                RemoveDeadDeployedAI(dead);

            return false;
        }

        /// <summary>
        /// The entity is looked up by UID before the membership check.
        /// </summary>
        public void OnEntityRemove(ushort uid)
        {
            Entity removedEntity = ClientManager.EByID[uid];
            if (DeployedAI.Contains(removedEntity))
                RemoveDeadDeployedAI(removedEntity);
        }
        #endregion

        /// <summary>
        /// Returns null if there are no last deploys
        /// </summary>
        public Entity LastDeployed
        {
            // Newest deployment, since DeployAI appends to the end.
            get
            {
                if (DeployedAI.Count > 0)
                    return DeployedAI[DeployedAI.Count - 1];
                else
                    return null;
            }
        }
        /// <summary>
        /// Becomes negative if the cap drops below the number of live ships.
        /// </summary>
        public int DeploysLeft { get { return GetMaxDeployCount() - DeployedAI.Count; } }

        /// <summary>
        /// Assigns the original's list references, so both abilities share the same lists
        /// afterwards.
        /// </summary>
        public override void SpecialCaseTransferLogic(Ability originalAbility, Entity newOwner)
        {
            DeployAbility downcasted = originalAbility as DeployAbility;

            RecentlyDeployedUIDs = downcasted.RecentlyDeployedUIDs;
            DeployedAI = downcasted.DeployedAI;
        }

        /// <summary>
        /// Unsubscribes the handlers the protected constructor added.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            EventManager.OnDeath -= OnEntityDeath;
            EventManager.OnEntityRemoved -= OnEntityRemove;
        }
    }
}
