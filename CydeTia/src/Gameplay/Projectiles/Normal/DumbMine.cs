/*
 * Projectile mine that starts with its owner's velocity, slows under friction, and arms itself
 * after a set time, with an attached animated light that shows its state. Each constructor
 * converts the flash range into byte-alpha terms and creates the light, and Initialize sets up
 * tint, hit flags, motion and mass. Each Update arms the mine once enough lifetime has passed,
 * fades the light in before arming and pulses it afterwards, then applies friction and defers to
 * the base update. On death the mine bursts fire particles and plays an explosion sound.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class DumbMine : Projectile
    {
        #region Fields

        /// <summary>
        /// Passed, together with the frame's time smoothing, to
        /// MathUtil.FrictionSubjectToTimeSmooth; the result scales Velocity on every update.
        /// </summary>
        public float Friction;
        /// <summary>
        /// Elapsed lifetime (Lifetime minus LifetimeRemaining) at which the mine arms, in the same
        /// units as Lifetime.
        /// </summary>
        public float TimeToActivate;

        public AnimatedSprite Light;

        /// <summary>
        /// Multiplies the time since arming inside the cosine, so higher values make the light
        /// pulse faster.
        /// </summary>
        public byte FlashSpeed;
        /// <summary>
        /// Set together with HitsEnemy = 1 when the mine arms; nothing in this class clears it.
        /// </summary>
        public bool Armed;

        /// <summary>
        /// After construction this holds the pulse's half-amplitude in alpha units.
        /// </summary>
        public float FlashRange;
        private float FlashBase;

        #endregion

        #region Constructors

        public DumbMine(ushort ownerUID, ProjectileAbility ability, float friction, float activationTime, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ability)
        {
            Friction = friction;
            TimeToActivate = activationTime;
            FlashSpeed = flashSpeed;
            // A flashRange of 0.6 gives an amplitude of 0.3*255 = 76.5 and a base of 0.7*255 =
            // 178.5. The armed alpha therefore swings between about 102 and 255.
            FlashRange = flashRange * 0.5f;
            FlashBase = 1f - FlashRange;
            FlashBase *= 255;
            FlashRange *= 255;

            AddLighting(lightAnimation);
        }

        public DumbMine(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, float activationTime, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            TimeToActivate = activationTime;
            FlashSpeed = flashSpeed;
            FlashRange = flashRange * 0.5f;
            FlashBase = 1f - FlashRange;
            FlashBase *= 255;
            FlashRange *= 255;

            AddLighting(lightAnimation);
        }
        public DumbMine(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, float activationTime, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;
            TimeToActivate = activationTime;
            FlashSpeed = flashSpeed;
            FlashRange = flashRange * 0.5f;
            FlashBase = 1f - FlashRange;
            FlashBase *= 255;
            FlashRange *= 255;

            AddLighting(lightAnimation);
        }

        #endregion

        #region Methods

        protected override void Initialize()
        {
            TintColor = Color.White;
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow((float)SatelliteManager.SpriteLightIntensityValue, 0.5f));
            // Both hit flags start off; Update turns on enemy hits when the mine arms.
            HitsFriendly = 0;
            HitsEnemy = 0;
            RotateToFaceDirection();

            Entity owner = ClientManager.EByID[OwnerUID];
            // The owner's 3D Z velocity becomes the projectile's 2D Y.
            Velocity.X = owner.SimulationState.Velocity.X;
            Velocity.Y = owner.SimulationState.Velocity.Z;

            AngularVelocity = 0.045f;
            Mass = 8;
        }

        private void AddLighting(string lightAnimName)
        {
            // The light lives 15 longer than the mine and uses the owner's faction tint.
            Light = ClientManager.AddAnimatedSprite(lightAnimName, AnimationType.Loop, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint, 255, ref TDManager.ScaleAlphaRotationZero, 0f, ref TDManager.ScaleAlphaRotationZero, 0f, Lifetime + 15, 1, 1, 0, 0, 0, 0, 0, this, 0);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Checking HitsEnemy == 0 means this arming block runs only once.
            if ((Lifetime - LifetimeRemaining >= TimeToActivate) && HitsEnemy == 0)
            {
                HitsEnemy = 1;
                Armed = true;
            }

            if (!Armed)
            {
                // Linear fade-in: halfway to TimeToActivate the alpha is about 127.
                Light.Tint.A = (byte)(255 * (Lifetime - LifetimeRemaining) / TimeToActivate);
            }
            else
            {
                // The cosine equals 1 at the moment of arming, so the pulse starts at full
                // brightness (base plus range) and then dips.
                Light.Tint.A = (byte)((Math.Cos((Lifetime - LifetimeRemaining - TimeToActivate) * FlashSpeed) * FlashRange) + FlashBase);
            }

            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);

            // Keeps the light aligned with the mine's spin.
            Light.Rotation = Rotation;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(Position, new Vector3(Velocity.X, 0f, Velocity.Y), BurstDataManager.E_Fire, Color.White, Scale, 1f, 0, 1f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position, 1f);
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }

        #endregion
    }
}
