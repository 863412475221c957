/*
 * Fires a fan of Spark projectiles spread evenly around the aim direction, with more sparks the
 * more the ability is charged. The local Activate picks the count, rotates the aim to the fan's
 * first edge, and steps through the fan with a precomputed rotation. It then sends the count and
 * the owner's velocity over the network. ActivateRemote rebuilds the same fan from those received
 * values, gives the sparks consecutive projectile IDs, and applies latency prediction to each.
 */
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class FireSparks : ProjectileAbility
    {
        public int MaxExtraSparks;
        public float AngleBetweenSparks;
        public float Friction;
        public float InitialSpeed;
        /// <summary>
        /// Cos and Sin hold the rotation by AngleBetweenSparks, computed once so each step through
        /// the fan needs no trig call.
        /// </summary>
        protected float Cos;
        protected float Sin;
        /// <summary>
        /// Set by Activate locally or read from the activation packet remotely; both fan loops
        /// depend on it.
        /// </summary>
        protected byte NumSparks;
        /// <summary>
        /// The owner's velocity at activation, handed to every spark and sent as a half-precision
        /// vector.
        /// </summary>
        private Vector2 ActivationVelocity;

        public FireSparks(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed,
                          float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost,
                          float heatCost, float shieldCost, float hullCost, byte maxPayload, int maxExtraSparks, float shotAngle, float friction)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, 
                       energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            MaxExtraSparks = maxExtraSparks;
            AngleBetweenSparks = shotAngle;
            Cos = (float) System.Math.Cos(shotAngle);
            Sin = (float) System.Math.Sin(shotAngle);
            Friction = friction;
            // The constructor's max speed is kept as the spark launch speed. SpeedCapOfProjectile
            // below is replaced by an average velocity under friction, which the AI uses to lead
            // targets.
            InitialSpeed = pMaxSpeed;
            MaxDistanceOfProjectile = MathUtil.FrictionDistanceTraveled(MaxSpeedOfProjectile, Friction, 0.5f);
            SpeedCapOfProjectile = MathUtil.FrictionAverageVelocity(MaxSpeedOfProjectile, 1.0f);
        }

        protected FireSparks(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
                             float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius,
                             string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, 
                             byte maxPayload, float globalCooldown, ushort ID, int maxExtraSparks, float shotAngle, float friction, 
                             float initialSpeed, float cos, float sin)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius, 
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            MaxExtraSparks = maxExtraSparks;
            AngleBetweenSparks = shotAngle;
            Cos = cos;
            Sin = sin;
            Friction = friction;
            InitialSpeed = initialSpeed;
        }

        public override void Activate()
        {
            ActivationVelocity = ClientManager.EByID[OwnerUID].Velocity2D;
            // Three sparks plus the charge-scaled extra, passed through RoundToNearestMultipleOf
            // with step 2. With MaxExtraSparks 4 and full charge, 4 stays 4 and NumSparks is 7.
            NumSparks = (byte)(3 + MathUtil.RoundToNearestMultipleOf(ChargeRatio * MaxExtraSparks, 2f));
            // Rotating back by half the fan first centres it on the aim. With 7 sparks the start
            // is -3 times AngleBetweenSparks, and the loop then emits at -3, -2, -1, 0, 1, 2 and 3
            // steps.
            float shotAngle = -AngleBetweenSparks * ((NumSparks - 1) * 0.5f);
            float localCos = (float)System.Math.Cos(shotAngle);
            float localSin = (float)System.Math.Sin(shotAngle);
            var tempVec = ActivationDirection;
            // This is a standard 2D rotation. tempVec holds the old direction so the Y line still
            // reads the unrotated X.
            ActivationDirection.X = tempVec.X * localCos - tempVec.Y * localSin;
            ActivationDirection.Y = tempVec.X * localSin + tempVec.Y * localCos;
            for (int i = 0; i < NumSparks; ++i)
            {
                ClientManager.AddProjectile(new Spark(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction,
                                                   InitialSpeed, ActivationVelocity));
                tempVec = ActivationDirection;
                ActivationDirection.X = tempVec.X * Cos - tempVec.Y * Sin;
                ActivationDirection.Y = tempVec.X * Sin + tempVec.Y * Cos;
            }
            // Sent after the loop, so NumSparks and ActivationVelocity are already set when
            // WriteUniqueActivationData runs.
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            AdjustProjectileIDForChargedAbility(NumSparks);
            // The geometry matches Activate, so the remote fan is built from the received
            // NumSparks and starting direction.
            float shotAngle = -AngleBetweenSparks * ((NumSparks - 1) * 0.5f);
            float localCos = (float) System.Math.Cos(shotAngle);
            float localSin = (float) System.Math.Sin(shotAngle);
            var tempVec = ActivationDirection;
            ActivationDirection.X = tempVec.X * localCos - tempVec.Y * localSin;
            ActivationDirection.Y = tempVec.X * localSin + tempVec.Y * localCos;
            for (int i = 0; i < NumSparks; ++i)
            {
                Spark s = new Spark(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, 
                                    InitialSpeed, ActivationVelocity);
                s.ID = ProjectileID;
                s.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(s);
                // Each spark takes the next ID, wrapping with modulo 65535, so IDs run from 0 to
                // 65534.
                ++ProjectileID;
                ProjectileID %= 65535;
                tempVec = ActivationDirection;
                ActivationDirection.X = tempVec.X*Cos - tempVec.Y*Sin;
                ActivationDirection.Y = tempVec.X*Sin + tempVec.Y*Cos;
            }
        }

        public override void WriteUniqueActivationData()
        {
            // The unique fields go before the base data, and ReadActivationPacket reads NumSparks
            // and the velocity first to match.
            NetManager.Writer.Write(NumSparks);
            NetManager.WriteAsHalfVector2(ActivationVelocity);
            base.WriteUniqueActivationData();
        }

        public override void ReadActivationPacket()
        {
            NumSparks = NetManager.Reader.ReadByte();
            ActivationVelocity = NetManager.ReadHalfVector2();
            base.ReadActivationPacket();
        }

        public override Projectiles.Projectile CreateRemoteProjectile()
        {
            return new Spark(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, Friction, InitialSpeed, ActivationVelocity);
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            return base.ShouldBeginCharging(ai) * GlobalCooldownLong;
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // Leads with SpeedCapOfProjectile, the friction-averaged speed set in the public
            // constructor, rather than the launch speed.
            CalculateAttackOffsetSubjectToInertia(ai, SpeedCapOfProjectile);
        }

        public override Ability Clone()
        {
            // SpeedCapOfProjectile fills the protected constructor's max-speed slot, while
            // InitialSpeed, Cos and Sin pass through unchanged.
            return new FireSparks(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile,
                                  SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage,
                                  ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost,
                                  ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, MaxExtraSparks, AngleBetweenSparks, Friction, InitialSpeed, Cos, Sin);
        }
    }
}
