/*
 * Defines a projectile that flies straight at full speed and hits only enemies. Initialize sets
 * its mass, hit flags and velocity, then starts a looping sound and attaches two particle
 * emitters, a randomly chosen coffin model and two lens streak sprites. Update keeps rotation and
 * facing aligned with velocity before the base update runs, and OnDeathMedia plays an impact sound
 * with two bursts at the death position.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Projectiles.Normal
{
	public class FireCoffin : Projectile
	{
        /// <summary>
        /// Shared by the surge emitter and both streak sprites; OnDeathMedia builds the same color
        /// again on its own.
        /// </summary>
        private static Color Tint = new Color(255, 180, 120, 255);

        public FireCoffin(ushort ownerUID, ProjectileAbility ability) 
            : base(ownerUID, ability) { }
        public FireCoffin(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }
        public FireCoffin(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }

        protected override void Initialize()
        {
            Mass = 8;

            // The projectile's own TintColor is the reticle green, not Tint.
            TintColor = DrawUtil.TargetReticleGreen;

            // Flags are integers: 0 ignores friendly entities and 1 hits enemies.
            HitsFriendly = 0;
            HitsEnemy = 1;

            RotateToFaceDirection();
            // Starts at full SpeedCap along FaceDirection.
            Velocity = FaceDirection * SpeedCap;

            AudioManager.PlaySmartSound3D(SBType.Loop, "longbow", this, 1f);

            // Both emitters receive float.MaxValue as their time argument. The dark gray one at
            // 0.4 scale uses UpdatePacketLifetimeRemainingCutOff as its last value, while the
            // surge one at 0.8 scale uses a fixed 1.2.
            ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat, float.MaxValue,
                TempEmitterDataManager.Overheat, Color.DarkGray, this, Scale * 0.4f, UpdatePacketLifetimeRemainingCutOff);

            ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, float.MaxValue,
                TempEmitterDataManager.SageSurge, Tint, this, Scale * 0.8f, 1.2f);

            bool on = true;
            // Next(n) returns an index from 0 to n−1, so any coffin model may be chosen, and a new
            // pick is made for each projectile.
            ClientManager.AddAttachedModel(this, SimpleModelManager.GetModelByName(HullManager.CoffinNames[ClientManager.Rand.Next(HullManager.CoffinNames.Length)]),
               Color.White, BlendType.Alpha, Lifetime, Scale, Scale, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0,//centered and not spinning
               on, 0.35f);

            // Two streak sprites that differ only in size (5 and 3) and in the value that follows
            // (0.075 and 0.15).
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop, BlendType.Additive, Tint, 255,
                ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, Lifetime, 5, 5, 0, 0, 0, 0, 0.075f, this, 0);

            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop, BlendType.Additive, Tint, 255,
               ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, 0.2f, Lifetime, 3, 3, 0, 0, 0, 0, 0.15f, this, 0);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Rotation is derived from the current velocity on every update, and FaceDirection is
            // then synced to that rotation before the base update moves the projectile.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia()
        {
            AudioManager.PlaySound3D(SBType.Ability,
                "heatCanisterHit", Position, 1f);
            // The heat wave uses the full ImpactRadius and the combustion burst about two thirds
            // of it, so a radius of 30 gives about 20.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_HeatWave, Color.White, ImpactRadius, 1f, 0, 0.5f, false);
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Combust,
                new Color(255, 180, 120, 255), ImpactRadius * 0.666f, 1f, 1, UpdatePacketLifetimeRemainingCutOff, false);
        }
	}
}
