/*
 * Fires a grenade that slows under friction, and gives AI ships a lead-aim offset. Activate copies
 * the owner's horizontal velocity into ActivationVelocity, spawns a Grenade whose starting
 * velocity is the aim direction times LaunchSpeed plus that velocity, and writes an activation
 * packet. WriteUniqueActivationData adds the velocity to that packet. On other clients,
 * ReadActivationPacket restores it so that ActivateRemote can rebuild the same grenade with
 * latency prediction. CalculateAttackOffset relies on AverageSpeedSquared and
 * MaxDistanceOfProjectile, which only the protected constructor computes.
 */
using System;
using CydeTia.Audio;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class GrenadeLauncher : ProjectileAbility
    {
        /// <summary>
        /// This is the initial speed along the aim direction, and the protected constructor derives
        /// the average speed and range from it.
        /// </summary>
        public float LaunchSpeed;
        /// <summary>
        /// Passed to every Grenade and used when computing the range.
        /// </summary>
        public float Friction;

        /// <summary>
        /// Stays zero for instances built with the public constructor, because only the protected
        /// one assigns it.
        /// </summary>
        private float AverageSpeedSquared;
        /// <summary>
        /// Holds the owner velocity on the horizontal plane, with Z mapped to Y. Activate sets it
        /// locally and ReadActivationPacket sets it on remote clients.
        /// </summary>
        private Vector2 ActivationVelocity;

        /// <summary>
        /// Neither AverageSpeedSquared nor MaxDistanceOfProjectile is computed here.
        /// </summary>
        public GrenadeLauncher(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float launchSpeed, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            this.LaunchSpeed = launchSpeed;
            this.Friction = friction;
        }
        protected GrenadeLauncher(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID, float launchSpeed, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            this.LaunchSpeed = launchSpeed;
            this.Friction = friction;
            // The average speed is squared once here because the aim solver works with squared
            // speed. Like MaxDistanceOfProjectile, it is only computed in this constructor.
            this.AverageSpeedSquared = MathUtil.FrictionAverageVelocity(this.LaunchSpeed, 2f);
            this.AverageSpeedSquared *= this.AverageSpeedSquared;
            // The range depends on both LaunchSpeed and Friction, and it replaces the pMaxDistance
            // value given to the base.
            this.MaxDistanceOfProjectile = MathUtil.FrictionDistanceTraveled(this.LaunchSpeed, this.Friction, 2f);
        }

        #region Activation Methods
        public override void Activate()
        {
            Entity owner = ClientManager.EByID[this.OwnerUID];

            // The simulation moves in the X-Z plane, so velocity Z becomes the 2D Y.
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;

            // The grenade inherits the owner's horizontal velocity (X and Z of the simulation
            // state) on top of the launch speed.
            ClientManager.AddProjectile(new Grenade(OwnerUID, this, Friction, (ActivationDirection * LaunchSpeed) + ActivationVelocity));
            AudioManager.PlaySound3D(SBType.Shot, "grenadeLaunch", ref ActivationPosition);
            // Written after ActivationVelocity is set, so WriteUniqueActivationData sends the
            // value this shot used.
            this.WriteActivationPacket();
        }
        public override void ActivateRemote(float latency)
        {
            // Rebuilds the local launch velocity; for example, direction (0,1), LaunchSpeed 10 and
            // owner velocity (2,0) give a start velocity of (2,10).
            Grenade g = new Grenade(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, (ActivationDirection * LaunchSpeed) + ActivationVelocity);
            g.ID = ProjectileID;

            // Apply prediction
            g.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);

            // The grenade is added only after prediction has advanced it.
            ClientManager.AddProjectile(g);

            AudioManager.PlaySound3D(SBType.Shot, "grenadeLaunch", ref ActivationPosition);
        }
        #endregion

        #region Extremely Specialized: Used FOR AI Only
        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();

            // Sends the owner's velocity at half precision so remote clients can rebuild the
            // launch velocity in ActivateRemote.
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }
        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();

            // Must read the half-precision vector in the same order it was written, after the base
            // fields.
            this.ActivationVelocity = NetManager.ReadHalfVector2();
        }
        public override Projectile CreateRemoteProjectile()
        {
            // Starts with zero velocity, unlike ActivateRemote, which adds LaunchSpeed and
            // ActivationVelocity.
            return new Grenade(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, Vector2.Zero);
        }
        #endregion
        /// <summary>
        /// Lead aim: it solves |D + vTarget*t| = avgSpeed*t for t, with vTarget relative to the
        /// shooter, and offsets the aim by vTarget*t.
        /// </summary>
        public override void CalculateAttackOffset(AIShip ai)
        {
            // target velocities
            Vector2 vShip = new Vector2(ai.SimulationState.Velocity.X, ai.SimulationState.Velocity.Z);
            // Relative velocity of the target; for example, target (3,0) minus shooter (1,0) gives
            // (2,0).
            Vector2 vTarget = new Vector2()
            {
                X = ai.TargetVelocity.X - vShip.X,
                Y = ai.TargetVelocity.Y - vShip.Y
            };

            // discriminant: b^2 - 4*a*c
            float a = (this.AverageSpeedSquared - (vTarget.X * vTarget.X + vTarget.Y * vTarget.Y));
            // Expanding |D + v t|² = s² t² gives b = -2 D·v, written here as the distance times
            // the unit direction. The constant term is c = -d².
            float b = 2.0f * ai.DistanceToTarget * -(ai.NormalizedVectorToTarget.X * vTarget.X + ai.NormalizedVectorToTarget.Y * vTarget.Y);
            float c = -(ai.DistanceToTargetSquared);

            // default offset value
            ai.OffsetVectorCalculated.X = vTarget.X * this.LifetimeOfProjectileInFrames;
            // This fallback offset is kept when there is no root or the root exceeds the lifetime.
            ai.OffsetVectorCalculated.Y = vTarget.Y * this.LifetimeOfProjectileInFrames;

            float disc;
            // Because c is negative, the discriminant can only be negative when a is negative,
            // meaning the relative target speed exceeds the average grenade speed. For example,
            // with a stationary relative target, an average speed of 10 (a = 100) and d = 50: b =
            // 0, c = -2500, the discriminant is 1,000,000, and t = 1000 × 0.5 / 100 = 5.
            if (((disc = (b * b - 4 * a * c)) >= 0))
            {
                // quadratic equation
                disc = (-b + (float)Math.Sqrt(disc)) * (0.5f / a);

                /* time = distance / speed */
                if (disc <= this.LifetimeOfProjectileInFrames)
                {
                    // relative velocity * time
                    ai.OffsetVectorCalculated.X = vTarget.X * disc;
                    // Reached only when the intercept time fits within the projectile's lifetime.
                    ai.OffsetVectorCalculated.Y = vTarget.Y * disc;
                }
            }
        }
        public override Ability Clone()
        {
            // MaxDistanceOfProjectile is passed along, but the protected constructor recomputes it
            // from LaunchSpeed and Friction.
            return new GrenadeLauncher(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID, this.LaunchSpeed, this.Friction);
        }
    }
}
