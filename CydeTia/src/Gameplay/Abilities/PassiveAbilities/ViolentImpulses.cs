/*
 * A passive ability that turns the owner's abrupt impulses into damage. Whenever an
 * impulse-flagged ability applied by the owner pushes an enemy, that enemy takes direct damage
 * proportional to the push length and its own maximum mass. Clones made through the protected
 * constructor subscribe to the impulse event and skip activation cost logic, and Dispose
 * unsubscribes them.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ViolentImpulses : Ability
    {
        /// <summary>
        /// Damage per unit of impulse length times the target's maximum mass.
        /// </summary>
        public float DamagePerForce;

        public ViolentImpulses(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float dmgPerForce
            )
            : base(
                name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload
            )
        {
            DamagePerForce = dmgPerForce;
            // Only the public constructor sets this flag.
            IsImpulseAbility = true;
        }

        protected ViolentImpulses(
            string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float globalCooldown,
            ushort id,
            float dmgPerForce
            )
            : base(
                name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                globalCooldown,
                id
            )
        {
            DamagePerForce = dmgPerForce;
            DoActivationCostLogic = false;
            EventManager.OnApplyAbruptImpulse += OnApplyAbruptImpulse;
        }

        public void OnApplyAbruptImpulse(Ability ability, ushort applierUID, ushort effectedUID, Vector2 impulse)
        {
            // Any impulse-flagged ability qualifies, not just this one, but only pushes whose
            // applier is this ability's owner.
            if (ability.IsImpulseAbility && applierUID == OwnerUID)
            {
                Entity applyBy = ClientManager.EByID[OwnerUID];
                Entity effected = ClientManager.EByID[effectedUID];

                // Non-enemies pushed by the owner take no damage.
                if (applyBy.EntityIsEnemySmart(effected))
                {
                    // Example: impulse (3, 4) has length 5; with Mass.Max 10 and DamagePerForce
                    // 0.2 the damage is 5 * 10 * 0.2 = 10.
                    float p_MassReference = (float)Math.Sqrt((impulse.X * impulse.X) + (impulse.Y * impulse.Y)) * effected.Statistics.Mass.Max;
                    // The negated impulse is passed as the direction argument, and this ability is
                    // named as the source.
                    effected.DealDirectDamage(this, p_MassReference * DamagePerForce, OwnerUID, -impulse, true);
                }
            }
        }

        public override Ability Clone()
        {
            return new ViolentImpulses(
                Name,
                Type,
                Alignment,
                Cooldown,
                EnergyCost,
                HeatCost,
                ShieldCost,
                HullCost,
                MaxPayload,
                GlobalCooldown,
                ID,
                DamagePerForce
            );
        }

        public override void Dispose()
        {
            EventManager.OnApplyAbruptImpulse -= OnApplyAbruptImpulse;
            base.Dispose();
        }
    }
}
