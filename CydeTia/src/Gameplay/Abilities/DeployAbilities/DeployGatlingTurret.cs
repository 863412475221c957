/*
 * Deploys an AI turret ship just behind its owner. The check step places the spawn point, and
 * activation takes the turret entity, gives it a clone of the turret hull and passes it to the
 * deploy base. The two override hooks then set the turret's loadout and buffs. Local and remote
 * activation share a sound and a distortion burst at the last deployed entity. AI scoring rises
 * when the target is well inside gatling range and is moving toward the AI.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Abilities.LaserAbilities;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class DeployGatlingTurret : DeployAbility
    {
        /// <summary>
        /// The trailing 1f and .5f go to the base unchanged. SpawnRadius and EffectiveRadius are
        /// assigned only in the private constructor, which Clone calls.
        /// </summary>
        public DeployGatlingTurret(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost,
            maxPayload, piloting, maxActive, 1f, .5f)
        {
        }

        private DeployGatlingTurret(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort id, float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost,
            maxPayload, globalCooldown, id, piloting, maxActive, 1f, .5f)
        {
            // The spawn gap uses the turret hull's own scale, so the turret clears the owner's
            // sphere by its own size.
            SpawnRadius = HullManager.T_Deluxe.Scale;
            // The area the turret covers matches the range of the gatling projectile it is
            // equipped with.
            EffectiveRadius = AbilityManager.P_GatlingLaserCannon.MaxDistanceOfProjectile;
        }

        public override bool UniqueCanActivate()
        {
            // The offset points opposite the owner's facing, at the owner's radius plus the turret
            // radius. For example, an owner radius of 10 and a SpawnRadius of 4 put the turret 14
            // units behind the owner.
            SpawnOffset = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * -(ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            // The turret template is looked up by ID and cast to AIShip. The cast throws if that
            // entity is not an AIShip.
            var deployAI = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);
            deployAI.SetHull(HullManager.T_Deluxe.Clone());
            // CommonActivate runs after deployment and base activation because it reads
            // LastDeployed for its burst.
            DeployAI(deployAI, false);
            base.Activate();
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            // A remote copy only plays the media. The turret itself is deployed by the owner's
            // local Activate.
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);
            // The distortion sphere is sized to the deployed turret's bounding radius.
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere,
                Color.White, LastDeployed.BoundingSphere.Radius, 1f);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            // The loadout includes the gatling laser cannon, whose projectile range also sets
            // EffectiveRadius and the AI distance scale.
            shipToEquip.Equip(EquipmentManager.S_MediumShield);
            shipToEquip.Equip(EquipmentManager.S_MaxModule);
            shipToEquip.Equip(EquipmentManager.S_RegenModule);
            shipToEquip.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            shipToEquip.Equip(EquipmentManager.HS_AdvancedHeatSink);
            shipToEquip.Equip(EquipmentManager.E_BasicEngine);
            shipToEquip.Equip(EquipmentManager.W_GatlingLaserCannon);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // Both buffs are self-applied with float.MaxValue as their duration, so they do not
            // run out during play.
            BuffManager.F_VeryLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
            BuffManager.S_RotationHinder50.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Without a target the score is 0.
            if (ai.TargetUID != 0)
            {
                var target = ClientManager.EByID[ai.TargetUID];
                // The score is (1 - ratio²) times the square root of how directly the target moves
                // toward the AI, using only X and Y. For example, a target at half range heading
                // straight in gives 0.75 × 1 = 0.75. A target beyond range, or one moving away,
                // gives 0.
                float distanceRatio = ai.DistanceToTarget / AbilityManager.P_GatlingLaserCannon.MaxDistanceOfProjectile;
                return (float)Math.Max(0f, 1f - (distanceRatio * distanceRatio)) * (float)Math.Sqrt(Math.Max(0f,
                    -(target.VelocityDirection.X * ai.NormalizedVectorToTarget.X + target.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y)));
            }
            return 0f;
        }

        public override Ability Clone()
        {
            // Clone carries GlobalCooldown and ID through the private constructor, which also sets
            // both radii.
            return new DeployGatlingTurret(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, Piloting, MaxActive);
        }
    }
}
