/*
 * Turns the owner's energy into shield and pays for it with a self-applied Disable and ShieldDown
 * period that grows with the amount converted. The local owner works out that period and keeps it
 * in Duration, which WriteUniqueActivationData sends. Remote copies read it back, shorten it by
 * EstimatedLatency, and apply the same states and effects. Activation is allowed only while
 * shields work and sit below 90 percent.
 */
using System;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items;
using CydeTia.GUI;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Abilities.DefensiveAbilities
{
    public class RechargeShields : Ability
    {
        #region Data

        #region Settable Fields

        /// <summary>
        /// Shield gained per point of energy spent.
        /// </summary>
        public float ConversionRatio;

        /// <summary>
        /// Seconds of disable per 100 shield converted.
        /// </summary>
        public float DisableDurationPer100Shield;

        #endregion Settable Fields
        #region Unsettable Fields

        /// <summary>
        /// Disable length of the latest activation: set in CommonActivate on the owner's machine,
        /// or read from an activation packet.
        /// </summary>
        protected float Duration;

        #endregion Unsettable Fields
        #region Constants

        /// <summary>
        /// With no target the AI assumes a distance of 1000; times SafeDistanceRecip (1 / 2000)
        /// that gives 0.5, halfway along the spline's 0 to 1 input.
        /// </summary>
        private static readonly float HalfSafeDistance = 1000;
        /// <summary>
        /// DamageRecip means 200 recent damage drives the AI score to zero.
        /// </summary>
        private static readonly float SafeDistanceRecip = 5e-4f, DamageRecip = 5e-3f;

        #endregion Constants

        #endregion Data

        public RechargeShields(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
            float heatCost, float shieldCost, float hullCost, byte payload,
            float disableDurationPer100Shield, float conversionRatio)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        {
            DisableDurationPer100Shield = disableDurationPer100Shield;
            ConversionRatio = conversionRatio;
        }

        protected RechargeShields(String name, AbilityType type, AbilityAlignment alignment, float cooldown,
            float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown,
            ushort id,
            float disableDurationPer100Shield, float conversionRatio)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown,
                id)
        {
            DisableDurationPer100Shield = disableDurationPer100Shield;
            ConversionRatio = conversionRatio;
        }

        #region Usage

        public override bool UniqueCanActivate()
        {
            Entity user = ClientManager.EByID[OwnerUID];
            // Both must hold. The error below says which one failed.
            if (user.CanShield >= 1 && user.Statistics.Shield.CurrentRatio < 0.9f)
            {
                return true;
            }

            if (CanAddErrorMessage())
            {
                if (user.CanShield < 1)
                {
                    // Progress comes from the ShieldsDown debuff with the most time left; if there
                    // is none, the message has no progress.
                    FloatDelegate info = null;
                    Buff effect = Buff.GetHighestDurationLeftOfType(BuffType.ShieldsDown, user.Debuffs);
                    if (effect != null)
                        info = () => { return 1.0f - effect.LifeRatio; };
                    AddErrorMessage(ErrorMessage.AbilityShieldsDisabled, info);
                }
                else
                {
                    AddErrorMessage(ErrorMessage.AbilityWouldHaveNoEffect);
                }
            }

            return false;
        }

        public override void Activate()
        {
            // CommonActivate runs before base.Activate, so Duration already holds this
            // activation's value by then.
            CommonActivate();
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity user = ClientManager.EByID[OwnerUID];

            AudioManager.PlaySound3D(SBType.Ability,
                "flashUp",
                ref ActivationPosition, 1.0f);

            // Missing shield and available energy both limit the conversion. With ConversionRatio
            // 2 and 100 energy, a shield at 300/500 gains 200 for all 100 energy; one at 450/500
            // gains 50 for 25 energy.
            float initialEnergy = user.Statistics.Energy.Current;
            float remainingShield = user.Statistics.Shield.Max - user.Statistics.Shield.Current;
            float requestedShield = initialEnergy * ConversionRatio;
            float shieldToConvert = Math.Min(remainingShield, requestedShield);
            float energyToRemove = shieldToConvert / ConversionRatio;

            user.Heal(this, shieldToConvert, OwnerUID, false, true);
            user.EffectStatistic(StatType.Energy, -energyToRemove, OwnerUID, true);

            // Remote copies use the packet's Duration minus the estimated latency. The local owner
            // replaces it with DisableDurationPer100Shield * converted / 100 (2 per 100 and 200
            // converted gives 4 s) and keeps it for the packet.
            float duration = Duration - (float)EstimatedLatency;
            if (user.IsLocal == 1)
            {
                duration = DisableDurationPer100Shield * shieldToConvert * 0.01f;
                Duration = duration;
            }

            // Both states and all three sprites share one duration; the two attract sprites differ
            // only in the sign of their last argument.
            BuffManager.State_Disable.Apply(OwnerUID, OwnerUID, duration, 0, 0);
            BuffManager.State_ShieldDown.Apply(OwnerUID, OwnerUID, duration, 0, 0);
            ClientManager.AddAnimatedSprite("ringAnim",
                AnimationType.Stop, BlendType.Additive, DrawUtil.TargetReticleGreen, 255,
                ref TDManager.AlphaRotationZero, 0.5f, ref TDManager.ScaleAlphaRotationZero, 0.25f,
                duration, 1.5f, 1.5f, 0, 0, 0, 0, 0,
                user);
            ClientManager.AddAnimatedSprite("attract",
                AnimationType.Stop, BlendType.Additive, DrawUtil.TargetReticleGreen, 255,
                ref TDManager.AlphaRotationZero, 0.5f, ref TDManager.ScaleAlphaRotationZero, 0.25f,
                duration, 2, 2, 0, 0, 0, 0, 0.025f,
                user);
            ClientManager.AddAnimatedSprite("attract",
                AnimationType.Stop, BlendType.Additive, DrawUtil.TargetReticleGreen, 255,
                ref TDManager.AlphaRotationZero, 0.5f, ref TDManager.ScaleAlphaRotationZero, 0.25f,
                duration, 2, 2, 0, 0, 0, 0, -0.025f,
                user);

            ClientManager.EByID[OwnerUID].FlashShields(1.0f);
        }

        #endregion Usage
        #region Network

        public override void WriteUniqueActivationData()
        {
            NetManager.Writer.WriteAsHalfSingle(Duration);
        }

        public override void ReadActivationPacket()
        {
            Duration = NetManager.Reader.ReadHalfSingle();
        }

        #endregion Network
        #region AI

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // Scores by the share of max energy a cast would spend now, using the conversion from
            // CommonActivate: spending 25 of 200 gives 0.125.
            float initialEnergy = ai.Statistics.Energy.Current;
            float remainingShield = ai.Statistics.Shield.Max - ai.Statistics.Shield.Current;
            float requestedShield = initialEnergy * ConversionRatio;
            float shieldToConvert = Math.Min(remainingShield, requestedShield);
            float energyToRemove = shieldToConvert / ConversionRatio;
            float effectiveRatio = energyToRemove / ai.Statistics.Energy.Max;

            float dist = HalfSafeDistance;

            //Check if the AI has a target.
            if (ai.TargetUID != 0)
            {
                dist = ai.DistanceToTarget;
            }

            // The last factor falls linearly with recent damage: 100 halves the score and 200 or
            // more zeroes it.
            return effectiveRatio *
                   MathUtil.CubicSplineInterpolant(MathHelper.Clamp(dist * SafeDistanceRecip, 0, 1))
                   * Math.Max(0, 1 - ai.RecentDamage * DamageRecip);
        }

        #endregion AI
        #region Memory

        public override Ability Clone()
        {
            return new RechargeShields(Name, Type, Alignment,
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost,
                MaxPayload, GlobalCooldown, ID,
                DisableDurationPer100Shield, ConversionRatio);
        }

        #endregion Memory
    }
}
