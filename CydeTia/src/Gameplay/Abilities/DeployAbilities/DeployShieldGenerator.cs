/*
 * Deploys a stationary shield drone behind its owner. A local activation takes the entity
 * registered as AI_Dummy, gives it a clone of the T_Vortop hull, deploys it, and then plays sounds
 * and a distortion burst at the deployed entity. Remote activations only replay the sounds and the
 * burst. The two protected overrides supply the drone's shield equipment and its permanent buffs,
 * and the AI decides whether to use the ability through generic avoidance logic.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.PassiveAbilities;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Util;
using CydeTia.GUI;

namespace CydeTia.Gameplay.Abilities.DeployAbilities
{
    public class DeployShieldGenerator : DeployAbility
    {
        /// <summary>
        /// Scales the Vortop hull's Scale into the radius the AI checks in
        /// ShouldActivateUniqueLogic; a scale of 10 gives a radius of 200.
        /// </summary>
        public const float RadiusMultiplier = 20f;

        /// <summary>
        /// The public constructor builds the blueprint. Unlike the private copy constructor, it
        /// sets neither SpawnRadius nor EffectiveRadius.
        /// </summary>
        public DeployShieldGenerator(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float piloting, byte maxActive) 
            : base(name, 
            type, 
            alignment, 
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, piloting, maxActive, 1, 0.5f)
        {
        }

        /// <summary>
        /// Copy constructor used by Clone. It sizes the spawn gap from the drone hull's scale so
        /// the drone appears clear of its owner.
        /// </summary>
        private DeployShieldGenerator(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float piloting, byte maxActive)
            : base(name,
            type,
            alignment,
            cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, piloting, maxActive, 1, 0.5f)
        {
            SpawnRadius = HullManager.T_Vortop.Scale;
            EffectiveRadius = 0;
        }

        public override bool UniqueCanActivate()
        {
            // The offset points opposite the owner's facing. Its length is the owner's bounding
            // radius plus SpawnRadius: an owner radius of 30 and a SpawnRadius of 15 place the
            // drone 45 units behind. It is recomputed on every check so it follows the current
            // facing.
            SpawnOffset = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * -(ClientManager.EByID[OwnerUID].BoundingSphere.Radius + SpawnRadius);
            return base.UniqueCanActivate();
        }

        public override void Activate()
        {
            // The AI_Dummy entity is looked up locally, and SetHull fits it with the shield hull
            // before DeployAI places it.
            AIShip ai = EntityManager.GetLocalEntityByID(EntityManager.AI_Dummy.ID) as AIShip;
            ai.SetHull(HullManager.T_Vortop.Clone());
            DeployAI(ai, false);
            base.Activate();
            // CommonActivate runs last because it reads LastDeployed for the burst position and
            // size.
            CommonActivate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            AudioManager.PlaySound3D(SBType.Ability, "mineDrop1", ref ActivationPosition, 1);
            AudioManager.PlaySound3D(SBType.Ability, "flashUp", ref ActivationPosition, 1);
            // The burst has zero velocity and is sized to the deployed entity's bounding radius.
            ParticleCreator.Burst(LastDeployed.SimulationState.Position, Vector3.Zero, BurstDataManager.E_DistortSphere, Color.White, LastDeployed.BoundingSphere.Radius, 1, 0, 1, false);
        }

        protected override void DoEquipingLogic(AIShip shipToEquip)
        {
            shipToEquip.Equip(EquipmentManager.S_M_ShieldGenerator);
            shipToEquip.Equip(EquipmentManager.MN_ShieldRegen5);
            shipToEquip.Equip(EquipmentManager.MN_ShieldMax5);
        }

        protected override void DoBuffLogic(Entity shipToBuff)
        {
            // A duration of float.MaxValue keeps both buffs on the drone for as long as it exists.
            BuffManager.F_VeryLightNoGraphic.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0, 0);
            BuffManager.V_ShieldBuoy.Apply(shipToBuff.UID, shipToBuff.UID, float.MaxValue, 0, 0);
            shipToBuff.FlashShields(0.1f);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The AI weighs this ability with the shared avoidance routine, using a radius of
            // Vortop scale times RadiusMultiplier.
            return AIShip.DoGenericAvoidanceLogic(this, ai, HullManager.T_Vortop.Scale * RadiusMultiplier, false, false, false);
        }

        public override Ability Clone()
        {
            return new DeployShieldGenerator(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Piloting, MaxActive);
        }
    }
}
