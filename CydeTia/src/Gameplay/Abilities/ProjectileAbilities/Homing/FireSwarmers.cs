/*
 * Fires a fan of homing Swarmer missiles at enemies inside a forward cone. UniqueCanActivate runs
 * the cone query around the owner's facing and fills HitEnemyEntityUIDs, refusing activation with
 * an error when it finds none. Activate relies on that list: it spreads the missiles across the
 * sorted targets, gives each a random launch angle and a slightly shorter lifetime than the one
 * before, and sends targets and angles in the activation packet. ActivateRemote rebuilds the same
 * missiles from the packet data with consecutive projectile IDs and latency prediction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.GUI;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing
{
    public class FireSwarmers : HomingProjectileAbility
    {

        /// <summary>
        /// Speed added to every missile's starting velocity, along the facing when local or along
        /// the activation direction when remote.
        /// </summary>
        private const float VelocityAdjustMagnitude = 4.0f;


        public byte NumMissles;
        public float Radius;
        public float ConeAngle;
        /// <summary>
        /// Cosine and sine of ConeAngle for the cone query; they are computed only in the private
        /// constructor that Clone uses.
        /// </summary>
        private float CosConeAngle;
        private float SinConeAngle;


        //No serialization []
        public ushort[] TargetUIDs;
        public float[] LaunchAngles;
        /// <summary>
        /// Lifetime step between consecutive missiles, 0.5 / NumMissles, so five missiles lose 0.1
        /// each.
        /// </summary>
        private float LifetimeLostPerMissle;
        /// <summary>
        /// Added to the projectile lifetime for the first missile. With five missiles the lifetimes
        /// run +0.25, +0.15, +0.05, -0.05 and -0.15 around LifetimeOfProjectile.
        /// </summary>
        private float LifetimeOffset;
        /// <summary>
        /// Scratch list handed to SortEnemyHitsByDistance.
        /// </summary>
        private List<float> Distances;


        public FireSwarmers(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pViewAngle, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, byte numMissles, float radius)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
        {
            this.NumMissles = numMissles;
            this.Radius = radius;
            // Cone half-angle is kept just under pi/2, so a view angle of 2.0 becomes about 1.5708
            // minus epsilon.
            ConeAngle = Math.Min(pViewAngle, (float)Math.PI * 0.5f - MathUtil.Epsilon);

            TargetUIDs = new ushort[NumMissles];
            LaunchAngles = new float[NumMissles];

            this.IsRocketAbility = true;
        }
        private FireSwarmers(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewAngleCosine, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float globalCooldown, ushort id, byte numMissles, float radius, float coneAngle)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, false)
        {
            this.NumMissles = numMissles;
            this.Radius = radius;
            this.ConeAngle = coneAngle;
            CosConeAngle = (float)Math.Cos(coneAngle);
            SinConeAngle = (float)Math.Sin(coneAngle);

            TargetUIDs = new ushort[NumMissles];
            LaunchAngles = new float[NumMissles];
            LifetimeLostPerMissle = 0.5f / NumMissles;
            LifetimeOffset = 0.25f;

            Distances = new List<float>();
        }

        public override bool UniqueCanActivate()
        {
            // Clears leftovers first, since the cone query adds into HitEnemyEntityUIDs.
            ClearHitLists();

            Entity owner = ClientManager.EByID[OwnerUID];
            ClientManager.GetEnemyConeCollisions(OwnerUID, owner.Position2D, owner.SimulationState.FaceDirection, Radius, CosConeAngle, SinConeAngle, HitEnemyEntityUIDs, false, true);
            // WObject hits are dropped before counting, so a cone holding only those fails just
            // like an empty one.
            FilterOutWObjectHitsSmart(HitEnemyEntityUIDs);

            if (HitEnemyEntityUIDs.Count == 0)
            {
                if (CanAddErrorMessage())
                {
                    AddErrorMessage(ErrorMessage.AbilityNoTargetsFound);
                }
                return false;
            }

            return true;
        }

        public override void Activate()
        {
            SortEnemyHitsByDistance(Distances);

            Vector2 addToVelocity = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * VelocityAdjustMagnitude;
            float currLifetimeOffset = this.LifetimeOfProjectile + LifetimeOffset;
            for (int i = 0; i < NumMissles; i++)
            {
                // Targets are assigned round robin over the sorted hits: five missiles and two
                // targets give 0, 1, 0, 1, 0.
                TargetUIDs[i] = HitEnemyEntityUIDs[i % HitEnemyEntityUIDs.Count];
                // Random launch angle in [0, 2π), stored so the packet can reproduce it remotely.
                LaunchAngles[i] = (float)ClientManager.Rand.NextDouble() * MathUtil.TwoPi;
                Swarmer missle = new Swarmer(OwnerUID, TargetUIDs[i], this, LaunchAngles[i], currLifetimeOffset);
                missle.Velocity += addToVelocity;
                ClientManager.AddProjectile(missle);
                if (i == 0)
                {
                    // Only the first missile's ID is kept; remote clients derive the rest by
                    // counting up from it.
                    this.ProjectileID = missle.ID;
                }
                currLifetimeOffset -= this.LifetimeLostPerMissle;
            }

            // Hits are cleared before the packet is written, because the packet carries TargetUIDs
            // instead.
            ClearHitLists();
            WriteActivationPacket();

            AudioManager.PlaySound3D(SBType.Shot, "echoFireHard", ref this.ActivationPosition, 1.0f);
        }
        public override void ActivateRemote(float latency)
        {
            Vector2 addToVelocity = this.ActivationDirection * VelocityAdjustMagnitude;
            float currLifetimeOffset = this.LifetimeOfProjectile + LifetimeOffset;
            for (int i = 0; i < NumMissles; i++)
            {
                Swarmer missle = new Swarmer(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUIDs[i], this, LaunchAngles[i], currLifetimeOffset);
                missle.Velocity += addToVelocity;
                missle.ID = this.ProjectileID;
                missle.ApplyPrediction(this.NetworkActivationTime, latency, 0.5f);
                ClientManager.AddProjectile(missle);
                // IDs advance by one and wrap modulo ushort.MaxValue, so 65534 is followed by 0.
                this.ProjectileID++;
                this.ProjectileID %= ushort.MaxValue;

                currLifetimeOffset -= this.LifetimeLostPerMissle;
            }
            AudioManager.PlaySound3D(SBType.Shot, "echoFireHard", ref this.ActivationPosition, 1.0f);
        }


        public override void WriteUniqueActivationData()
        {
            // Field order must match ReadActivationPacket exactly: time, position and orientation,
            // then projectile ID, then a target UID and launch angle per missile. NumMissles
            // itself is not sent, so both sides must use the same count.
            WriteActivationTimeOwnerPositionAndOrientation();

            NetManager.Writer.Write(ProjectileID);
            for (int i = 0; i < NumMissles; i++)
            {
                NetManager.Writer.Write(TargetUIDs[i]);
                NetManager.WriteAsHalfSingle(LaunchAngles[i]);
            }
        }
        public override void ReadActivationPacket()
        {
            ReadActivationTimeOwnerPositionAndOrientation();

            ReadProjectileID();
            for (int i = 0; i < NumMissles; i++)
            {
                TargetUIDs[i] = NetManager.Reader.ReadUInt16();
                LaunchAngles[i] = NetManager.ReadHalfSingle();
            }
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds a missile with target UID 0, launch angle 0 and the base lifetime, without
            // any per-missile data.
            return new Swarmer(OwnerUID, ref ActivationPosition, ref ActivationDirection, 0, this, 0, this.LifetimeOfProjectile);
        }

        public override float ShouldSetAsActiveProjectileAbility(Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            // Raises the AI score for picking this as the active projectile ability to one and a
            // half times the base score.
            return base.ShouldSetAsActiveProjectileAbility(ai) * 1.5f;
        }
        public override float ShouldActivateUniqueLogic(Gameplay.Entities.Ships.AIShips.AIShip ai)
        {
            // Unique activation score is the base score scaled by GlobalCooldownLong.
            return base.ShouldActivateUniqueLogic(ai) * GlobalCooldownLong;
        }

        public override Ability Clone()
        {
            return new FireSwarmers(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ViewConeAngleCosineOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, NumMissles, Radius, ConeAngle);
        }

    }
}
