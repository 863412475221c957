/*
 * Implements a sage ability that applies a buff to its owner and adds a temporary -0.5 delta to
 * the client's game time multiplier. Local and remote activation both apply the S_TimeSwell buff
 * and call CreateField. CreateField splits the remaining time into ramp-in, hold and ramp-out
 * phases. It feeds those phases to the time spline and the time-slow post-process, plays a sound,
 * and registers a null-type field. Remote activation passes a ratio reduced by latency, so the
 * phases are trimmed from the front. AI scoring compares nearby enemies with nearby friendlies.
 */
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Gameplay.Fields;
using Microsoft.Xna.Framework;
using CydeTia.Util.SmartParams;
using System;
using CydeTia.Audio;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    public class TimeSwell : Ability
    {
        /// <summary>
        /// Ramp-in and ramp-out lengths that bracket Duration; the field's full length is InTime +
        /// Duration + OutTime.
        /// </summary>
        private const float InTime = 0.5f;
        private const float OutTime = 1.5f;

        public float Duration;

        public TimeSwell(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, 
            float duration) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            IsSageAbility = true;
            Duration = duration;
        }

        protected TimeSwell(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, 
            float globalCooldown, float duration, ushort id) : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        {
            Duration = duration;
        }
        
        /// <summary>
        /// The local caster applies the buff, then creates the field at full length (ratio 1), then
        /// runs the base activation.
        /// </summary>
        public override void Activate()
        {
            CommonActivate();
            CreateField(null, Vector2.Zero, 1);
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            // The ratio is the share of the full length still left after latency. For example,
            // Duration 4 gives a full length of 6, and EstimatedLatency 0.6 gives a ratio of 0.9,
            // so the field lasts 5.4.
            CreateField(null, Vector2.Zero, 1 - (EstimatedLatency / (Duration + InTime + OutTime)));
            CommonActivate();
        }
        
        public void CommonActivate()
        {
            // The buff covers the ramp-in and hold but not OutTime, shortened by EstimatedLatency;
            // owner and effected entity are both the caster.
            BuffManager.S_TimeSwell.Apply(OwnerUID, OwnerUID, Duration + InTime - EstimatedLatency, 0, 0);
        }

        public override void CreateField(IAnimated target, Vector2 position, float durationLeftRatio, float radius = 1)
        {
            float originalDuration = Duration + InTime + OutTime;
            float fieldDuration = originalDuration * durationLeftRatio;
            // A smart param spline representing the change in time. InTime, Duration, and OutTime are taken into account
            // in order to account for shifting times.
            float timeLeft = originalDuration - fieldDuration;
            // Time already elapsed is taken off InTime first, then Duration, then OutTime. With
            // full length 6, field 5.4 and elapsed 0.6: in = max(0, 0.5 - 0.6) = 0, the remaining
            // 0.1 leaves hold 3.9, and out stays 1.5, summing to 5.4.
            float sloppyInTime = Math.Max(0, InTime - timeLeft);
            timeLeft -= InTime;
            timeLeft = Math.Max(0, timeLeft);
            float sloppyDuration = Math.Max(0, Duration - timeLeft);
            timeLeft -= Duration;
            timeLeft = Math.Max(0, timeLeft);
            float sloppyOutTime = Math.Max(0, OutTime - timeLeft);
            PD_Spline timeSpline = new PD_Spline(0, -0.5f, sloppyInTime, sloppyDuration, sloppyOutTime, null, null, true);
            ClientManager.GameTimeMultiplier.AddDelta(timeSpline);
            PostProcessManager.PlayTimeSlow(ClientManager.LocalShip, sloppyInTime, sloppyDuration, sloppyOutTime);
                AudioManager.PlaySound(SBType.Ability, "timeSwellNew");
            // The target and position arguments are not used; the field has no type, sits at
            // Vector2.Zero and only tracks the owner, ability ID and remaining duration.
            Field timeSwellField = new Field(FieldType.Null, false, false, OwnerUID, ID, fieldDuration, 1, 0, Vector2.Zero, null, null, null, Color.White, "");
            ClientManager.ActiveFields.AddLast(timeSwellField);
        }

        /// <summary>
        /// Counts manned enemies and friendlies within 500 units, then clears both hit lists so the
        /// next query starts empty. Score = enemies / (friendlies + 1) * 0.5; for example, 3
        /// enemies and 1 friendly give 0.75.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            ClientManager.GetEnemyCircleCollisions(this, ai.Position2D, 500, true, true);
            FilterOutUnmannedAndObjects(HitEnemyEntityUIDs);
            ClientManager.GetFriendlyCircleCollisions(this, ai.Position2D, 500, true, true);
            FilterOutUnmannedAndObjects(HitFriendlyEntityUIDs);
            float scoreMod = ((float)HitEnemyEntityUIDs.Count / (HitFriendlyEntityUIDs.Count + 1)) * 0.5f;
            HitEnemyEntityUIDs.Clear();
            HitFriendlyEntityUIDs.Clear();
            return scoreMod;
        }

        public override Ability Clone()
        {
            return new TimeSwell(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Duration, ID);
        }

        /// <summary>
        /// Matches the buff length before latency; OutTime is excluded.
        /// </summary>
        public float TotalDuration
        {
            get { return Duration + InTime; }
        }
    }
}
