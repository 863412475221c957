/*
 * Heals the live owner on every local update by an amount between a minimum and a maximum rate,
 * picked by a 0-to-1 factor from HealLogic. Rates are given per second and stored per frame.
 */
using CydeTia.Gameplay.Entities;
using CydeTia.Util.DataStructures;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class ConditionalHoT : Ability
    {
        public float MinRegen;
        public float MaxRegen;
        public InstanceFloat<Entity> HealLogic;

        public ConditionalHoT(string name, float minRegenPerSec, float maxRegenPerSec, InstanceFloat<Entity> healLogic = null)
            : base(name, AbilityType.None, AbilityAlignment.Neutral, 0,0,0,0,0, 0)
        {
            // Converts per second to per frame at 60 frames: 30 per second becomes 0.5.
            MinRegen = minRegenPerSec * (1f / 60f);
            MaxRegen = maxRegenPerSec * (1f / 60f);
            if (healLogic == null)
                healLogic = new InstanceFloat<Entity>(e => 1f);
            HealLogic = healLogic;
        }
        /// <summary>
        /// Takes rates that are already per frame and does not divide by 60 again; Clone relies on
        /// this.
        /// </summary>
        protected ConditionalHoT(string name, ushort id, float minRegen, float maxRegen, InstanceFloat<Entity> healLogic)
            : base(name, AbilityType.None, AbilityAlignment.Neutral, 0, 0, 0, 0, 0, 0,0, id)
        {
            MinRegen = minRegen;
            MaxRegen = maxRegen;
            HealLogic = healLogic;
        }

        public override void UpdateLocalAbilityLogic()
        {
            Entity e = ClientManager.EByID[OwnerUID];
            if (e.Live == 1)
            {
                // The factor is clamped to 0..1 before interpolating. MinRegen 0.1, MaxRegen 0.5
                // and factor 0.5 give 0.3, which is then scaled by TimeSmoothMultiplier.
                e.Heal(this, MathHelper.Lerp(MinRegen, MaxRegen, MathHelper.Clamp(HealLogic(e), 0f, 1f)) * ClientManager.TimeSmoothMultiplier, OwnerUID, true, true);
            }
            base.UpdateLocalAbilityLogic();
        }
        public override Ability Clone()
        {
            return new ConditionalHoT(Name, ID, MinRegen, MaxRegen, HealLogic);
        }
    }
}
