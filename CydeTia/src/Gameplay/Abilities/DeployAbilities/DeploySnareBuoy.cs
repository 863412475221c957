/*
 * Deploys an AI buoy behind the owner using the Vortop hull. Its loadout comes from
 * DoEquipingLogic (shield, modules, friction beam cannon, power hub and heat sink), and
 * DoBuffLogic gives it buffs with no practical end. Activate spawns the buoy through DeployAI and
 * then runs CommonActivate. On every client, CommonActivate plays the drop sound, bursts particles
 * and attaches a crosshair model to LastDeployed. The AI rates the ability by how many enemies are
 * within friction beam range.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Items;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs.BaseTypes;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class DeploySnareBuoy : DeployAbility
    {
        public DeploySnareBuoy(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1f, 0.5f)
        {
            
        }

        private DeploySnareBuoy(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1f, 0.5f)
        {
            // Only this constructor, which Clone uses, sets SpawnRadius and EffectiveRadius.
            SpawnRadius = HullManager.T_Vortop.Scale;
            EffectiveRadius = 0.0f;
        }

        public override bool UniqueCanActivate()
        {
            // Spawns the buoy just clear of the owner's tail. For example, facing (1, 0), owner
            // radius 30 and SpawnRadius 10 give an offset of (−40, 0).
            SpawnOffset = -ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * (ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            // The local dummy AI entity is given a clone of the Vortop hull before DeployAI places
            // it.
            AIShip aI = (AIShip)EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID);
            aI.SetHull(HullManager.T_Vortop.Clone());
            DeployAI(aI, false);
            base.Activate();

            // Must run after DeployAI, because CommonActivate reads LastDeployed for the burst and
            // the crosshair.
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote clients go straight to CommonActivate and depend on LastDeployed already
            // pointing at the new buoy.
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition);
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1, 0, 1, false);

            float distance = AbilityManager.L_FrictionBeam.Radius;
            // π/60 is 3 degrees, which sets the crosshair's narrow half-angle at friction beam
            // distance.
            float halfAngle = MathHelper.Pi / 60;
            ClientManager.AddAttachedModel(LastDeployed, SimpleModelManager.CrossHair, DrawUtil.FrictionTint, BlendType.Additive, 1, (float)LastDeployed.BoundingSphere.Radius,
                distance, 0.50f, 1, 0, 2, 0, 0, 0, 0, halfAngle, 0, 0, false, 0.35f);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_MediumShield);
            shipToEquip.Equip(EquipmentManager.S_MaxModule);
            shipToEquip.Equip(EquipmentManager.S_RegenModule);
            shipToEquip.Equip(EquipmentManager.T_FrictionBeamCannon);
            shipToEquip.Equip(EquipmentManager.MN_AdvancedPowerHubWithoutReload);
            shipToEquip.Equip(EquipmentManager.HS_AdvancedHeatSink);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // A duration of float.MaxValue keeps these buffs for the buoy's lifetime; S_Quicken25
            // is applied twice.
            BuffManager.F_LightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
            BuffManager.S_Quicken25.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
            BuffManager.S_Quicken25.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
            BuffManager.V_SnareBuoy.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Counts enemies within friction beam radius after FilterOutWObjectHits, then clears
            // the list so the next query starts empty.
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, AbilityManager.L_FrictionBeam.Radius,false,false);
            FilterOutWObjectHits(HitEnemyEntityUIDs);
            float rating = (float)HitEnemyEntityUIDs.Count;
            HitEnemyEntityUIDs.Clear();
            return rating;
        }

        public override Ability Clone()
        {
            return new DeploySnareBuoy(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, MaxActive);
        }

    }
}
