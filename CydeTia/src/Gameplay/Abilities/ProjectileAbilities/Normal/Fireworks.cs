/*
 * Hostile, cost-free ability that launches Firework projectiles with randomized launch velocity,
 * angular velocity, speed cap and lifetime, then draws a new cooldown after each launch. The
 * constructors pass the upper bound of each range to the base and keep the lower bounds in this
 * class. Activate interpolates between the two bounds with ClientManager.Rand. Both AI methods
 * return 1.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class Fireworks : ProjectileAbility
    {
        #region Constructors

        public Fireworks(String name, float pLifetimeMin, float pLifetimeMax, float pAccelerationMin, float pAccelerationMax, float pMaxSpeedMin, float pMaxSpeedMax, float pScaleMin, float pScaleMax, String pAnimationName,
            float cooldownMin, float cooldownMax, float initialSpeedMin, float initialSpeedMax, float angVelMin, float angVelMax)
            : base(name, AbilityType.FireworksHostile, AbilityAlignment.Hostile, pLifetimeMax, pAccelerationMax, pMaxSpeedMax, pScaleMax, 0, 0, pAnimationName, cooldownMax, 0, 0, 0, 0, 0)
        {
            LifetimeMin = pLifetimeMin;
            AccelerationMin = pAccelerationMin;
            MaxSpeedMin = pMaxSpeedMin;
            ScaleMin = pScaleMin;
            CooldownMin = cooldownMin;
            CooldownMax = cooldownMax;
            InitialSpeedMin = initialSpeedMin;
            InitialSpeedMax = initialSpeedMax;
            AngVelMin = angVelMin;
            AngVelMax = angVelMax;

            // Cleared after the base constructor has run, so it overrides whatever value the base
            // set.
            IsProjectileAbility = false;
        }

        protected Fireworks(String name, float pLifetimeMin, float pLifetimeMax, float pAccelerationMin, float pAccelerationMax, float pMaxSpeedMin, float pMaxSpeedMax, float pScaleMin, float pScaleMax, String pAnimationName,
            float cooldownMin, float cooldownMax, ushort ID, float initialSpeedMin, float initialSpeedMax, float angVelMin, float angVelMax)
            : base(name, AbilityType.FireworksHostile, AbilityAlignment.Hostile, pLifetimeMax, pAccelerationMax, pMaxSpeedMax, 1, pScaleMax, 0, 0, pAnimationName, cooldownMax, 0, 0, 0, 0, 0, 0, ID)
        {
            LifetimeMin = pLifetimeMin;
            AccelerationMin = pAccelerationMin;
            MaxSpeedMin = pMaxSpeedMin;
            ScaleMin = pScaleMin;
            CooldownMin = cooldownMin;
            CooldownMax = cooldownMax;
            InitialSpeedMin = initialSpeedMin;
            InitialSpeedMax = initialSpeedMax;
            AngVelMin = angVelMin;
            AngVelMax = angVelMax;

            IsProjectileAbility = false;
        }

        #endregion

        #region Legacy Ability-Defining Methods

        public override void Activate()
        {
            // Grab the entity
            Entity e = ClientManager.EByID[OwnerUID];

            // Launch the firework projectile with the parent's velocity with some randomness
            Vector2 velocity = e.Velocity2D;
            // The launch direction is uniform in [0, 2π) and the launch speed lies between
            // InitialSpeedMin and InitialSpeedMax. This kick is added to the owner's velocity,
            // e.g. owner (2, 0), angle π/2 and speed 3 give (2, 3).
            float angle = MathHelper.TwoPi * ((float)ClientManager.Rand.NextDouble());
            float speed = MathHelper.Lerp(InitialSpeedMin, InitialSpeedMax, ((float)ClientManager.Rand.NextDouble()));
            velocity.X += speed * (float)Math.Cos(angle);
            velocity.Y += speed * (float)Math.Sin(angle);
            // Each value takes its own random draw, so angular velocity, speed cap and lifetime
            // vary independently. The speed cap spans MaxSpeedMin to MaxSpeedOfProjectile, and the
            // lifetime spans LifetimeMin to LifetimeOfProjectile.
            ClientManager.AddProjectile(new Firework(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, velocity, MathUtil.LerpExtrema(AngVelMin, AngVelMax, ClientManager.Rand.NextFloat(), 3.0f),
                MathHelper.Lerp(MaxSpeedMin, MaxSpeedOfProjectile, ClientManager.Rand.NextFloat()), MathHelper.Lerp(LifetimeMin, LifetimeOfProjectile, ClientManager.Rand.NextFloat())));

            // Update the cooldown
            Cooldown = MathHelper.Lerp(CooldownMin, CooldownMax, ClientManager.Rand.NextFloat());
            // Cooldown is drawn again on every launch and copied into CooldownRemaining, so the
            // gap between fireworks varies: CooldownMin 1, CooldownMax 3 and a draw of 0.25 give
            // 1.5.
            CooldownRemaining = Cooldown;
        }

        #endregion

        #region Legacy Balancing Methods

        /// <summary>
        /// The AI always picks this as its active projectile ability and always runs its unique
        /// logic.
        /// </summary>
        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return 1;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 1;
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new Fireworks(this.Name, this.LifetimeMin, this.LifetimeOfProjectile, this.AccelerationMin, this.AccelerationRateOfProjectile, this.MaxSpeedMin,
                this.MaxSpeedOfProjectile, this.ScaleMin, this.ProjectileScale, this.ProjectileAnimationName, this.CooldownMin, this.Cooldown, this.ID, this.InitialSpeedMin, this.InitialSpeedMax, this.AngVelMin, this.AngVelMax);
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Static pools shared by every instance: death burst data, emitter animation names and
        /// death sound cue names.
        /// </summary>
        public static BurstData[][] DeathBursts = { BurstDataManager.E_Luminade, BurstDataManager.E_EnergeticBurst, BurstDataManager.E_PulseBurst };
        public static String[] EmitterAnimations = { "electrical", "smokeBand", "smokeThick", "gradiantInverse", "gradiant" };
        public static String[] DeathCues = { "explo1", "explo2", "explo3" };

        #endregion

        /// <summary>
        /// Lower bounds of the randomized ranges; the upper bounds are the max values passed to the
        /// base constructor.
        /// </summary>
        public float LifetimeMin;
        public float AccelerationMin;
        public float MaxSpeedMin;
        public float ScaleMin;
        public float CooldownMin;
        /// <summary>
        /// Kept apart from Cooldown because Activate overwrites Cooldown with each random draw.
        /// </summary>
        public float CooldownMax;
        /// <summary>
        /// Range of the speed added to the owner's velocity at launch.
        /// </summary>
        public float InitialSpeedMin;
        public float InitialSpeedMax;
        /// <summary>
        /// Range for the firework's angular velocity, sampled through MathUtil.LerpExtrema.
        /// </summary>
        public float AngVelMin;
        public float AngVelMax;
    }
}
