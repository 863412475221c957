/*
 * Passive ability that, when its owner deals direct damage through an ability that passes
 * Condition, applies an amount proportional to that damage to one of the owner's stats. The
 * protected constructor, which Clone calls, subscribes to the damage event, and Dispose
 * unsubscribes.
 */
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.EventSystem;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities {
   public class ConditionalSiphonStat : ConditionalPassive {
      public StatType Stat;
      public float SiphonRatio;

      public ConditionalSiphonStat(string name, AbilityAlignment alignment, ConditionalPassiveDelegate condition,
            float siphonRatio, StatType stat) : base(name, alignment, condition) {
         Stat = stat;
         SiphonRatio = siphonRatio;
      }

      protected ConditionalSiphonStat(string name, AbilityAlignment alignment, ushort id, ConditionalPassiveDelegate condition,
            float siphonRatio, StatType stat) : base(name, alignment, id, condition) {
         Stat = stat;
         SiphonRatio = siphonRatio;

         // Only instances built here, as Clone does, listen for damage; the public constructor
         // leaves the template unsubscribed.
         EventManager.OnDealDirectDamage += OnDealDirectDamage;
      }

      public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection) {
         if (ability != null && dealerUID == OwnerUID && Condition.Invoke(ability)) {
            Entity owner = ClientManager.EByID[OwnerUID];

            // The amount is damage times SiphonRatio, so 200 damage at a ratio of 0.1 gives 20;
            // null abilities and other dealers are filtered out above.
            owner.EffectStatistic(Stat, damage * SiphonRatio, OwnerUID, false);
         }
      }

      public override Ability Clone() {
         return new ConditionalSiphonStat(Name, Alignment, ID, Condition, SiphonRatio, Stat);
      }

      public override void Dispose() {
         EventManager.OnDealDirectDamage -= OnDealDirectDamage;

         base.Dispose();
      }
   }
}
