/*
 * Applies an energy chain buff from the owner to every entity in BeaconTargets when a beacon hit
 * resolves, and plays a grapple sound on each target and then on the owner. The chain lasts longer
 * the larger the number stored for each target. AI scoring weighs the distance to the target
 * against piloting skill, and Clone rebuilds a copy with the same configuration.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    public class GeminiGrappleChain : GeminiConsumeAbility
    {
        /// <summary>
        /// BaseDuration and DurationPerBeacon are the two terms of the chain duration computed in
        /// DoBeaconHitLogic.
        /// </summary>
        public float BaseDuration;
        public float DurationPerBeacon;
        private float Duration;

        public GeminiGrappleChain(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float range,
            float durationPerBeacon, float baseDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            DurationPerBeacon = durationPerBeacon;
            BaseDuration = baseDuration;
        }
        /// <summary>
        /// Used by Clone, so that GlobalCooldown and ID carry over along with the public
        /// configuration.
        /// </summary>
        protected GeminiGrappleChain(string name, AbilityType type, AbilityAlignment alignment,
            float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload,
            float globalCooldown, ushort id,
            float range,
            float durationPerBeacon, float baseDuration)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range,
            id)
        {
            DurationPerBeacon = durationPerBeacon;
            BaseDuration = baseDuration;
        }

        protected override void DoBeaconHitLogic()
        {
            NetManager.GetAccurateLatency(OwnerUID, NetworkActivationTime);

            foreach (ushort UID in BeaconTargets.Keys)
            {
                // The duration is BaseDuration plus DurationPerBeacon times the value stored for
                // this target; for example, base 2, per-beacon 0.5 and a stored value of 3 give
                // 3.5.
                BuffManager.G_EnergyChain.Apply(OwnerUID, UID, BaseDuration + DurationPerBeacon * BeaconTargets[UID]);

                AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[UID]);
            }

            // Played once on the owner after the loop, so it sounds even when BeaconTargets is
            // empty.
            AudioManager.PlaySmartSound3D(SBType.Ability, "grappleHard", ClientManager.EByID[OwnerUID]);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Without a target the AI score is zero.
            if (ai.TargetUID == 0) return 0;

            // The score is the smaller of the range fraction and piloting skill: distance 600 with
            // Range 800 and Piloting 0.9 gives min(0.75, 0.9) = 0.75. Targets beyond Range push
            // the first term past 1, which leaves Piloting as the cap.
            return Math.Min(ai.DistanceToTarget / Range, ai.Piloting);
        }

        public override Ability Clone()
        {
            return new GeminiGrappleChain(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID,
                Range, DurationPerBeacon, BaseDuration);
        }
    }
}
