/*
 * Deploy ability that drops an AI turret behind its owner, fitted with a fixed loadout ending in a
 * longbow weapon and given a lasting buff. Each activation check recomputes the spawn offset from
 * the owner's current facing. Activate then fetches the turret entity by the template's ID, gives
 * it a turret hull and deploys it. The local path and the remote path both play the drop sound and
 * a distortion burst on the last deployed entity. AI use is scored by how close the target is
 * within longbow range and how directly it is moving toward the AI.
 */
using System;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Items;
using CydeTia.Networking;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class DeployLongbowTurret : DeployAbility
    {
        public DeployLongbowTurret(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, byte maxActive) 
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1.0f, 0.5f) 
        {
        }
        
        private DeployLongbowTurret(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id,
            float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1.0f, 0.5f)
        {
            //Overwrite BASE value
            this.SpawnRadius = HullManager.T_Turret.Scale;
            // The turret counts as effective out to 35% of the longbow projectile's maximum travel
            // distance; a 1000-unit range gives 350.
            this.EffectiveRadius = AbilityManager.P_Longbow.MaxDistanceOfProjectile * 0.35f;
        }

        public override bool UniqueCanActivate()
        {
            // The spawn point sits behind the owner: the negative face direction scaled by the
            // owner's bounding radius plus the turret's spawn radius. This puts the turret just
            // clear of the hull, and it is set on every check so it follows the current facing.
            this.SpawnOffset = ClientManager.EByID[this.OwnerUID].SimulationState.FaceDirection * (-(ClientManager.EByID[this.OwnerUID].BoundingSphere.Radius + this.SpawnRadius));
            return (base.UniqueCanActivate());
        }

        public override void Activate()
        {
            // The turret is looked up in the local entity registry by the AI_Turret template's ID
            // and gets a turret hull before DeployAI places it.
            AIShip ai = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);
            ai.SetHull(HullManager.T_Turret.Clone());
            this.DeployAI(ai, false);
            base.Activate();

            // This runs after the deploy, because CommonActivate places and sizes its burst from
            // LastDeployed's position and bounding radius.
            this.CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            this.CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref this.ActivationPosition, 1.0f);
            ParticleCreator.Burst(this.LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, this.LastDeployed.BoundingSphere.Radius, 1.0f);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            // This is the fixed turret loadout, and every piece is equipped with -1 as the second
            // argument.
            shipToEquip.Equip(EquipmentManager.S_MediumShield, -1);
            shipToEquip.Equip(EquipmentManager.S_MaxModule, -1);
            shipToEquip.Equip(EquipmentManager.S_RegenModule, -1);
            shipToEquip.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            shipToEquip.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            shipToEquip.Equip(EquipmentManager.E_BasicEngine, -1);
            shipToEquip.Equip(EquipmentManager.E_RotationModule, -1);
            shipToEquip.Equip(EquipmentManager.W_M_InfiniteLongbows, -1);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // A duration of Single.MaxValue keeps the buff on the turret for as long as it lives
            // in practice.
            BuffManager.F_VeryLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, Single.MaxValue, 0, 0);
        }

        /// <summary>
        /// The score is a range factor times a heading factor. With the target at half the longbow
        /// range, 1 − 0.5² = 0.75. If the target flies straight at the AI, the negated dot product
        /// is 1 and its square root is 1, so the score is 0.75. A target moving away or sideways
        /// scores 0.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
           if (ai.TargetUID != 0)
           {
               Entity target = ClientManager.EByID[ai.TargetUID];

               float distanceRatio = ai.DistanceToTarget / AbilityManager.P_Longbow.MaxDistanceOfProjectile;
               return Math.Max(0, 1.0f - (distanceRatio * distanceRatio)) * (float)Math.Sqrt(Math.Max(0, -(target.VelocityDirection.X * ai.NormalizedVectorToTarget.X + target.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y)));
           }
           // With no target, the score is 0.
           return 0.0f;
        }

        public override Ability Clone()
        {
            // The clone is built through the private constructor, which carries GlobalCooldown and
            // ID and also sets the spawn and effective radii.
            return new DeployLongbowTurret(
                this.Name, this.Type, this.Alignment, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID, this.Piloting, this.MaxActive);
        }
    }
}
