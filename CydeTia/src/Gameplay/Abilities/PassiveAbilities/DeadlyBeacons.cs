/*
 * Passive ability that adds direct damage when its owner triggers a Gemini apply event. The
 * protected constructor subscribes OnGeminiApply to EventManager. The handler scales
 * DamagePerBeacon by the number of beacons the owner has on the hit entity, and Dispose removes
 * the subscription. Clone goes through the protected constructor, so cloned instances are the ones
 * that listen.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.PassiveAbilities
{
    public class DeadlyBeacons : Ability
    {
        #region Constructors

        public DeadlyBeacons(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float dmgPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            DamagePerBeacon = dmgPerBeacon;
        }

        protected DeadlyBeacons(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float dmgPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            DamagePerBeacon = dmgPerBeacon;
            DoActivationCostLogic = false;
            // The subscription lasts until Dispose; an instance built with the public constructor
            // never subscribes.
            EventManager.OnGeminiApply += OnGeminiApply;
        }

        #endregion

        #region Event Handler

        public void OnGeminiApply(ushort ownerUID, ushort hitUID, byte numBeacon)
        {
            // The event is shared by all owners, so each instance ignores applies made by any
            // other owner.
            if (ownerUID != OwnerUID)
                return;

            Entities.Entity hitEntity = ClientManager.EByID[hitUID];

            // Damage is DamagePerBeacon times the owner's current beacon count on the target, e.g.
            // 12 × 3 beacons = 36; the hit direction is owner position minus target position.
            hitEntity.DealDirectDamage(this, DamagePerBeacon * ClientManager.EByID[OwnerUID].GetNumberOfBeaconsOnTarget(hitUID), ownerUID, ClientManager.EByID[ownerUID].Position2D - hitEntity.Position2D, false);
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new DeadlyBeacons(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, DamagePerBeacon);
        }

        #endregion

        #region Disposing

        public override void Dispose()
        {
            EventManager.OnGeminiApply -= OnGeminiApply;

            base.Dispose();
        }

        #endregion

        public float DamagePerBeacon;
    }
}
