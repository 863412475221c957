/*
 * Grants an ability that can only fire while the owner's heat ratio is at or above 1. The local
 * activation then sets current heat to twice its absolute maximum. Both local and remote
 * activation attach a looping orange reticle sprite to the owner, timed to its overheat duration.
 * The AI weighting favours firing when venting the current heat would take long compared with the
 * overheat duration, when the target is far away and when little damage was taken recently.
 */
namespace CydeTia.Gameplay.Abilities.FieldAbilities
{
    using System;
    using CydeTia.Gameplay.Entities;
    using CydeTia.Gameplay.Entities.Ships.AIShips;
    using CydeTia.Gameplay.EventSystem;
    using CydeTia.GUI;
    using CydeTia.Util;

    using MathHelper = Microsoft.Xna.Framework.MathHelper;

    public class ForcedVenting : Ability
    {
        /// <summary>
        /// When the AI has no target this distance is used, and it sits at the midpoint of the 0 to
        /// 1750 range. 875 / 1750 gives 0.5, which is what the cubic spline receives.
        /// </summary>
        private static readonly float HalfSafeDistance = 875f;

        private const float SafeDistanceRecip = 1f / 1750f;
        /// <summary>
        /// Scales the vent-time to overheat-duration ratio down by ten before it enters the AI
        /// score.
        /// </summary>
        private const float RegenToVentTimeRatioRecip = 0.1f;
        /// <summary>
        /// A RecentDamage of 200 or more drives the damage factor to 0. A RecentDamage of 100
        /// halves the score.
        /// </summary>
        private const float DamageRecip = 1f / 200f;

        public ForcedVenting(String name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload)
        { }
        protected ForcedVenting(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte payload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, id)
        { }

        public override bool UniqueCanActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The non-absolute ratio must have reached 1. Any lower heat rejects the activation
            // and, if allowed, queues the error below.
            if (owner.Statistics.Heat.CurrentRatioNonAbsolute >= 1f)
            {
                return true;
            }
            if (CanAddErrorMessage())
            {
                // The error is given a live delegate rather than a fixed value, so the shown heat
                // fraction keeps following Current / Max while the message is displayed.
                AddErrorMessage(ErrorMessage.AbilityMustBeRunningHot, new FloatDelegate(() =>
                {
                    return owner.Statistics.Heat.Current / owner.Statistics.Heat.Max;
                }), 0f);
            }
            return false;
        }

        public override void Activate()
        {
            CommonActivate();
            // Only the local path changes heat. ActivateRemote runs just the shared visual.
            ClientManager.EByID[OwnerUID].Statistics.Heat.Current = ClientManager.EByID[OwnerUID].Statistics.Heat.AbsoluteMax * 2f;
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            CommonActivate();
        }

        private void CommonActivate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // The timing values 0.2, OverheatDuration.Max − 0.4 and 0.2 add up to
            // OverheatDuration.Max. The rotation step 2π / (Max × 60) spreads one full turn over
            // Max × 60 steps, so a 5 s overheat gives 300 steps.
            ClientManager.AddAnimatedSprite("reloadReticleInside", Graphics.TwoDimensional.SpriteSheets.AnimationType.Loop, Graphics.ThreeDimensional.ParticleSystem.Particles.BlendType.Alpha, new Microsoft.Xna.Framework.Color(255, 120, 30), 255, ref Graphics.ThreeDimensional.Sprite3D.TDManager.ScaleAlphaRotationZero,
                0.2f, ref Graphics.ThreeDimensional.Sprite3D.TDManager.ScaleAlphaRotationZero, 0.2f, owner.Statistics.OverheatDuration.Max - 0.4f, 2f, 2f,
                0f, 0f, 0f, (float)Math.PI * 0.25f, (float)Math.PI * 2f / (owner.Statistics.OverheatDuration.Max * 60f), owner, 0);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // The absolute value keeps the rate positive. Epsilon keeps the later division finite
            // when heat regen is zero.
            float rechargeRate = Math.Abs(ai.Statistics.Heat.AbsoluteRegen * ai.Statistics.Heat.AbsoluteRegenMultiplier) + MathUtil.Epsilon;
            float currentHeat = ai.Statistics.Heat.Current;
            // This is the time, in seconds at 60 steps per second, for regen to clear current
            // heat. For example, heat 120 with a rate of 0.5 gives 120 / 30 = 4 s, and an overheat
            // duration of 2 then makes recharge 2.
            float timeToVent = currentHeat / (rechargeRate * 60f);
            float recharge = timeToVent / ai.Statistics.OverheatDuration.Max;
            float distance = HalfSafeDistance;
            if (ai.TargetUID != 0)
            {
                distance = ai.DistanceToTarget;
            }
            // With recharge 2, the factor 0.1 gives 0.2. A distance of 1750 or more clamps to 1
            // before the spline. A RecentDamage of 50 leaves a factor of 0.75. The score is
            // therefore 0.2 × spline(1) × 0.75.
            return recharge * RegenToVentTimeRatioRecip * MathUtil.CubicSplineInterpolant(MathHelper.Clamp(distance * SafeDistanceRecip, 0f, 1f)) * Math.Max(0, 1f - ai.RecentDamage * DamageRecip);
        }

        public override Ability Clone()
        {
            return new ForcedVenting(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID);
        }
    }
}
