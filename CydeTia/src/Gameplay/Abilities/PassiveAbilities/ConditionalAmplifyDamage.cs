/*
 * Passive that multiplies the direct damage its owner deals whenever a supplied condition holds
 * for the dealing ability, through a handler on the ModifyDirectDamage event.
 */
namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalAmplifyDamage : ConditionalPassive
    {
        public float DamageMultiplier;

        public ConditionalAmplifyDamage(string name,
                           AbilityAlignment alignment,
                           ConditionalPassiveDelegate condition,
                           float damageMultiplier)
            : base(name, alignment, condition)
        {
            DamageMultiplier = damageMultiplier;
        }

        protected ConditionalAmplifyDamage(string name,
                           AbilityAlignment alignment,
                           ushort id,
                           ConditionalPassiveDelegate condition,
                           float damageMultiplier)
            : base(name, alignment, id, condition)
        {
            DamageMultiplier = damageMultiplier;
            // Subscribed only in the constructor Clone uses; Dispose removes the handler.
            EventSystem.EventManager.ModifyDirectDamage += ModifyDirectDamage;
        }
        
        public float ModifyDirectDamage(Ability ability,
                                        ref float damage,
                                        ushort dealerUID,
                                        ushort recieverUID,
                                        Microsoft.Xna.Framework.Vector2 hitDirection)
        {
            // Needs a non-null ability, the owner as dealer and Condition returning true; e.g. 40
            // damage with a multiplier of 1.25 becomes 50.
            if (ability != null && dealerUID == OwnerUID && Condition(ability))
            {
                // The new value is written through ref and also returned.
                damage = damage * DamageMultiplier;
            }
            return damage;
        }

        public override Ability Clone()
        {
            return new ConditionalAmplifyDamage(
                Name, Alignment, ID, Condition, DamageMultiplier);
        }

        public override void Dispose()
        {
            EventSystem.EventManager.ModifyDirectDamage -= ModifyDirectDamage;
            base.Dispose();
        }
    }
}
