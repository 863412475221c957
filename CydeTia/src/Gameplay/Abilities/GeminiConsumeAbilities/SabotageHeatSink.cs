/*
 * Applies a timed heat-sink sabotage to every beacon this consume ability hit and plays a disable
 * sound at each one. The duration scales with the value stored per beacon in BeaconTargets and is
 * shortened by EstimatedLatency. ShouldActivateUniqueLogic gives the AI a usage score, and Clone
 * rebuilds the ability through the protected constructor so the copy keeps GlobalCooldown and ID.
 */
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    /// <summary>
    /// Since it does not have a server-client activation sync any beacons that are not released will not have the buff, but the heatsink will still be disabled
    /// </summary>
    public class SabotageHeatSink : GeminiConsumeAbility
    {
        public float DurationPerBeacon;

        public SabotageHeatSink(string name, AbilityType type, AbilityAlignment alignment,
                                  float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                                  float range, float durationPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            DurationPerBeacon = durationPerBeacon;
        }

        protected SabotageHeatSink(string name, AbilityType type, AbilityAlignment alignment,
                                    float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
                                    float globalCooldown, ushort id, float range, float durationPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range, id)
        {
            DurationPerBeacon = durationPerBeacon;
        }

        protected override void DoBeaconHitLogic()
        {
            foreach (var beacon in BeaconTargets.Keys)
            {
                ushort beaconUID = beacon;
                // Duration is DurationPerBeacon times this beacon's stored value, minus latency: 2
                // s per beacon with a value of 3 and 0.1 s latency gives 5.9 s.
                float duration = DurationPerBeacon*BeaconTargets[beacon] - EstimatedLatency;
                // Both buffs go on the same beacon with the same duration, bracketed in one
                // BeginPackage/EndPackage pair.
                BuffManager.BeginPackage();
                BuffManager.S_SabotageHeatSink.Apply(OwnerUID, beaconUID, duration, 0, 0);
                BuffManager.V_HeatSinkDebuff.Apply(OwnerUID, beaconUID, duration, 0, 0);
                BuffManager.EndPackage();

                // The sound is placed at the beacon entity's position, looked up by its UID.
                AudioManager.PlaySound3D(SBType.Ability, "disableHeatsink", ref ClientManager.EByID[beacon].Position2D, 1f);
            }
        }

        public override float ShouldActivateUniqueLogic( AIShip ai )
        {
            // A TargetUID of 0 means no target, so the score is 0.
            if (ai.TargetUID != 0)
            {
                // The score grows with the beacon count and the target's heat ratio: 4 beacons ×
                // 0.35 × a ratio of 0.5 gives 0.7.
                return ai.NumBeacons * 0.35f * ClientManager.EByID[ai.TargetUID].Statistics.Heat.CurrentRatio;
            }
            return 0;
        }

        public override Ability Clone()
        {
            // Passing GlobalCooldown and ID keeps the clone's identity equal to the template's.
            return new SabotageHeatSink(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID, Range, DurationPerBeacon);
        }
    }
}
