/*
 * Deploys a stealthed AI turret just behind the owner. The activation check sets the spawn offset.
 * Activate fetches the turret AI entity, gives it the Caracol hull and deploys it, then plays a
 * drop sound and a distortion burst, which remote activations also play. DoEquipingLogic and
 * DoBuffLogic fill the deploy base's hooks with a fixed loadout and stealth buffs. The AI score
 * favours deploying when the target is within longbow range and moving toward the AI.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
#endregion

namespace CydeTia.Gameplay.Abilities.DeployAbilities {

    public class DeployAspTurret : DeployAbility {

        #region Constructors

        public DeployAspTurret(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float piloting, byte maxActive) : base(name, type, alignment, cooldown,
            energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1, .5f) { }
        private DeployAspTurret(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive) : base(name, type,
            alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown,
            id, piloting, maxActive, 1, .5f) {

            // The spawn radius comes from the turret hull's scale. The effective radius is 35% of
            // the longbow projectile's maximum range.
            SpawnRadius = HullManager.T_Turret.Scale;
            EffectiveRadius = AbilityManager.P_Longbow.MaxDistanceOfProjectile * 0.35f;
        }

        #endregion

        #region Methods

        #region Activate / ActivateRemote

        /// <summary>
        /// Handle local activation logic
        /// </summary>
        public override bool UniqueCanActivate() {
            // The offset points opposite the facing direction, at a distance of the owner's radius
            // plus the spawn radius, so the turret appears just outside the ship's bounding
            // sphere. It is recomputed on every check because the owner moves and turns.
            SpawnOffset = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * -(ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);
            return base.UniqueCanActivate();
        }
        public override void Activate() {
            // Create AI
            AIShip ai = (AIShip) EntityManager.GetLocalEntityByID(EntityManager.AI_Turret.ID);

            // Set AI hull to Caracol
            ai.SetHull(HullManager.T_Caracol.Clone());

            DeployAI(ai, false);
            base.Activate();

            // This runs after DeployAI and base.Activate because the distortion burst is placed at
            // LastDeployed and sized by its bounding sphere.
            CommonActivate();
        }
        /// <summary>
        /// Handle remote activation logic
        /// </summary>
        public override void ActivateRemote(float latency) {
            // The remote side deploys nothing here and only plays the sound and the burst.
            CommonActivate();
        }
        private void CommonActivate() {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1.0f);
            // Distortion effect
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero,
                BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1f, 0, 1f, false);
        }

        #endregion

        #region Unique Methods

        /// <summary>
        /// Implementation specific generation of AI.
        /// </summary>
        /// <param name="shipToEquip">Ship to be equipped</param>
        protected override void DoEquipingLogic(AIShip shipToEquip) {
            // The loadout is fixed, and every item is equipped with slot -1.
            shipToEquip.Equip(EquipmentManager.S_ElasticShield, -1);
            shipToEquip.Equip(EquipmentManager.MN_PowerHubWithoutReload, -1);
            shipToEquip.Equip(EquipmentManager.HS_BasicHeatSink, -1);
            shipToEquip.Equip(EquipmentManager.E_BasicEngine, -1);
            shipToEquip.Equip(EquipmentManager.E_RotationModule, -1);
            shipToEquip.Equip(EquipmentManager.C_MN_ASPRockets, -1);
            shipToEquip.Equip(EquipmentManager.C_CloakingDevice, -1);
            shipToEquip.Equip(EquipmentManager.C_StealthModule, -1);
        }
        /// <summary>
        /// Implementation specific buffing of AI
        /// </summary>
        /// <param name="shipToBuff">Ship to be buffed</param>
        protected override void DoBuffLogic(Entity shipToBuff) {
            // The light buff lasts float.MaxValue, which covers the turret's whole life. The
            // stealth regeneration lasts 1 minus the estimated latency, and SetStealthAmounts(1)
            // makes the turret start fully stealthed.
            BuffManager.F_VeryLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0, 0);
            BuffManager.S_StealthRegenStrong.Apply(shipToBuff.UID, shipToBuff.UID, 1 - EstimatedLatency, 0, 0);
            shipToBuff.SetStealthAmounts(1);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai) {
            if (ai.TargetUID != 0) {
                Entity target = ClientManager.EByID[ai.TargetUID];
                // Penalty, the more the target is out of range
                float mult = ai.DistanceToTarget / AbilityManager.P_Longbow.MaxDistanceOfProjectile;
                // The first factor, 1 - (distance/range)^2, is zero at or beyond longbow range.
                // The second is the square root of how directly the target moves toward the AI,
                // and it is zero when the target moves away. For example, at half range with the
                // target heading straight in, the score is 0.75 * 1 = 0.75.
                return Math.Max(0, (1 - mult * mult)) * (float)Math.Sqrt(Math.Max(0, -(target.VelocityDirection.X * ai.NormalizedVectorToTarget.X + target.VelocityDirection.Y * ai.NormalizedVectorToTarget.Y)));
            }
            return 0;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Makes a deep copy of this ability.
        /// </summary>
        /// <returns>Clone</returns>
        public override Ability Clone() {
            return new DeployAspTurret(Name, Type, Alignment,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Piloting, MaxActive);
        }

        #endregion

        #endregion

    }


}
