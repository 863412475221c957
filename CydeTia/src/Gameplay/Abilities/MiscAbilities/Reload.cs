/*
 * A reload ability. On activation it calls the owner's Reload, applies a reload buff lasting the
 * reload time minus the estimated latency, and attaches an inner reticle sprite to that buff. Each
 * update, local or remote, drives the sprite from the buff's elapsed time: a full turn with a
 * scale dip in the middle span, then a single end sound and reset. Both references are dropped
 * once the buff runs out. Only a local activation writes the activation packet. The AI score rises
 * when energy is low, when the target is far away and when little damage was taken recently, plus
 * a term that grows while energy stays critically low.
 */
using System;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Input;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.MiscAbilities {
    public class Reload : Ability {
        /// <summary>
        /// The AI returns a score of 0 whenever the energy ratio is above this value.
        /// </summary>
        private const float EnergyRatioThreshold = 0.3333f;
        
        //1.0 - 0.0 over 0-2000m
        private const float SafeDistanceRecip = 1f / 2000f;
        
        /// <summary>
        /// Distance assumed when the AI has no target; it maps to 0.5 on the 0 to 2000 scale.
        /// </summary>
        private static readonly float HalfSafeDistance = 1000f;
        private const float RegenToReloadTimeRatioRecip = 1f / 10f;

        //0.0 - 1.0 over 0-200 dam
        private const float DamageRecip = 1f / 200f;

        //0.0 - 1.0 over 0 - 6s  (by the end of 6 seconds, they should be using reload no matter what.
        private const float CriticalLowThreshold = 0.10f;
        private const float CriticalLowDurationRecip = 1f / 6f;
        
        public Buff Buff;
        public AnimatedSprite InnerLock;

        /// <summary>
        /// Both constants are declared with new and hide the base members of the same name.
        /// </summary>
        public new const float AnimationTransitionTime = 0.2f;
        public new const float RelativeScale = 1.75f;
        private float OriginalScale;
        public bool HasFinishedReloadAnimation;

        /// <summary>
        /// Kept across AI calls so the critical term can grow; it returns to zero as soon as energy
        /// rises above the critical threshold.
        /// </summary>
        private float TimeBelowCriticalThreshold;

        public Reload(float cooldown)
            : base("Reload", AbilityType.Defensive, AbilityAlignment.Neutral, cooldown, 0f, 0f, 0f, 0f, 0) {
           
        }

        protected Reload(float cooldown, float globalCooldown, ushort id)
            : base("Reload", AbilityType.Defensive, AbilityAlignment.Neutral, cooldown, 0f, 0f, 0f, 0f, 0, globalCooldown, id) {
           
        }

        public override void Activate() {
            CommonActivationLogic();

            WriteActivationPacket();

        }

        public override void ActivateRemote(float latency) {
            CommonActivationLogic();

        }

        private void CommonActivationLogic() {
            Entity owner = ClientManager.EByID[OwnerUID];

            AudioManager.PlaySmartSound3D(SBType.UI, "reloadStart", owner);

            HasFinishedReloadAnimation = false;

            owner.Reload(EstimatedLatency);

            // The buff is kept because CommonUpdateLogic times the whole reticle animation from
            // its Duration and DurationLeft.
            Buff = BuffManager.V_Reload.Apply(OwnerUID, OwnerUID, owner.Statistics.ReloadTime.Max - EstimatedLatency);

            InnerLock = ClientManager.AddAnimatedSprite("reloadReticleInside", AnimationType.Stop, BlendType.Alpha, Color.White, 255, ref TDManager.ScaleAlphaRotationZero, AnimationTransitionTime, ref TDManager.AlphaRotationZero, AnimationTransitionTime, owner.Statistics.ReloadTime.Max, RelativeScale, RelativeScale, 0f, 0f, 1f, 0f, 0f, Buff);
            // The starting scale is recorded so the animation can scale relative to it and restore
            // it at the end.
            OriginalScale = InnerLock.LiveTransition.Scale.X;

        }

        public override void UpdateLocalAbilityLogic() {
            CommonUpdateLogic();

            base.UpdateLocalAbilityLogic();

        }

        public override void UpdateRemoteAbilityLogic() {
            CommonUpdateLogic();

            base.UpdateRemoteAbilityLogic();

        }
        
        private void CommonUpdateLogic() {
            if (Buff != null) {
                float elapsed = Buff.Duration - Buff.DurationLeft;
                // The middle span runs from AnimationTransitionTime to Duration −
                // AnimationTransitionTime, and ratio goes from 0 to 1 across it. Example with a 3
                // s buff: the span is 0.2 to 2.8 s, and at 1.5 s the ratio is 1.3 / 2.6 = 0.5.
                if (elapsed >= AnimationTransitionTime && elapsed <= Buff.Duration - AnimationTransitionTime) {
                    float tweenTime = elapsed - AnimationTransitionTime;
                    float ratio = tweenTime / (Buff.Duration - AnimationTransitionTime * 2);

                    InnerLock.Rotation = Microsoft.Xna.Framework.MathHelper.TwoPi * ratio;

                    // cos × 0.125 + 0.875 keeps the scale between 0.75 and 1.0 of the original. It
                    // is 1.0 at both ends of the span and 0.75 at ratio 0.5.
                    InnerLock.LiveTransition.Scale.X = OriginalScale * (float)(Math.Cos(MathHelper.TwoPi * ratio) * 0.125 + 0.875);
                    InnerLock.LiveTransition.Scale.Y = InnerLock.LiveTransition.Scale.X;

                }
                else if (!HasFinishedReloadAnimation && elapsed > Buff.Duration - AnimationTransitionTime) {
                    // The flag makes the end sound and reset run once per activation;
                    // CommonActivationLogic clears it again.
                    HasFinishedReloadAnimation = true;

                    AudioManager.PlaySmartSound3D(SBType.UI, "reloadEnd", ClientManager.EByID[OwnerUID]);

                    InnerLock.LiveTransition.Scale.X = OriginalScale;
                    InnerLock.LiveTransition.Scale.Y = OriginalScale;

                    InnerLock.Rotation = MathHelper.TwoPi;

                }

                // Dropping both references stops further updates from touching the sprite until
                // the next activation.
                if (Buff.DurationLeft <= 0) {
                    Buff = null;
                    InnerLock = null;

                }

            }
            
        }

        public override float ShouldActivateUniqueLogic(AIShip ai) {
            // Don't reload unless energy is almost depleted.
            if (ai.Overpowered || ai.Statistics.Energy.CurrentRatioNonAbsolute > EnergyRatioThreshold){
                return 0f;
            }
        
            float criticalNess = 0f;
            // Below 10% energy, the time spent there accumulates across calls.
            if (ai.Statistics.Energy.CurrentRatioNonAbsolute < CriticalLowThreshold) {
                TimeBelowCriticalThreshold += ClientManager.ElapsedGameTimeSeconds;

                // Let's definitely reload at this point.
                criticalNess = TimeBelowCriticalThreshold * CriticalLowDurationRecip;
                // The term is squared, so it starts small: 3 s gives 0.5² = 0.25, and 6 s gives 1.
                // It keeps growing past 6 s.
                criticalNess *= criticalNess;

            }
            else {
                TimeBelowCriticalThreshold = 0f;

            }

            // A simple reload time formula is regentime = reloadingTime => 10 times faster reloading (Available/Regen) vs reloading.

            float avaliableReloadTime = Math.Max(MathUtil.Epsilon, ai.Statistics.Energy.Regen * ai.Statistics.Energy.RegenMultiplier);
            // Energy.Regen × RegenMultiplier is floored at Epsilon so the division below cannot
            // divide by zero. The missing amount is floored at 0.
            float amountToReload = Math.Max(0, ai.Statistics.Energy.Max - ai.Statistics.Energy.Current);

            float timeToFullReloadAfterReload = amountToReload / (avaliableReloadTime * 60f);
            // Example: with 800 energy missing and a regen product of 2, the regen time is 800 /
            // 120 ≈ 6.67. With a maximum reload time of 3, the ratio is ≈ 2.22.
            float ratioToBrokenness = timeToFullReloadAfterReload / ai.Statistics.ReloadTime.Max;

            // Safety factors.
            float safeDistance = HalfSafeDistance;
            // With a target, the real distance replaces the 1000 default.
            if (ai.TargetUID != 0) {
                safeDistance = ai.DistanceToTarget;

            }

            // The ratio is scaled by 0.1, by the spline of distance / 2000 clamped to 0..1, and by
            // the damage factor. Example: 100 recent damage gives 1 − 0.5 = 0.5, and 200 or more
            // gives 0.
            float low = ratioToBrokenness * RegenToReloadTimeRatioRecip 
                * MathUtil.CubicSplineInterpolant(MathHelper.Clamp(safeDistance * SafeDistanceRecip, 0, 1))
                * Math.Max(0, 1f - ai.RecentDamage * DamageRecip);

            // The critical term is added unscaled, so it eventually outweighs the other factors.
            return low + criticalNess;

        }

        public override Ability Clone() {
            return new Reload(Cooldown, GlobalCooldown, ID);

        }

        public override string GetIcon() {
            return "Reload";

        }

    }
}
