/*
 * Extends a kill-streak buff so that heals the owner, or something it owns, gives to others grow
 * with its FortAmp stack count. The heal hook is subscribed only on clones made through Clone and
 * removed in Dispose.
 */
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class Fortification : KillStreakBuff
    {
        public float HealModPerStack;
        public Fortification(string name, float healModPerStack, params Buff[][] rankBuffs)
            : base(name, rankBuffs)
        {
            HealModPerStack = healModPerStack;
        }
        protected Fortification(string name, float healModPerStack, ushort id, ushort[][] rankBuffs, Dictionary<ushort, ushort> buffStacks)
            : base(name, id, rankBuffs, buffStacks)
        {
            HealModPerStack = healModPerStack;
            EventManager.ModifyHealAmount += new ModifyHealAmount(ModHeal);
        }

        public float ModHeal(Ability ability, ref float amount, ushort healerUID, ushort recipientUID)
        {
            //could maybe be not found due to hot or structure effects from back in time fields.
            if (!ClientManager.EByID.ContainsKey(healerUID) || !ClientManager.EByID.ContainsKey(recipientUID))
                return amount;
            // Applies only when the owner or something it owns heals an entity outside that group;
            // heals inside the group stay unchanged.
            if (ClientManager.SameOrOwned(OwnerUID, healerUID) && !ClientManager.SameOrOwned(OwnerUID, recipientUID))
                amount *= 1 + (ClientManager.EByID[OwnerUID].GetNumberOfBuffsByID(BuffManager.E_FortAmp.ID, 0) * HealModPerStack);
            return amount;
        }

        public override Ability Clone()
        {
            // RankBuffs and BuffStacks are handed to the clone as they are.
            return new Fortification(Name, HealModPerStack, ID, RankBuffs, BuffStacks);
        }
        public override void Dispose()
        {
            base.Dispose();
            EventManager.ModifyHealAmount -= new ModifyHealAmount(ModHeal);
        }
    }
}
