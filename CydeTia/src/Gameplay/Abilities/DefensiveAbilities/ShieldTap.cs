/*
 * Ability that, on the owner's client, applies a third of its shield cost to the owner's hull
 * through EffectStatistic, then flashes the shields with a sound. Remote clients only replay the
 * flash and sound, and the AI rating prefers full shields and a damaged hull.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Items;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class ShieldTap : Ability
    {
        public ShieldTap(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        { }

        protected ShieldTap(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        { }

        public override void Activate()
        {
            // Example: ShieldCost 90 gives 90 × 0.3333 ≈ 30 passed as the hull amount.
            ClientManager.EByID[OwnerUID].EffectStatistic(StatType.Hull, ShieldCost * .3333f, OwnerUID, false);
            DoActivateMedia();
            base.Activate();
        }
        /// <summary>
        /// Remote clients skip base.ActivateRemote and the hull change, and only play the media.
        /// </summary>
        public override void ActivateRemote(float latency)
        {
            DoActivateMedia();
        }

        private void DoActivateMedia()
        {
            ClientManager.EByID[OwnerUID].FlashShields(.3333f);
            AudioManager.PlaySound3D(SBType.Ability, "flashUp", ref ActivationPosition);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Shield ratio squared times the fourth root of the inverse hull ratio. For example,
            // shields at 0.8 and inverse hull 0.5 give 0.64 × 0.84 ≈ 0.54.
            return ai.Statistics.Shield.CurrentRatio * ai.Statistics.Shield.CurrentRatio * (float)Math.Pow(ai.Statistics.Hull.InverseCurrentRatio, 0.25f);
        }

        public override Ability Clone()
        {
            return new ShieldTap(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }

    }
}
