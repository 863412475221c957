/*
 * Drains a target's defences into the caster's own: DoBeaconHitLogic, a hook from
 * GeminiConsumeAbility, walks every entry in BeaconTargets. For each entry it deals direct damage
 * scaled by that entry's value and SiphonPerBeacon, then heals the owner by whatever amount the
 * damage call returns. It also draws a linking wave line, plays a ray sound and bursts particles
 * at both ends. The AI score favours firing when beacons are many and the target's shield ratio is
 * high.
 */
using System;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    public class SiphonShields : GeminiConsumeAbility
    {
        #region Fields

        /// <summary>
        /// Damage per unit of a target's BeaconTargets value; a value of 3 with SiphonPerBeacon 10
        /// deals 30.
        /// </summary>
        public float SiphonPerBeacon;

        #endregion

        #region Constructor

        public SiphonShields(string name, AbilityType type, AbilityAlignment alignment,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                              float range, float siphonPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload,
                   range)
        {
            SiphonPerBeacon = siphonPerBeacon;
        }
        protected SiphonShields(string name, AbilityType type, AbilityAlignment alignment,
                              float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id,
                              float range, float siphonPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range, id)
        {
            SiphonPerBeacon = siphonPerBeacon;
        }

        #endregion

        protected override void DoBeaconHitLogic()
        {
            var owner = ClientManager.EByID[OwnerUID];
            
            foreach (var hitUID in BeaconTargets.Keys)
            {
                var hitEntity = ClientManager.EByID[hitUID];
                // The line width and the particle burst size both follow the entry value, so a
                // value of 2 gives thickness 8.
                var thickness = 4 * BeaconTargets[hitUID];
                LineBatch.AddDoubleAttachedLine(owner, hitEntity, thickness, 0.25f, Color.Aquamarine, LineDataManager.Wave);
                AudioManager.PlaySoundOnRay(Audio.SBType.Shot, "siphon", owner.Position2D, hitEntity.Position2D, 1.0f);
                var shieldDamage = SiphonPerBeacon * BeaconTargets[hitUID];
                // The damage call's return value, not the nominal shieldDamage, is what gets
                // passed on, so the owner heals only by what the call reports.
                var shieldAbsorb = hitEntity.DealDirectDamage(this, shieldDamage, OwnerUID, owner.Position2D - hitEntity.Position2D);
                owner.Heal(this, shieldAbsorb, OwnerUID, true, true);
                ParticleCreator.Burst(owner.Position2D, Vector2.Zero, BurstDataManager.E_LaserHit, Color.Aquamarine, thickness, 1.0f, 1, 1.0f);
                ParticleCreator.Burst(hitEntity.Position2D, Vector2.Zero, BurstDataManager.E_LaserHit, Color.Aquamarine, thickness, 1.0f, 1, 1.0f);
            }
            
        }

        public override float ShouldActivateUniqueLogic(Entities.Ships.AIShips.AIShip ai)
        {
            // The product is zero when either ratio is zero; with 4 beacons the leading factor is
            // 2, which the two shield ratios then scale.
            if (ai.TargetUID != 0)
                return (ai.NumBeacons * 0.5f) * ai.Statistics.Shield.InverseCurrentRatio * ClientManager.EByID[ai.TargetUID].Statistics.Shield.CurrentRatio;

            return 0;
        }

        public override Ability Clone()
        {
            // Uses the protected constructor so the copy keeps GlobalCooldown and ID, which the
            // public constructor does not take.
            return new SiphonShields(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range, SiphonPerBeacon);
        }
    }
}
