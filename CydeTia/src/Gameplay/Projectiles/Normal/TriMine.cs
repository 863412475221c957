/*
 * Runs a mine that is launched along its facing, slows under friction each update, and carries a
 * light sprite whose alpha pulses with elapsed lifetime. It hits enemies only. On death it shows
 * two implosion bursts and four sprites parented to a node at the death spot, and plays an
 * explosion sound. All three constructors repeat the same flash and velocity setup, so a change to
 * one must be mirrored in the others.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ConeSystem.Cones;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
	public class TriMine : Projectile
	{
        /// <summary>
        /// Per-step velocity factor, adjusted to the frame's timeSmooth by
        /// MathUtil.FrictionSubjectToTimeSmooth; below 1 the mine coasts to a stop.
        /// </summary>
        public float Friction;
        /// <summary>
        /// Created by AddLighting; Update rewrites its alpha and rotation every frame.
        /// </summary>
        public AnimatedSprite Light;
        public byte FlashSpeed;
        /// <summary>
        /// After construction, half the caller's range scaled to 0–255: the alpha swing above and
        /// below FlashBase.
        /// </summary>
        public float FlashRange;
        /// <summary>
        /// 255 × (1 − range / 2), the centre of the pulse. Example: flashRange 0.4 gives FlashRange
        /// 51 and FlashBase 204, so alpha moves between 153 and 255.
        /// </summary>
        private float FlashBase;

        public TriMine(ushort ownerUID, ProjectileAbility ability, float friction, byte flashSpeed, float flashRange, float initialSpeed, string lightAnimation)
            : base(ownerUID, ability)
        {
            Friction = friction;
            FlashSpeed = flashSpeed;
            // FlashBase must come from the halved range before either value is scaled, which makes
            // the pulse peak FlashBase + FlashRange equal 255.
            FlashRange = (flashRange * .5f);
            FlashBase = (1f - FlashRange);
            FlashBase *= 255f;
            FlashRange *= 255f;
            // The only push the mine gets; Update afterwards only reduces it.
            Velocity = FaceDirection * initialSpeed;

            AddLighting(lightAnimation);
        }
        public TriMine(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, byte flashSpeed, float flashRange, float initialSpeed, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            FlashSpeed = flashSpeed;
            FlashRange = (flashRange * .5f);
            FlashBase = (1f - FlashRange);
            FlashBase *= 255f;
            FlashRange *= 255f;
            Velocity = FaceDirection * initialSpeed;

            AddLighting(lightAnimation);
        }
        public TriMine(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, byte flashSpeed, float flashRange, float initialSpeed, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            FlashSpeed = flashSpeed;
            FlashRange = (flashRange * .5f);
            FlashBase = (1f - FlashRange);
            FlashBase *= 255f;
            FlashRange *= 255f;
            Velocity = FaceDirection * initialSpeed;

            AddLighting(lightAnimation);
        }

        protected override void Initialize()
        {
            TintColor = Color.White;
            // Damages enemies only, never friendly entities.
            HitsFriendly = 0;
            HitsEnemy = 1;

            RotateToFaceDirection();

            var owner = ClientManager.EByID[OwnerUID];
            AngularVelocity = .125f;
            Mass = 8f;
        }

        private void AddLighting(string lightAnimName)
        {
            // The light outlives the mine by 15, is given the mine as parent, and starts in the
            // faction tint at full alpha, which Update then overrides.
            Light = ClientManager.AddAnimatedSprite(lightAnimName, 0, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint, 255, ref TDManager.ScaleAlphaRotationZero, 0f, ref TDManager.ScaleAlphaRotationZero, 0f, Lifetime + 15, 1f, 1f, 0f, 0f, 0f, 0f, 0f, this);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Cosine of elapsed lifetime times FlashSpeed, so at zero elapsed the alpha starts at
            // its peak of 255.
            Light.Tint.A = (byte)(Math.Cos((Lifetime - LifetimeRemaining) * FlashSpeed) * FlashRange + FlashBase);
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
            Light.Rotation = Rotation;
            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia()
        {
            var owner = ClientManager.EByID[OwnerUID];
            var ownerBrightTint = owner.Faction.BrightTint;
            // Both bursts scale with ImpactRadius and are dimmed by StealthAlphaMultiplier.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, Color.White, ImpactRadius * 1.075f, 1, 0, StealthAlphaMultiplier);
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_SparkImplode, ownerBrightTint, ImpactRadius * .09f, 1, 1, StealthAlphaMultiplier);
            
            // A node at the death position, sized by ImpactRadius, is passed as the parent for the
            // four sprites below.
            var dummy = ClientManager.AddIANode(Position, Vector2.Zero, Vector2.Zero, (float)ImpactRadius, 1f);

            ClientManager.AddAnimatedSprite("sageCircle", 0, BlendType.Additive, ownerBrightTint, 255, ref TDManager.Identity, 0, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, dummy);
            ClientManager.AddAnimatedSprite("lensStreakDiag", 0, BlendType.Additive, ownerBrightTint, 255, ref TDManager.Identity, 0, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, dummy);
            ClientManager.AddAnimatedSprite("lensStreakDiag", 0, BlendType.Additive, ownerBrightTint, 255, ref TDManager.Identity, 0, ref TDManager.AlphaZeroNegQuickRotate, 1f, 0f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, dummy);
            ClientManager.AddAnimatedSprite("reloadReticleInside", 0, BlendType.Additive, ownerBrightTint, 255, ref TDManager.Identity, 0, ref TDManager.AlphaZeroQuickRotate, 1f, 0f, StealthAlphaMultiplier, StealthAlphaMultiplier, 0f, 0f, 0f, 0f, 0f, dummy);
			AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position, 1f);
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }
    }
}
