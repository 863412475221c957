/*
 * A homing energy orb that drifts outward along its starting direction, then turns back toward the
 * entity that fired it and dies on reaching it or once that entity is no longer live. Its death
 * applies a stat effect to that owner. The byte Index picks the orb's tint, stat type and stat
 * amount from parallel HarnessEnergy tables, so it must be a valid index into each of them. Each
 * constructor stores Index before calling DoIndexInitialize, because the emitter and sprite set up
 * there read the tint chosen by Index.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class HarnessEnergyOrb : Projectile
    {
        /// <summary>
        /// Position in the HarnessEnergy tables: Tints, StatTypes and StatAmounts are each read at
        /// this index.
        /// </summary>
        public byte Index;

        public HarnessEnergyOrb(ushort ownerUID, ProjectileAbility ability, byte index)
            : base(ownerUID, ability)
        {
            Index = index;
            // Must follow the assignment above, since DoIndexInitialize looks up the tint by
            // Index.
            DoIndexInitialize();
        }

        public HarnessEnergyOrb(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, byte index)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Index = index;
            DoIndexInitialize();
        }

        public HarnessEnergyOrb(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, byte index)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Index = index;
            DoIndexInitialize();
        }

        protected override void Initialize()
        {
            AnimType = AnimationType.Loop;
            BlendMode = BlendType.Additive;

            // Infinite mass and CanBeKilled false keep the orb alive until Update decides it has
            // reached its owner.
            Mass = float.MaxValue;
            CanBeKilled = false;

            // Zero hit counts on both sides; FriendlyHitLogic below is also empty, so any effect
            // comes from OnDeathMedia.
            HitsFriendly = 0;
            HitsEnemy = 0;

            AudioManager.PlaySmartSound3D(SBType.Loop, "kratosOrbs", this);
        }

        private void DoIndexInitialize()
        {
            TintColor = HarnessEnergy.Tints[Index];
            // Launch speed is the full SpeedCap along the facing that the base constructor set up.
            Velocity = FaceDirection * SpeedCap;

            // Trail emitter and looping sprite both use the orb's tint and its Lifetime, and are
            // both given this orb as an argument.
            VStreamBatch.AddEmitter(
                Lifetime,
                0.5f,
                "sineDouble",
                BlendType.Additive,
                this,
                TintColor,
                TintColor,
                1f,
                VStreamData.Engine,
                0.5f,
                0f,
                1f,
                0f,
                0f,
                0f,
                -1f,
                1f,
                0f,
                StealthAlphaMultiplier,
                0f,
                1f,
                1f,
                0f,
                true,
                true,
                float.MinValue
            );

            ClientManager.AddAnimatedSprite(
                "alienFire",
                AnimationType.Loop,
                BlendType.Additive,
                TintColor,
                255,
                ref TDManager.ScaleAlphaRotationZero,
                StealthAlphaMultiplier,
                ref TDManager.ScaleAlphaRotationZero,
                StealthAlphaMultiplier,
                Lifetime,
                1f,
                1f,
                0f,
                0f,
                0f,
                (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi,
                MathHelper.Lerp(-0.2f, 0.2f, (float)ClientManager.Rand.NextDouble()),
                this,
                (byte)ClientManager.Rand.Next(SpriteSheetManager.ProjectileSheet.Animations["alienFire"].Locations.Length)
            );
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //after a little bit, become seeking
            if (Lifetime - LifetimeRemaining >= UpdatePacketLifetimeRemainingCutOff)
            {
                // Elapsed time is Lifetime minus LifetimeRemaining; past the cutoff the orb steers
                // at the owner every update.
                Entity owner = ClientManager.EByID[OwnerUID];

                Vector2 diff = owner.Position2D - Position;

                // Epsilon keeps the division below finite if the orb sits exactly on the owner's
                // position.
                float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y) + MathUtil.Epsilon;

                // Normalizes the offset: for diff (3, 4), dist is about 5, giving (0.6, 0.8), then
                // scaled to SpeedCap.
                diff.X /= dist;
                diff.Y /= dist;

                Velocity = diff * SpeedCap;

                // Touching counts as centre distance within the sum of both bounding radii; a dead
                // owner also ends the orb.
                if (dist <= owner.BoundingSphere.Radius + BoundingSphere.Radius || owner.Live == 0)
                {
                    // Undoes the false set in Initialize immediately before calling Kill.
                    CanBeKilled = true;
                    Kill(false);
                }
            }

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        //very simple quick onDeathMedia effects
        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_CircleOfCircles, TintColor, Scale * 0.5f, 1f, 0, 1f, false);
            AudioManager.PlaySound3D(SBType.UI, "orbPickUp", ref Position);

            //artificial smart effect statistic
            Entity owner = ClientManager.EByID[OwnerUID];
            // The owner's ability at this projectile's AbilityID is passed through to
            // SmartEffectStatistic along with the stat.
            Ability ability = owner.Abilities[AbilityID];

            // Index selects both the stat type and the amount granted to the owner.
            var stat = HarnessEnergy.StatTypes[Index];
            float amount = HarnessEnergy.StatAmounts[Index];

            owner.SmartEffectStatistic(ability, stat, amount, OwnerUID);
        }

        /// <summary>
        /// Deliberately empty override: hitting a friendly does nothing for this orb.
        /// </summary>
        protected override void FriendlyHitLogic(ushort friendlyUID, Vector2 relativeHitPosition)
        {

        }
    }
}
