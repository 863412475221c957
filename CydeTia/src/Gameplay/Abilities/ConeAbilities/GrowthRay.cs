/*
 * A cone ability that, on each enemy hit, applies a timed scale buff to the target and plays a
 * pulse sound. The sound's power reflects how far the target's scale multiplier has grown toward
 * MaxScale, the largest scale the cone can build up over its lifetime. MaxScale is computed in the
 * private constructor that Clone uses.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Util;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Interfaces;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Projectiles;

namespace CydeTia.Gameplay.Abilities.ConeAbilities
{
    public class GrowthRay : ConeAbility
    {
        /// <summary>
        /// Scale added per cone tick. MaxScale assumes one growth step per TickInterval for the
        /// cone's whole lifetime.
        /// </summary>
        public const float GrowthRate = .075f;

        /// <summary>
        /// The `new` modifier hides a base member of the same name. Code that holds this object as
        /// its base type reads the base member, not this field.
        /// </summary>
        new public float Duration;
        private float MaxScale;

        public GrowthRay(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            PersistentCone cone, float duration, string coneSound)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, coneSound, cone)
        {
            Duration = duration;
        }
        private GrowthRay(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, PersistentCone cone, ushort id, float duration, string coneSound)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, coneSound, cone, id)
        {
            Duration = duration;

            // Division runs before multiplication, so this is 1 + (ticks in the lifetime) ×
            // GrowthRate. For example, Lifetime 3 and TickInterval 0.5 give 6 ticks, so MaxScale =
            // 1 + 6 × 0.075 = 1.45.
            MaxScale = 1 + Cone.Lifetime / Cone.TickInterval * GrowthRate;
        }

        public override void OnEnemyHit(ushort entityUID)
        {
            // The buff duration is shortened by EstimatedLatency so that it ends closer to the
            // intended moment on remote clients.
            BuffManager.S_GrowthRayScale.Apply(OwnerUID, entityUID, Duration - EstimatedLatency);
            // Power ratio = the target's current maximum scale multiplier ÷ MaxScale, clamped to
            // [0, 1]. For example, 1.2 / 1.45 ≈ 0.83, and a target already past MaxScale plays at
            // full power.
            AudioManager.PlaySmartSound3D(SBType.Ability, SoundCueNamesV2.growthPulse, ClientManager.EByID[entityUID]).SetPowerRatio(MathHelper.Clamp(ClientManager.EByID[entityUID].Statistics.ScaleMultiplier.Max / MaxScale, 0f, 1f));
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // AI uses the ray only while its strategy is Aggressive.
            if (ai.ActiveStrategy == AIStrategy.Aggressive)
                return base.ShouldActivateUniqueLogic(ai);

            return 0;
        }

        public override Ability Clone()
        {
            // Clone goes through the private constructor so that GlobalCooldown and ID carry over
            // and MaxScale is derived from the cone.
            return new GrowthRay(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, Cone, ID,
                Duration, ConeSoundCueName);
        }
    }
}
