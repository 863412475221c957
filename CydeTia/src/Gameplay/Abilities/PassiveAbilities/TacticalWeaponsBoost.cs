/*
 * Gives the owner a haste buff when it deals direct damage to an enemy whose effective HP equals
 * its current hull. It hooks the global direct-damage event to apply or refresh one buff instance,
 * and the buff-unapply event to drop the reference when that buff ends. Repeated qualifying hits
 * keep pushing the existing buff's end time back instead of stacking new buffs.
 */
using System;

using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;

using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Items;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class TacticalWeaponsBoost : Ability
    {
        public const float Haste = 0.75f;

        public float Duration;

        /// <summary>
        /// Holds the live haste buff, or null when none is active; OnBuffUnapply clears it.
        /// </summary>
        public Buff DamageBuff;

        public TacticalWeaponsBoost(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            Duration = duration;
        }

        protected TacticalWeaponsBoost(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id, float duration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;

            // Only instances built by this constructor, which Clone uses, listen to these events.
            EventManager.OnDealDirectDamage += new OnDealDirectDamageEvent(OnDealDirectDamage);
            EventManager.OnBuffUnapply += new BuffEvent(OnBuffUnapply);
        }

        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (dealerUID == OwnerUID)
            {
                Entity dealer = ClientManager.EByID[OwnerUID];
                Entity reciever = ClientManager.EByID[recieverUID];

                // World objects and non-enemies never trigger the buff.
                if (!reciever.IsWObject && dealer.EntityIsEnemySmart(reciever))
                {
                    // The buff triggers only when the target's effective HP equals its current
                    // hull.
                    if (reciever.CurrentHPEffective == reciever.Statistics.Hull.Current)
                    {
                        if (DamageBuff != null)
                        {
                            // A second qualifying hit resets the remaining time instead of
                            // applying another buff.
                            DamageBuff.DurationLeft = Duration - EstimatedLatency;
                        }
                        else
                        {
                            DamageBuff = BuffManager.E_TacticalWeaponsHaste.Apply(OwnerUID, OwnerUID, Duration - EstimatedLatency, 0f, 0f);
                        }
                    }
                }
            }
        }

        public void OnBuffUnapply(Buff buff)
        {
            if (buff == DamageBuff)
            {
                // Clearing the reference makes the next qualifying hit apply a new buff instead of
                // refreshing one that has ended.
                DamageBuff = null;
            }
        }

        public override Ability Clone()
        {
            return new TacticalWeaponsBoost(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Duration);
        }

        public override void Dispose()
        {
            EventManager.OnDealDirectDamage -= new OnDealDirectDamageEvent(OnDealDirectDamage);
            EventManager.OnBuffUnapply -= new BuffEvent(OnBuffUnapply);

            base.Dispose();
        }
    }
}
