/*
 * A melee cone ability that plays a sound on both local and remote activation and, for each enemy
 * the cone reports, deals a fixed Damage and bursts sparks at the hit point. The cone and the
 * activation flow come from ConeAbility; this class adds the damage, the sound, a scaling of the
 * AI score and cloning.
 */
using System;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class ArcCutter : ConeAbility
    {
        /// <summary>
        /// Flat damage dealt to each enemy hit; Clone carries it over.
        /// </summary>
        public float Damage;

        public ArcCutter(string name, AbilityType type, AbilityAlignment alignment,
                         float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
                         PersistentCone cone, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, String.Empty, cone)
        {
            Damage = damage;
            // Marks the ability as melee, as single-target rather than area effect, and as
            // triggered when the button is pressed.
            IsMeleeAbility = true;
            IsAEAbility = false;
            ActivationState = ButtonWrapperState.Pressed;
        }

        private ArcCutter(string name, AbilityType type, AbilityAlignment alignment,
                         float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown,
                         PersistentCone cone, ushort id, float damage)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, String.Empty, cone, id)
        {
            Damage = damage;
        }

        public override bool UniqueCanActivate()
        {
            // Adds no activation condition of its own.
            return true;
        }

        public override void Activate()
        {
            base.Activate();
            // The sound follows the owner entity rather than staying at a fixed point.
            AudioManager.PlaySmartSound3D(SBType.Ability, "flashUp", ClientManager.EByID[OwnerUID]);
        }

        public override void ActivateRemote(float latency)
        {
            base.ActivateRemote(latency);
            AudioManager.PlaySmartSound3D(SBType.Ability, "flashUp", ClientManager.EByID[OwnerUID]);
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            Entity hitEntity = ClientManager.EByID[entityUID];
            // The direction vector points from the hit entity toward the owner.
            hitEntity.DealDirectDamage(this, Damage, OwnerUID, ClientManager.EByID[OwnerUID].Position2D - hitEntity.Position2D, true);
            // Sparks drift with a quarter of the hit entity's velocity.
            ParticleCreator.Burst(hitEntity.Position2D, hitEntity.SimulationState.Velocity * 0.25f, BurstDataManager.E_Sparks, Color.White, 25, 1, 1, 1, false);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The base AI score is scaled by GlobalCooldownLong.
            return base.ShouldActivateUniqueLogic(ai) * GlobalCooldownLong;
        }

        public override Ability Clone()
        {
            // The private constructor keeps GlobalCooldown, Cone and ID.
            return new ArcCutter(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Cone, ID, Damage);
        }
    }
}
