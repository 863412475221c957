/*
 * A mine projectile that starts unable to hit anything, drifts with its owner's ground velocity
 * while friction slows it, and arms itself once TimeToActivate seconds of its lifetime have
 * passed. The constructors store the tuning values, convert the flash settings to byte-scaled
 * alpha, and attach an additive light sprite tinted with the owner's faction colour. Initialize
 * sets the stealth, hit and motion state. Each Update then handles arming, the light's alpha and
 * rotation, and friction before calling the base update. Explosion bursts and a sound play as
 * death media.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class StealthMine : Projectile
    {
        /// <summary>
        /// The friction to decelerate this, 0-1
        /// </summary>
        public float Friction;

        /// <summary>
        /// Time (seconds) until this can explode, in seconds.
        /// </summary>
        public float TimeToActivate;

        /// <summary>
        /// Animated sprite for any indicator lighting
        /// </summary>
        public AnimatedSprite Light;

        /// <summary>
        /// How quickly the light flashes
        /// </summary>
        public byte FlashSpeed;

        /// <summary>
        /// Whether or not this is armed and should trigger upon entities within range
        /// </summary>
        public bool Armed = false;

        /// <summary>
        /// How much the light goes above and below the base
        /// </summary>
        public float FlashRange;

        /// <summary>
        /// Base
        /// </summary>
        private float FlashBase;

        public StealthMine(ushort ownerUID, ProjectileAbility ability,
            float friction, float activationTime, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ability)
        {
            Friction = friction;

            TimeToActivate = activationTime;

            FlashSpeed = flashSpeed;

            FlashRange = flashRange;

            // FlashRange arrives as a fraction of full alpha and is turned into byte units here.
            // For example, 0.25 gives FlashBase 191.25 and FlashRange 63.75, so once armed the
            // light swings between 127.5 and 255. For any fraction, base plus range sums to
            // exactly 255.
            FlashBase = (1 - FlashRange);
            FlashBase *= (float)byte.MaxValue;
            FlashRange *= (float)byte.MaxValue;

            // The light is created after the flash fields are set. It is given a duration of
            // Lifetime + 15, so it is not cut short before the mine itself.
            AddLighting(lightAnimation);
        }

        public StealthMine(ushort ownerUID, ref Vector2 position, ref Vector2 direction,
            ProjectileAbility ability,
            float friction, float activationTime, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;

            TimeToActivate = activationTime;

            FlashSpeed = flashSpeed;

            FlashRange = flashRange;

            FlashBase = (1 - FlashRange);
            FlashBase *= (float)byte.MaxValue;
            FlashRange *= (float)byte.MaxValue;

            AddLighting(lightAnimation);
        }

        public StealthMine(ushort ownerUID, ref Vector3 position, ref Vector2 direction,
            ProjectileAbility ability,
            float friction, float activationTime, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Friction = friction;

            TimeToActivate = activationTime;

            FlashSpeed = flashSpeed;

            FlashRange = flashRange;

            FlashBase = (1 - FlashRange);
            FlashBase *= (float)byte.MaxValue;
            FlashRange *= (float)byte.MaxValue;

            AddLighting(lightAnimation);
        }

        protected override void Initialize()
        {
            IsStealth = true;

            // The white tint is scaled by the square root of the satellite sprite light intensity.
            // Its alpha is later used in Update to fade the light together with the mine.
            TintColor = Color.White;
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, .5f));

            // Both hit flags start at zero, so the mine is inert until Update flips HitsEnemy once
            // arming time is reached.
            HitsFriendly = 0;
            HitsEnemy = 0;

            RotateToFaceDirection();

            // The owner's 3D velocity lies in the XZ plane. Its Z component becomes this
            // projectile's 2D Y, the same mapping OnDeathMedia reverses when it builds a Vector3
            // from Velocity.
            Entity O = ClientManager.EByID[OwnerUID];
            Velocity.X = O.SimulationState.Velocity.X;
            Velocity.Y = O.SimulationState.Velocity.Z;

            AngularVelocity = 0.045f;

            Mass = 8;

            DoStealthAlphaLogic();
        }

        private void AddLighting(string lightAnimName)
        {
            Light = ClientManager.AddAnimatedSprite(lightAnimName, AnimationType.None, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint,
                (byte)byte.MaxValue, ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 0, Lifetime + 15, 1, 1, 0, 0, 0, 0, 0, this, 0);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //See if we are now armed
            if ((Lifetime - LifetimeRemaining) >= TimeToActivate && HitsEnemy == 0)
            {
                HitsEnemy = 1;

                Armed = true;
            }

            //Update the light
            //Not armed, keep it dimmed
            if (!Armed)
            {
                // The alpha ramps linearly while arming. For example, with TimeToActivate 2 and 1
                // second elapsed it is 127. With a TimeToActivate of 0, the mine arms in the block
                // above before this line is reached.
                Light.Tint.A = (byte)(255.0f * (Lifetime - LifetimeRemaining) / TimeToActivate);
            }
            else //Armed, alternate bright, ensure this isn't above borders
            {
                // Time is measured from the moment of arming, so the cosine starts at 1 and the
                // flash begins at full brightness. FlashSpeed multiplies that time to set the
                // oscillation rate.
                Light.Tint.A = (byte)(Math.Cos((Lifetime - LifetimeRemaining - TimeToActivate) * FlashSpeed) * FlashRange + FlashBase);
            }

            //Fade out with this
            Light.Tint.A = (byte)(Light.Tint.A *
                (TintColor.A / 255.0f));

            //Apply friction
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);

            // The mine spins at the AngularVelocity set in Initialize, and copying Rotation keeps
            // the light turning with it.
            Light.Rotation = Rotation;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia()
        {
            //Make explosions
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_DistortSphere,
                Color.White, Scale, 1, 0, 1, false);
            // The fire burst uses the mine's tint colour, while the distortion burst above is
            // drawn in white.
            ParticleCreator.Burst(Position, new Vector3(Velocity.X, 0, Velocity.Y), BurstDataManager.E_Fire,
                TintColor, Scale, 1, 0, 1, false);

            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position, 1f);
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }
    }
}
