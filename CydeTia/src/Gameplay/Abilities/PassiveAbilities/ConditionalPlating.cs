/*
 * Defines a passive that multiplies direct damage its owner receives by a fixed factor whenever
 * the damage comes from an ability the supplied condition accepts. Damage with no ability passes
 * through unchanged. The handler is hooked in the protected constructor used by Clone and unhooked
 * in Dispose.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    using Microsoft.Xna.Framework;
    using CydeTia.Gameplay.EventSystem;

    public class ConditionalPlating : ConditionalPassive
    {
        public float DamageMultiplier;

        public ConditionalPlating(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition, float damageMultiplier)
            : base(name, alignment, condition)
        {
            DamageMultiplier = damageMultiplier;
        }
        protected ConditionalPlating(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition, float damageMultiplier)
            : base(name, alignment, id, condition)
        {
            DamageMultiplier = damageMultiplier;
            EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }

        public float ModifyDirectDamage(Ability ability, ref float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            // The null check comes first, so Condition is never called with a null ability. For
            // example, a multiplier of 0.7 turns 100 into 70.
            if (ability != null && recieverUID == OwnerUID && Condition(ability))
            {
                damage *= DamageMultiplier;
            }
            return damage;
        }

        public override Ability Clone()
        {
            return new ConditionalPlating(Name, Alignment, ID, Condition, DamageMultiplier);
        }

        public override void Dispose()
        {
            EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }
    }
}
