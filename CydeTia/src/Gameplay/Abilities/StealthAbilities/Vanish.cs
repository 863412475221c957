/*
 * Implements a stealth ability that puts its owner into stealth, applies a stealth state and a
 * strong stealth regeneration buff, drops any attached gemini beacons, and plays a sound and a
 * distortion burst. On the owner's own client it also strips stealth-impairing and
 * movement-impairing debuffs. Local activation and remote replay share one routine; only local
 * activation also runs the base ability activation. AI ships score whether to use it from how
 * close their target is and how many beacon owners are recorded on them.
 */
namespace CydeTia.Gameplay.Abilities.StealthAbilities
{
    using System;
    using Microsoft.Xna.Framework;
    using CydeTia.Audio;
    using CydeTia.Gameplay.Buffs;
    using CydeTia.Gameplay.Buffs.Enums;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships.AIShips;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

    public class Vanish : Ability
    {
        /// <summary>
        /// Seconds of stealth; it sets the buff length and, halved, the burst's length.
        /// </summary>
        public float Duration;
        /// <summary>
        /// Size passed to the activation particle burst.
        /// </summary>
        public float Radius;

        public Vanish(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float duration, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Duration = duration;
            Radius = radius;
            IsStealthAbility = true;
        }

        /// <summary>
        /// Used by Clone so the copy keeps the source's global cooldown and ID.
        /// </summary>
        private Vanish(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost,
            float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, float duration, float radius)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id)
        {
            Duration = duration;
            Radius = radius;
        }

        public override void Activate()
        {
            // Shared effects run before base activation on the owner's client.
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // Remote replay runs only the shared effects.
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity src = ClientManager.EByID[OwnerUID];
            src.SetStealthAmounts(1f);

            if (src.IsLocal == 1)
            {
                // The two debuff removals run between Begin and EndSynchedUnapply, only where the
                // owner is local.
                BuffManager.BeginSynchedUnapply();
                // If there's a stealth impare on the src, remove it.
                src.RemoveDebuffsByType(BuffType.StealthImpare, 99999);

                // If there's a movement impare on the src, remove it.
                src.RemoveDebuffsByType(BuffType.MoveImpare, 99999);
                BuffManager.EndSynchedUnapply();
            }

            // Regardless of locality, any attached geminis are removed.
            src.ClearAttachedGeminiBeacons();

            // The estimated latency is taken off the buffs' length: a Duration of 5 with 0.2
            // latency gives 4.8 seconds.
            float buffDuration = Duration - EstimatedLatency;
            BuffManager.State_Stealth.Apply(OwnerUID, OwnerUID, buffDuration, 0, 0);
            BuffManager.S_StealthRegenStrong.Apply(OwnerUID, OwnerUID, buffDuration, 0, 0);

            AudioManager.PlaySmartSound3D(SBType.Ability, "stealth", ClientManager.EByID[OwnerUID], 1f);
            // The burst moves at twice the owner's velocity and lasts half of Duration.
            ParticleCreator.Burst(ActivationPosition, src.SimulationState.Velocity * 2f,
                BurstDataManager.E_DistortSphere, Color.White, Radius, Duration * 0.5f, 0, 2.0f, false);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float chance = 0;

            if (ai.TargetUID != 0)
            {
                // Adds proximity weight: at distance 200 it is 1 - 200/500 = 0.6 times the
                // maneuver multiplier, and 0 at 500 or beyond.
                chance += Math.Max(0, 1 - ai.DistanceToTarget / 500f) * ai.ManueverResponseMultiplier();
            }

            // Each recorded beacon owner adds half the piloting skill: 2 owners at Piloting 0.8
            // add 0.8. The sum is not capped at 1.
            chance += ai.BeaconOwnerUIDs.Count * 0.5f * ai.Piloting;

            return chance;
        }

        public override Ability Clone()
        {
            return new Vanish(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload,
                GlobalCooldown, ID, Duration, Radius);
        }
    }
}
