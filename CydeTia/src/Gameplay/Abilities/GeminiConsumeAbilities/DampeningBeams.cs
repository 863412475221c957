/*
 * Applies a timed dampening buff from the owner to each target recorded in BeaconTargets, lasting
 * longer the more beacons count toward that target, and plays a laser sound along the line from
 * the owner to each target. The AI score rises with the AI's beacon count and with its distance to
 * a movable target, up to Range.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    public class DampeningBeams : GeminiConsumeAbility
    {
        /// <summary>
        /// Seconds of dampening granted for each beacon on a target.
        /// </summary>
        public float DurationPerBeacon;

        public DampeningBeams(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
                              float heatCost, float shieldCost, float hullCost, byte payload, float range, float durationPerBeacon) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            DurationPerBeacon = durationPerBeacon;
        }

        protected DampeningBeams(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
                                 float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id, float range, float durationPerBeacon) :
            base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range, id)
        {
            DurationPerBeacon = durationPerBeacon;
        }



        protected override void DoBeaconHitLogic()
        {
            foreach (ushort targetUID in BeaconTargets.Keys)
            {
                // The duration is DurationPerBeacon times the target's beacon count, minus the
                // estimated latency. For example, 2 per beacon, 3 beacons and 0.1 latency give
                // 5.9.
                BuffManager.F_DampeningBeam.Apply(OwnerUID, targetUID, DurationPerBeacon * BeaconTargets[targetUID] - EstimatedLatency, 0f, 0f);
                AudioManager.PlaySoundOnRay(SBType.Shot, "dampeningLaser", ClientManager.EByID[OwnerUID].Position2D, ClientManager.EByID[targetUID].Position2D, 1f);
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Having no target, or an immovable one, scores 0.
            if (ai.TargetUID != 0 && !ClientManager.EByID[ai.TargetUID].IsImmovable)
            {
                //This is an offensive-ish defensive ability
                float d = ai.NumBeacons * 0.35f
                   * (float)Math.Min(1, Math.Sqrt(ai.DistanceToTarget / Range));

                // For example, 2 beacons at distance 250 with Range 1000 give 2 * 0.35 *
                // sqrt(0.25) = 0.35. At or past Range the root is capped at 1, giving 0.7, and
                // zero beacons always give 0.
                return d;
            }
            return 0f;
        }


        public override Ability Clone()
        {
            // Passes Range and DurationPerBeacon, along with the global cooldown and ID, so the
            // copy keeps its tuning.
            return new DampeningBeams(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Range, DurationPerBeacon);
        }
    }

}
