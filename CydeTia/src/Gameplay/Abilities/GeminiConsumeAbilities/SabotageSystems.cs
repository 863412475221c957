/*
 * Disables beacon-marked enemies when the consume ability fires. For each beacon target it applies
 * a disable state and a V_Disable buff as one package, with a duration scaled by that target's
 * beacon count and lengthened 2.5 times for targets that have a nonzero owner UID. AI ships weigh
 * the ability by their beacon count and by how slowly their target is moving.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    public class SabotageSystems : GeminiConsumeAbility
    {
        /// <summary>
        /// Applied to targets whose UIDofOwner is nonzero.
        /// </summary>
        public const float UnmannedEntityDurationMultiplier = 2.5f;

        /// <summary>
        /// Disable seconds given for each beacon counted on a target.
        /// </summary>
        public float DurationPerBeacon;

        public SabotageSystems(string name,
                    AbilityType type,
                    AbilityAlignment alignment,
                    float cooldown,
                    float energyCost,
                    float heatCost,
                    float shieldCost,
                    float hullCost,
                    byte payload,
                    float range,
                    float durationPerBeacon)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                range)
        {
            DurationPerBeacon = durationPerBeacon;
        }

        protected SabotageSystems(string name,
            AbilityType type,
            AbilityAlignment alignment,
            float cooldown,
            float energyCost,
            float heatCost,
            float shieldCost,
            float hullCost,
            byte payload,
            float globalCooldown,
            ushort id,
            float range,
            float durationPerBeacon)
            : base(name,
                type,
                alignment,
                cooldown,
                energyCost,
                heatCost,
                shieldCost,
                hullCost,
                payload,
                globalCooldown,
                range,
                id)
        {
            DurationPerBeacon = durationPerBeacon;
        }

        protected override void DoBeaconHitLogic()
        {
            // BeaconTargets maps each target UID to the count that multiplies DurationPerBeacon.
            foreach (ushort entityUID in BeaconTargets.Keys)
            {
                // Example: 1.5 s per beacon with 3 beacons gives 4.5 s, an owned target gets 11.25
                // s, and 0.1 s of EstimatedLatency then leaves 11.15 s.
                float duration = DurationPerBeacon * BeaconTargets[entityUID];
                if (ClientManager.EByID[entityUID].UIDofOwner != 0)
                {
                    duration *= UnmannedEntityDurationMultiplier;
                }
                duration -= EstimatedLatency;

                // Both disable buffs go out together as one package between BeginPackage and
                // EndPackage.
                Buffs.BuffManager.BeginPackage();
                Buffs.BuffManager.State_Disable.Apply(OwnerUID, entityUID, duration, 0f, 0f);
                Buffs.BuffManager.V_Disable.Apply(OwnerUID, entityUID, duration, 0f, 0f);
                Buffs.BuffManager.EndPackage();

                AudioManager.PlaySound3D(SBType.Ability, "flashUp", ref ClientManager.EByID[entityUID].Position2D, 1f);
            }
        }
        
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID != 0)
            {
                // The score is 0.35 per beacon, scaled down as the target nears its max speed and
                // floored at 0; 2 beacons with the target at half max speed score 0.35.
                return ai.NumBeacons * 0.35f * Math.Max(0f, 1f -
                    ClientManager.EByID[ai.TargetUID].VelocityMagnitude / ClientManager.EByID[ai.TargetUID].Statistics.Speed.Max);
            }
            return 0f;
        }

        public override Ability Clone()
        {
            return new SabotageSystems(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Range, DurationPerBeacon);
        }
    }
}
