/*
 * Projectile ability that releases a ring of SpiralShot projectiles around the activation point.
 * Each shot starts at a different angle and inherits the shooter's velocity. Local activation
 * spawns the ring and writes an activation packet whose extra payload is that velocity. Remote
 * clients read the packet back in the same order and rebuild the ring with consecutive projectile
 * IDs and latency prediction. The AI methods never choose it as the active projectile ability, and
 * they score charging by how near the target's predicted distance falls to Radius.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireSpiralShot : ProjectileAbility
    {
        #region Constructors

        public FireSpiralShot(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            // Only the public constructor marks this as an area-effect ability, and it keeps the
            // impact radius exactly as passed.
            IsAEAbility = true;
        }

        protected FireSpiralShot(String name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius, String pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort ID)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            // Sets the impact radius to half the chord between neighbouring shots on a circle of
            // Radius, rounded to the nearest whole number. With SqrtTwo as √2, 0.5 × √2 × √(1 −
            // cos(π/6)) × 300 ≈ 77.6; adding 0.5 and truncating gives 78.
            ProjectileImpactRadius = (ushort)(MathUtil.SqrtTwo * 0.5f * ((float)Math.Sqrt(1.0 - Math.Cos((double)AngleBetweenProjectiles)) * Radius) + 0.5f);
        }

        #endregion

        #region Legacy Ability-Defining Methods

        public override void Activate()
        {
            float angle = 0;

            // Grab the velocity of the shooter
            Entities.Entity e = ClientManager.EByID[OwnerUID];
            // The X and Z of the 3D simulation velocity become the X and Y of the 2D velocity. It
            // is stored in a field so that WriteUniqueActivationData can send it.
            ActivationVelocity.X = e.SimulationState.Velocity.X;
            ActivationVelocity.Y = e.SimulationState.Velocity.Z;

            // Twelve steps of π/6 give starting angles 0, π/6, …, 11π/6, one full turn.
            for (int i = 0; i < NumProjectiles; i++)
            {
                // Create & add the projectile
                SpiralShot spiralShot = new SpiralShot(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, angle, ref ActivationVelocity);
                ClientManager.AddProjectile(spiralShot);

                // Update the angle
                angle += AngleBetweenProjectiles;
            }

            // A single packet covers the whole ring; receivers recreate all twelve shots from it.
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Runs before the loop, so the ProjectileID adjustment for a batch of NumProjectiles
            // is done before the first shot takes its ID.
            AdjustProjectileIDForChargedAbility(NumProjectiles);

            float angle = 0;

            for (int i = 0; i < NumProjectiles; i++)
            {
                // Create & add the projectile
                SpiralShot spiralShot = new SpiralShot(this.OwnerUID, ref this.ActivationPosition, ref this.ActivationDirection, this, angle, ref ActivationVelocity);
                spiralShot.ID = ProjectileID;
                spiralShot.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(spiralShot);

                // Update the angle
                angle += AngleBetweenProjectiles;

                // IDs wrap modulo 65535, so 0 follows 65534 and 65535 is never assigned.
                ProjectileID++;
                ProjectileID %= 65535;
            }
        }

        public override void WriteUniqueActivationData()
        {
            // This order must match ReadActivationPacket exactly: position, time, projectile ID,
            // then velocity. The velocity goes out as a half-precision vector, so the remote copy
            // is rounded.
            WriteActivationPosition();
            WriteActivationTime();
            WriteProjectileID();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();
            ReadProjectileID();
            ActivationVelocity = NetManager.ReadHalfVector2();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds one shot at angle 0, not a ring.
            return new SpiralShot(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, 0, ref ActivationVelocity);
        }

        #endregion

        #region Legacy Balance Methods

        public override void CalculateAttackOffset(AIShip ai)
        {
            ai.OffsetVectorCalculated = Vector2.Zero;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return 0;
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            // A TargetUID of 0 is treated as no target, which gives a charging score of 0.
            if (ai.TargetUID == 0)
                return 0;

            var targetEntity = ClientManager.EByID[ai.TargetUID];
            Vector2 relativeVelocity;
            relativeVelocity.X = targetEntity.DisplayState.Velocity.X - ai.DisplayState.Velocity.X;
            relativeVelocity.Y = targetEntity.DisplayState.Velocity.Z - ai.DisplayState.Velocity.Z;

            // Relative velocity is scaled by a random factor between Piloting and 1 +
            // OneMinusPiloting, which adds error to the estimate.
            relativeVelocity = relativeVelocity * MathHelper.Lerp(ai.Piloting, 1 + ai.OneMinusPiloting, (float)ClientManager.Rand.NextDouble());

            Vector2 posOnTime;
            posOnTime.X = ai.NormalizedVectorToTarget.X * ai.DistanceToTarget;
            posOnTime.Y = ai.NormalizedVectorToTarget.Y * ai.DistanceToTarget;

            // The predicted offset to the target after a full charge is the current offset plus
            // relative velocity times MaxChargeTime × 60.
            float chargingTimeFrames = ChargingAbility.MaxChargeTime * 60;
            posOnTime.X += relativeVelocity.X * chargingTimeFrames;
            posOnTime.Y += relativeVelocity.Y * chargingTimeFrames;

            // The score is 1 when the predicted distance equals Radius times a random factor
            // between Piloting and 2 − Piloting, and it falls linearly with the mismatch. With
            // factor 1, distance 225 and OneMinusPiloting 0.5, the score is 1 − 75 / 150 = 0.5,
            // and it can go below zero.
            return 1 - Math.Max(0, Math.Abs(Radius * MathHelper.Lerp(ai.Piloting, 2 - ai.Piloting, (float)ClientManager.Rand.NextDouble()) - (float)Math.Sqrt(posOnTime.X * posOnTime.X + posOnTime.Y * posOnTime.Y)) / (Radius * ai.OneMinusPiloting));
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return 0;
        }

        #endregion

        #region Cloning

        public override Ability Clone()
        {
            return new FireSpiralShot(this.Name, this.Type, this.Alignment, this.LifetimeOfProjectile, this.AccelerationRateOfProjectile, this.SpeedCapOfProjectile, this.MaxDistanceOfProjectile, this.ProjectileScale, this.ProjectileDamage, this.ProjectileImpactRadius, this.ProjectileAnimationName, this.Cooldown, this.EnergyCost, this.HeatCost, this.ShieldCost, this.HullCost, this.MaxPayload, this.GlobalCooldown, this.ID);
        }

        #endregion

        /// <summary>
        /// The number of projectiles that get created whenever this ability is activated
        /// </summary>
        public const int NumProjectiles = 12;

        /// <summary>
        /// The radius of the outerbounds the spiral of projectiles overtime
        /// </summary>
        public const float Radius = 300;

        /// <summary>
        /// The angle between projectiles
        /// </summary>
        public static float AngleBetweenProjectiles = (float)Math.PI / 6;

        /// <summary>
        /// The total angle swept by the spiral
        /// </summary>
        public const float SpiralAngle = (float)Math.PI * 3;

        /// <summary>
        /// Shooter velocity at activation, filled from the owner locally or from the packet
        /// remotely, and passed by ref to every SpiralShot.
        /// </summary>
        public Vector2 ActivationVelocity;
    }
}
