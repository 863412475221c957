/*
 * Fires at each entity marked by beacons, where BeaconTargets maps an entity UID to its beacon
 * count. Each target loses a fraction of its current hull, plus shield when it can shield, equal
 * to RatioPerBeacon times its beacon count, capped at MaxDamage. The line, crosshair, particle and
 * emitter effects also scale with the beacon count. For AI decisions, the same fraction is applied
 * to each target's health and summed as a multiple of a fixed 400-damage threshold.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Gameplay.Abilities.GeminiConsumeAbilities
{
    #region Class: FractionalCannon

    public class FractionalCannon : GeminiConsumeAbility
    {
        #region Fields

        private const float MaxEffectiveMannedHP = 2000;

        public const float MaxDamage = 2000;

        /// <summary>
        /// AIDamageThreshold is a const, so this initializer sees 400 despite the declaration order
        /// and yields 0.0025.
        /// </summary>
        private static readonly float AIDamageThresholdReciprocal = 1 / AIDamageThreshold;

        private const float AIDamageThreshold = 400;

        public float RatioPerBeacon;

        #endregion Fields

        public FractionalCannon(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost,
            float heatCost, float shieldCost, float hullCost, byte payload, float range, float ratioPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, range)
        {
            RatioPerBeacon = ratioPerBeacon;
        }

        protected FractionalCannon(string name, AbilityType type, AbilityAlignment alignment, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost,
            byte payload, float globalCooldown, ushort id, float range, float ratioPerBeacon)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, hullCost, payload, globalCooldown, range, id)
        {
            RatioPerBeacon = ratioPerBeacon;
        }

        #region Methods

        protected override void DoBeaconHitLogic()
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            foreach (ushort victim in BeaconTargets.Keys)
            {
                Entity e = ClientManager.EByID[victim];

                float health = 0f;

                // Shield counts toward the damage base only for entities whose CanShield is at
                // least 1; otherwise hull alone is used.
                if (e.CanShield >= 1)
                {
                    health = e.Statistics.Shield.Current;
                }

                health += e.Statistics.Hull.Current;

                Color lineColor = new Color(255, 180, 255, 160);

                // E.g. shield 300, hull 700, RatioPerBeacon 0.1 and 3 beacons deal 1000 * 0.3 =
                // 300, and no single hit exceeds 2000, with the hit direction pointing from victim
                // to owner.
                e.DealDirectDamage(this, Math.Min(health * (RatioPerBeacon * BeaconTargets[victim]), MaxDamage), OwnerUID,
                                   owner.Position2D - e.Position2D);

                // The line's width grows with beacon count, at 1.5 per beacon.
                LineBatch.AddAttachedLine(owner, e, (BeaconTargets[victim] * 1.5f), 1f, lineColor, LineDataManager.FractionLine, 1f, 1f, 0, 1f);

                AudioManager.PlaySoundOnRay(SBType.Shot, "fractionalShot", owner.Position2D, e.Position2D);

                // Three crosshairs mark the victim: one at the beacon count's full size and two at
                // half size.
                ClientManager.AddAnimatedSprite("crossHair", 0, BlendType.Additive, lineColor, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 1f, 0f, BeaconTargets[victim], BeaconTargets[victim], 0f, 0f, 0f, MathHelper.PiOver4, 0.1f, e);
                ClientManager.AddAnimatedSprite("crossHair", 0, BlendType.Additive, lineColor, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 1f, 0f, BeaconTargets[victim] * 0.5f, BeaconTargets[victim] * 0.5f, 0f, 0f, 1f, 0f, 0.2f, e);
                ClientManager.AddAnimatedSprite("crossHair", 0, BlendType.Additive, lineColor, 255, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 1f, 0f, BeaconTargets[victim] * 0.5f, BeaconTargets[victim] * 0.5f, 0f, 0f, -1f, 0f, 0.2f, e);

                ParticleCreator.Burst(e.Position2D, Vector2.Zero, BurstDataManager.E_Fractional, lineColor, e.BoundingSphere.Radius * BeaconTargets[victim] * 0.5f, 1f, 0, BeaconTargets[victim] * 0.25f, false);
                // The last argument shrinks as beacons add up, e.g. 1 beacon gives 0.5 and 3
                // beacons give 0.25.
                ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_PowerUp, 3, TempEmitterDataManager.PowerUp, lineColor, e, e.BoundingSphere.Radius * 3f, 1f / (BeaconTargets[victim] + 1)).Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["binary"];
            }
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            float damageRatio = 0;
            Entity e;
            foreach (ushort victim in BeaconTargets.Keys)
            {
                e = ClientManager.EByID[victim];

                // Entities with no owning UID are scored on absolute maximum hull and shield,
                // while owned ones use current values, and both add shield without the CanShield
                // check or MaxDamage cap used on hit.
                if (e.UIDofOwner == 0)
                {
                    damageRatio += (e.Statistics.Hull.AbsoluteMax + e.Statistics.Shield.AbsoluteMax) * BeaconTargets[victim] * RatioPerBeacon * AIDamageThresholdReciprocal;
                }
                else
                {
                    damageRatio += (e.Statistics.Hull.Current + e.Statistics.Shield.Current) * BeaconTargets[victim] * RatioPerBeacon * AIDamageThresholdReciprocal;
                }
            }
            // E.g. current hull 800 plus shield 200, 2 beacons and ratio 0.1 score 1000 * 0.2 /
            // 400 = 0.5, and 1.0 means the estimate reaches the threshold.
            return damageRatio;
        }

        public override Ability Clone()
        {
            return new FractionalCannon(Name, Type, Alignment, Cooldown, EnergyCost, HeatCost, ShieldCost,
                HullCost, MaxPayload, GlobalCooldown, ID, Range, RatioPerBeacon);
        }

        #endregion Methods
    }

    #endregion Class: FractionalCannon
}
