/*
 * Short-lived spark projectile launched with a given speed plus an extra inertia vector. Each
 * Update slows it with friction before the base movement runs. Initialize sets the faction tint, a
 * spinning streak sprite, a jitter trail and a looping sound. Death plays two hit bursts and a
 * sound.
 */
using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// A small blue particulate projectile.
    /// </summary>
    public class Spark : Projectile
    {
        /// <summary>
        /// Amount the spark slows over time.
        /// </summary>
        public float Friction;
        
        /// <summary>
        /// Creates a new spark.
        /// </summary>
        public Spark(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability,
            float friction, float initialSpeed, Vector2 inertia) : base(ownerUID, ref position, ref direction, ability)
        {
            // The inertia vector is added after scaling the facing by the speed: facing (1, 0),
            // speed 10 and inertia (2, 3) give velocity (12, 3).
            Friction = friction;
            Velocity.X = FaceDirection.X * initialSpeed + inertia.X;
            Velocity.Y = FaceDirection.Y * initialSpeed + inertia.Y;
            // SpeedCap is set to the launch speed alone, so the inertia is not part of it.
            SpeedCap = initialSpeed;
        }

        /// <summary>
        /// Creates a new spark.
        /// </summary>
        public Spark(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability,
            float friction, float initialSpeed, Vector2 inertia) : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            Velocity.X = FaceDirection.X * initialSpeed + inertia.X;
            Velocity.Y = FaceDirection.Y * initialSpeed + inertia.Y;
            SpeedCap = initialSpeed;
        }

        protected override void Initialize()
        {
            // Set so that it can't be killed.
            CanBeKilled = false;

            BlendMode = BlendType.Additive;
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            HitsEnemy = 1;

            // A random sample is passed through LerpExtrema to pick a spin between these bounds.
            AngularVelocity = MathUtil.LerpExtrema(-0.25f, StealthAlphaMultiplier,
                ClientManager.Rand.NextFloat(), 99);
            AudioManager.PlaySmartSound3D(SBType.Loop, "sparks", this, 1);

            // The streak sprite spins at half the projectile's rate in the opposite direction and
            // starts at a random angle.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop, BlendType.Additive,
                    TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                    StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime,
                    2.5f, 2.5f, 0.0f, 0.0f, 0.0f,
                    (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, AngularVelocity * -0.5f, this, 0);

            // The trail uses the zap texture with random jitter, and its timings are randomised
            // within the given ranges.
            VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(
                0.125f, 0.175f), "zap", BlendType.Additive,
                this, TintColor, TintColor, 1f, VStreamData.RandJitter, 1, 0, MathUtil.LerpRand(1f, 2f), 0f, 0f,
                MathUtil.LerpRand(25f, 75f),- 1, 1f, -0.25f, StealthAlphaMultiplier,
                0.5f, 1f, 1f, 0f, true, true);
        }

        /// <summary>
        /// Updates the projectile.
        /// </summary>
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Friction is applied before the base update, so each step moves with the damped
            // velocity. FrictionSubjectToTimeSmooth adjusts the factor to the frame's timeSmooth.
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
            return base.Update(timeSmooth, isPredictionUpdate);
        }
        protected override void OnDeathMedia()
        {
            // Play particles and sound.
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_LaserHit, TintColor, Scale * 1.25f, 1, 1, 0.3333f);
            // Two bursts play on top of each other at the same spot: a laser hit at 1.25 × Scale
            // and a plasma hit at Scale.
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_PlasmaHit, TintColor, Scale, 1, 1, 0.3333f);
            AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1.0f);
        }
    }
}
