using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using System;
using System.Linq;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    /// <summary>
    /// This is the HealBuoy that the more employed characters drop. With one equipment shortcut, it uses the local logic.
    /// 
    /// The localDummy hull gets set so that Ship.InitializeWorldAndBuffs can select it correctly.
    /// 
    /// </summary>
    public class DeployHealBuoy : DeployAbility
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxPayload"></param>
        /// <param name="piloting"></param>
        public DeployHealBuoy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
                            float hullCost, byte maxPayload, float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1, 0.5f)
        {
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        private DeployHealBuoy(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
                            float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1, 0.5f)
        {
            // Spawn distance comes from the buoy hull's scale, so it must match the hull set in
            // Activate.
            SpawnRadius = HullManager.T_Vortop.Scale;
            EffectiveRadius = 0;
        }

        public override bool UniqueCanActivate()
        {
            //This must be recalculated because it uses the player's radius

            SpawnOffset = -ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * (ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);
            return base.UniqueCanActivate();
        }

        /// <summary>
        /// Local version of the drop logic
        /// </summary>
        public override void Activate()
        {
            // The shared AI_Dummy entity is rehulled each drop, so the hull must be set before
            // DeployAI equips and buffs it.
            AIShip shipToEquip = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID);
            shipToEquip.SetHull(HullManager.T_Vortop.Clone());
            DeployAI(shipToEquip, false);
            // base.Activate runs after DeployAI so LastDeployed is set before CommonActivate reads
            // it.
            base.Activate();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote clients only play effects; LastDeployed must already point at the deployed
            // buoy here.
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1f, 0, 1f, false);

            // The crosshair ring is sized to the maintenance beam radius so players can see the
            // buoy's healing reach, turning 3 degrees per second.
            float beaconRange = AbilityManager.Def_MaintenanceBeam.Radius;
            float radsPerSec = MathHelper.ToRadians(3);
            ClientManager.AddAttachedModel(LastDeployed, SimpleModelManager.CrossHair, DrawUtil.SetAlpha(DrawUtil.TargetReticleGreen, 0.25f), BlendType.Additive, 1f, LastDeployed.BoundingSphere.Radius, beaconRange, 0.5f, 1f, 0, 2f, 0f, 0f, 0f, 0f, radsPerSec, 0f, 0f, false, 0.35f);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_MediumShield, -1);
            shipToEquip.Equip(EquipmentManager.S_MaxModule, -1);
            shipToEquip.Equip(EquipmentManager.S_RegenModule,-1);
            shipToEquip.Equip(EquipmentManager.T_MaintenanceBeamDevice, -1);
            shipToEquip.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            shipToEquip.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // float.MaxValue keeps both buffs on for the buoy's whole life.
            BuffManager.F_LightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0, 0);
            BuffManager.V_HealBuoy.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0, 0);
        }


        /// <summary>
        /// This should return a float between 0 and 1 that represent how viable this ability is.
        /// A 0 means that this ability should not be used at all. 1 means it's a great idea to use it. There is no upper bound.
        /// </summary>
        /// <returns></returns>
        public override float ShouldActivateUniqueLogic(CydeTia.Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            //Basically we want to make sure to only use this when it's useful
            float val = ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 750, true, true) * 0.7f;

            // The collision call fills the hit list, which must be cleared so a later activation
            // does not act on these enemies.
            HitEnemyEntityUIDs.Clear();
            return val;
        }

        public override Ability Clone()
        {
            return new DeployHealBuoy(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, MaxActive);
        }
    }

    /// <summary>
    /// This is the basic drone for the BaseAi. With one equipment shortcut, it uses the local logic.
    /// </summary>
    public class DeployBaseDrone : DeployAbility
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxPayload"></param>
        /// <param name="piloting"></param>
        public DeployBaseDrone(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
                            float hullCost, byte maxPayload, float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1, 0.5f)
        {
            // Marked passive and not charged, since it fires from the spawn pulse rather than by
            // choice.
            IsPassiveAbility = true;
            SetsHullName = false;
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        private DeployBaseDrone(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost,
                            float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1, 0.5f)
        {
            DoActivationCostLogic = false;
            // Only clones subscribe, so only equipped copies react to spawn pulses; Dispose
            // removes the handler.
            EventManager.OnSpawnPulse += new EventManager.SpawnDelegate(OnSpawnPulse);
            SetsHullName = false;
        }

        public override void Activate()
        {
            // Picks one of five archetypes at random and uses the first hull of rank index 4 for
            // it.
            Archetype archetype = (Archetype)(byte)ClientManager.Rand.Next(5);

            Hull hull = HullManager.Hulls[(int)HullManager.HullIDsByArchetypeAndRank[archetype][4][0]];

            //assign the last ship to deploy.
            AIShip shipToEquip = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_ProceduralShip.ID);
            shipToEquip.SetHull(hull.Clone());
            DeployAI(shipToEquip, false);
            base.Activate();

            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1f);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1f, 0, 1f, false);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.AutoEquip(false, false);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
        }

        public void OnSpawnPulse(FactionType faction, ushort uid)
        {
            //This is a little a guesswork from the owner of this ability. Basically make sure 
            //the base drones spawn. If this fails, it will be fixed with a proper check later

            //Originally, I just had this ability purely associated with a custom AI that would call it manually
            //that AI wouldn't have any rings etc, but it would have this ability.
            //Unfortunately the way the server handles the AI requirement to have their own faction puts a wrench in that
            //So I needed to change the way it's setup so that the normal base AI can keep its number of rings and use
            //this instead of its DeployHealBuoyAbility
            //It is somewhat incredibly more complicated, but it's worth it IMO
            Entity owner = ClientManager.EByID[OwnerUID];
            // Fires only for the local, living owner on its own faction's pulse with uid 0, and
            // only when no drone is already deployed, so pulses never stack drones.
            if (uid == 0 && owner.IsLocal == 1 && owner.Live == 1 && faction == owner.Faction.Type && DeployedAI.Count == 0)
                TryActivate(false);
        }


        public override Ability Clone()
        {
            return new DeployBaseDrone(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, MaxActive);
        }

        public override void Dispose()
        {
            // Without unsubscribing, the event would keep this ability alive and keep deploying
            // for a removed owner.
            EventManager.OnSpawnPulse -= OnSpawnPulse;
            base.Dispose();
        }
    }

}
