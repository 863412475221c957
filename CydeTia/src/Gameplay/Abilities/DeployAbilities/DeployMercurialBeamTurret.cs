/*
 * Spawns one turret AI behind the owner and scores when an AI should use this ability. The
 * activation check sets the spawn offset first, so the base obstruction and priority checks test
 * the spot where Activate will spawn. Activate builds the turret, gives it a dual-turret hull,
 * runs it through DeployAI without cloning, and then plays a sound and a particle burst at the
 * newest deployable. Remote clients only replay those effects. Clone goes through the private
 * constructor, which takes its spawn and effective radii from the hull scale and the beam length.
 */
using System;
using System.Linq;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Buffs;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class DeployMercurialBeamTurret : DeployAbility
    {
        public DeployMercurialBeamTurret(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, byte maxActive) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1f, .5f)
        { }

        private DeployMercurialBeamTurret(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1f, .5f)
        {
            // Set only in the clone constructor; the public constructor keeps the base defaults.
            SpawnRadius = HullManager.T_Dual.Scale;
            // Beam length becomes EffectiveRadius, so the base priority-protection cutoff is the
            // uselessness at a quarter of beam range, with full HP and no stacks, times 1.5.
            EffectiveRadius = AbilityManager.L_MercurialBeam.Length;
        }

        public override bool UniqueCanActivate()
        {
            // The offset is recomputed on every check, behind the owner's facing and clear of its
            // bounding sphere, so Activate spawns at the position that was checked.
            SpawnOffset = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * -(ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            // DeployAI is called below with cloneAI false, so this fetched ship is the one
            // configured and spawned.
            AIShip ai = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);
            // The hull is set before DeployAI, whose equip step fills it.
            ai.SetHull(HullManager.T_Dual.Clone());

            DeployAI(ai, false);
            base.Activate();
            // Runs after DeployAI so that LastDeployed is the turret just added.
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        /// <summary>
        /// LastDeployed must be non-null here; on remote clients it depends on ReadActivationPacket
        /// having already added the entity.
        /// </summary>
        void CommonActivate()
        {
            //Audio
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);

            //Particles!
            ParticleCreator.Burst(
                            LastDeployed.SimulationState.Position,
                            Vector3.Zero,
                            BurstDataManager.E_DistortSphere,
                            Color.White,
                            LastDeployed.BoundingSphere.Radius, 1f);
        }

        /// <summary>
        /// Called inside DeployAI before the turret is registered under the owner and spawned.
        /// </summary>
        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_ElasticShield, -1);
            shipToEquip.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload, -1);
            shipToEquip.Equip(EquipmentManager.HS_AdvancedHeatSink, -1);
            shipToEquip.Equip(EquipmentManager.MN_EnergyRegen5, -1);
            shipToEquip.Equip(EquipmentManager.MN_HeatRegen5, -1);
            shipToEquip.Equip(EquipmentManager.E_BasicEngine, -1);
            shipToEquip.Equip(EquipmentManager.E_RotationModule, -1);
            shipToEquip.Equip(EquipmentManager.FC_MercurialBeamCannon, -1);
            shipToEquip.Equip(EquipmentManager.FC_QuickCannon, -1);
            shipToEquip.Equip(EquipmentManager.FC_EfficientCannon, -1);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // A float.MaxValue duration keeps the buff for the turret's life. This also runs on
            // remote clients through ReadActivationPacket.
            BuffManager.F_VeryLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
        }

        /// <summary>
        /// The score is highest when the target is close inside beam range and moving toward the
        /// AI; it is 0 at or beyond beam length, or when the target moves away.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                Entity target = ClientManager.EByID[ai.TargetUID];

                float distanceRatio = ai.DistanceToTarget / AbilityManager.L_MercurialBeam.Length;

                // Example: with the target at half beam length and moving straight at the AI, the
                // dot product is -1. The score is (1 - 0.25) * sqrt(1) = 0.75.
                return (float)Math.Max(0f, 1f - distanceRatio * distanceRatio) *
                    (float)Math.Sqrt(Math.Max(0f, -(target.VelocityDirection.X * ai.NormalizedVectorToTarget.X + target.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y)));
            }

            return 0f;
        }

        public override Ability Clone()
        {
            // Passes GlobalCooldown and ID, which only the private constructor accepts. That
            // constructor is the one whose base constructor subscribes to the death and removal
            // events.
            return new DeployMercurialBeamTurret(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, MaxActive);
        }
    }
}
