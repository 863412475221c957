/*
 * Changes heal amounts for the owner through the ModifyHealAmount event: one optional delegate
 * changes heals the owner receives, and another changes heals the owner gives. Pets can count as
 * the owner, and pair filters can restrict which healer and recipient pairs qualify. Only
 * instances built by Clone through the protected constructor subscribe to the event. Dispose
 * removes that subscription.
 */
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalOnModHeal : ConditionalPassive
    {
        public ModifyHealAmount ReceiveEffect, DealEffect;
        public DoubleInstanceBool<Entity, Entity> ValidReceivePair;
        public DoubleInstanceBool<Entity, Entity> ValidDealPair;
        public bool IncludePets;

        public ConditionalOnModHeal(string name, AbilityAlignment alignment, ModifyHealAmount receiveEffect = null, ModifyHealAmount dealEffect = null, bool includePets = false, DoubleInstanceBool<Entity, Entity> validReceivePair = null, DoubleInstanceBool<Entity, Entity> validDealPair = null)
            : base(name, alignment, null)
        {
            ReceiveEffect = receiveEffect;
            DealEffect = dealEffect;
            IncludePets = includePets;

            // Filters left as null become filters that accept every pair, so ModifyHeal can call
            // them without checking for null.
            ValidReceivePair = validReceivePair != null ? validReceivePair : new DoubleInstanceBool<Entity, Entity>((a, b) => { return true; });
            ValidDealPair = validDealPair != null ? validDealPair : new DoubleInstanceBool<Entity, Entity>((a, b) => { return true; });
        }
        protected ConditionalOnModHeal(string name, AbilityAlignment alignment, ushort id, ModifyHealAmount receiveEffect, ModifyHealAmount dealEffect, bool includePets, DoubleInstanceBool<Entity, Entity> validReceivePair, DoubleInstanceBool<Entity, Entity> validDealPair)
            : base(name, alignment, id, null)
        {
            ReceiveEffect = receiveEffect;
            DealEffect = dealEffect;
            IncludePets = includePets;
            ValidReceivePair = validReceivePair;
            ValidDealPair = validDealPair;

            // Only this constructor, used by Clone, attaches the handler; the public constructor
            // leaves the template unsubscribed.
            EventManager.ModifyHealAmount += ModifyHeal;
        }
        public float ModifyHeal(Ability ability, ref float amount, ushort healerUID, ushort recipientUID)
        {
            Entity recipient = ClientManager.EByID[recipientUID];
            Entity healer = ClientManager.EByID[healerUID];

            // Both effects can apply to the same heal in turn. When the owner heals itself, the
            // receive effect runs first and the deal effect then gets its result.
            if (ReceiveEffect != null && ValidReceivePair(healer, recipient))
            {
                // With IncludePets set, a recipient whose UIDofOwner is the owner counts as the
                // owner.
                if (OwnerUID == recipientUID || (IncludePets && recipient.UIDofOwner == OwnerUID))
                {
                    // The delegate receives amount by reference and its return value is also
                    // stored into amount, so the return value becomes the new amount.
                    amount = ReceiveEffect(ability, ref amount, healerUID, recipientUID);
                }
            }
            if (DealEffect != null && ValidDealPair(healer, recipient))
            {
                if (OwnerUID == healerUID || (IncludePets && healer.UIDofOwner == OwnerUID))
                {
                    amount = DealEffect(ability, ref amount, healerUID, recipientUID);
                }
            }
            // The final amount is both returned and written back through the ref parameter.
            return amount;
        }
        public override Ability Clone()
        {
            return new ConditionalOnModHeal(Name, Alignment, ID, ReceiveEffect, DealEffect, IncludePets, ValidReceivePair, ValidDealPair);
        }
        public override void Dispose()
        {
            EventManager.ModifyHealAmount -= ModifyHeal;
            base.Dispose();
        }
    }
}
