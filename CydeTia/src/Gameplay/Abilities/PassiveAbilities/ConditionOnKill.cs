/*
 * Runs a supplied effect each time the owner kills an enemy that is manned or a structure and has
 * rank above zero. Only instances made by Clone subscribe to the death event, and Dispose removes
 * that subscription.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionOnKill : ConditionalPassive
    {
        public AbilityEntityPairDelegate Effect;
        public ConditionOnKill(string name, AbilityAlignment alignment, AbilityEntityPairDelegate effect)
            : base(name, alignment, null)
        {
            this.Effect = effect;
        }
        protected ConditionOnKill(string name, AbilityAlignment alignment, ushort id, AbilityEntityPairDelegate effect)
            : base(name, alignment, id, null)
        {
            this.Effect = effect;
            EventManager.OnDeath += new EventManager.OnDeathEvent(OnDeath);
        }

        public bool OnDeath(Entity dead, Entity killer)
        {
            // The killer must be the owner's own UID, not something it owns, and the victim must
            // be an enemy with rank above zero.
            if (killer.UID == OwnerUID && killer.EntityIsEnemySmart(dead) && dead.MannedOrStructure() && dead.GetRank() > 0)
            {
                Effect(this, killer, dead);
            }
            // Always returns false, whether or not the effect ran.
            return false;
        }

        public override Ability Clone()
        {
            return new ConditionOnKill(Name, Alignment, ID, Effect);
        }
        public override void Dispose()
        {
            EventManager.OnDeath -= new EventManager.OnDeathEvent(OnDeath);
            base.Dispose();
        }
    }
}
