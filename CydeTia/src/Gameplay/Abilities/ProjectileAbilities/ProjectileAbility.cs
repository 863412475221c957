/*
 * Base for abilities that launch projectiles; it holds projectile stats and derives the frame
 * lifetime, peak speed and range from them. The lifetime, acceleration and speed-cap setters keep
 * the derived fields in sync, so assigning any of them updates the values that range and AI code
 * read. It also supplies the default activation packet layout, helpers that write and read the
 * 16-bit projectile ID, and AI scores for charging, firing and selecting the ability. Intercept
 * offsets for aiming and ID-based equality and ordering round it out.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Input;
using CydeTia.GUI;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities
{
    public abstract class ProjectileAbility : Ability, IEquatable<ProjectileAbility>, IComparable<ProjectileAbility>
    {
        /// <summary>
        /// Projectile ID received in the last activation or update packet; subclasses may advance
        /// or rewind it.
        /// </summary>
        protected ushort ProjectileID;

        float _LifetimeOfProjectile;
        protected float _LifetimeOfProjectileInFrames;
        public float _AccelerationRateOfProjectile;
        float _SpeedCapOfProjectile;
        float _MaxSpeedOfProjectile;
        float _MaxSpeedSquaredOfProjectile;

        public float MaxDistanceOfProjectile;
        public float ViewConeAngleCosineOfProjectile;
        public float ProjectileDamage;
        public float ProjectileScale;
        public ushort ProjectileImpactRadius;
        public String ProjectileAnimationName;
        public bool ProjectileInvulnarable;

        public bool RequiresLOS;

        /// <summary>
        /// The amount of time in seconds until the projectile collapses and disappears.
        /// </summary>
        public float LifetimeOfProjectile
        {
            get
            {
                return _LifetimeOfProjectile;
            }
            set
            {
                _LifetimeOfProjectile = value;
                // Lifetime is capped at 5 seconds and counted at a fixed 60 frames per second: 2
                // seconds gives 120 frames, and 8 seconds gives 300.
                _LifetimeOfProjectileInFrames = Math.Min(5, value) * 60f;
            }
        }

        /// <summary>
        /// The lifetime in seconds multiplied by the client's fps
        /// </summary>
        public float LifetimeOfProjectileInFrames
        {
            get
            {
                return _LifetimeOfProjectileInFrames;
            }
        }

        /// <summary>
        /// The projectile's acceleration.
        /// </summary>
        public float AccelerationRateOfProjectile
        {
            get
            {
                return _AccelerationRateOfProjectile; 
            }
            set
            {
                _AccelerationRateOfProjectile = value;
                // Peak speed is the propulsion cap plus the acceleration divided by
                // VelocityEaseTS1. Both setters recompute it, so the order in which they are
                // assigned does not change the result.
                _MaxSpeedOfProjectile = _SpeedCapOfProjectile + value / ClientManager.VelocityEaseTS1;
                _MaxSpeedSquaredOfProjectile = _MaxSpeedOfProjectile * _MaxSpeedOfProjectile;
            }
        }

        /// <summary>
        /// The maximum speed of the projectile from its own propulsion, relative to the entity fireing it.
        /// </summary>
        public float SpeedCapOfProjectile 
        { 
            get 
            {
                return _SpeedCapOfProjectile; 
            }
            set
            {
                _SpeedCapOfProjectile = value;
                _MaxSpeedOfProjectile = value + _AccelerationRateOfProjectile / ClientManager.VelocityEaseTS1;
                _MaxSpeedSquaredOfProjectile = _MaxSpeedOfProjectile * _MaxSpeedOfProjectile;
            }
        }

        /// <summary>
        /// The maximum possible speed of the projectile, relative to space.
        /// </summary>
        public float MaxSpeedOfProjectile
        {
            get
            {
                return _MaxSpeedOfProjectile;
            }
        }

        public float MaxSpeedSquaredOfProjectile
        {
            get
            {
                return _MaxSpeedSquaredOfProjectile;
            }
        }

        public ProjectileAbility(string name, AbilityType type, AbilityAlignment alignment,
                        float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius,
                        String pAnimationName, float cooldown, float energyCost,
                        float heatCost, float shieldCost, 
                        float hullCost, byte maxPayload)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost, 
                    hullCost, maxPayload)
        {
            // Lifetime is set first because the range below needs its frame count.
            LifetimeOfProjectile = pLifetime;
            AccelerationRateOfProjectile = pAcceleration;
            SpeedCapOfProjectile = pMaxSpeed;
            // Range is frames times peak speed: 120 frames at a peak speed of 10 gives 1200.
            MaxDistanceOfProjectile = LifetimeOfProjectileInFrames * MaxSpeedOfProjectile;
            ProjectileDamage = pDamage;
            ProjectileScale = pScale;
            ProjectileImpactRadius = pImpactRadius;
            ProjectileAnimationName = pAnimationName;

            IsProjectileAbility = true;
            RequiresLOS = true;
        }

        protected ProjectileAbility(string name, AbilityType type, AbilityAlignment alignment,
                        float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius,
                        String pAnimationName, float cooldown, float energyCost,
                        float heatCost, float shieldCost,
                        float hullCost, byte maxPayload, float globalCooldown, ushort id)
            : base(name, type, alignment, cooldown, energyCost, heatCost, shieldCost,
                    hullCost, maxPayload, globalCooldown, id)
        {
            LifetimeOfProjectile = pLifetime;
            AccelerationRateOfProjectile = pAcceleration;
            SpeedCapOfProjectile = pMaxSpeed;
            MaxDistanceOfProjectile = pMaxDistance;
            ProjectileDamage = pDamage;
            ProjectileScale = pScale;
            ProjectileImpactRadius = pImpactRadius;
            ProjectileAnimationName = pAnimationName;

            // Needs a ProjectileAbility registered under this ID; otherwise the as-cast yields
            // null and the next line throws. The blueprint supplies the two flags that are not
            // passed as parameters.
            ProjectileAbility blueprint = AbilityManager.Abilities[ID] as ProjectileAbility;
            ProjectileInvulnarable = blueprint.ProjectileInvulnarable;
            RequiresLOS = blueprint.RequiresLOS;
        }

        public override bool UniqueCanActivate()
        {
            // Mine abilities fail when their placement is rejected, showing an obstruction error
            // if one may be added.
            if (IsMineAbility && !ClientManager.CheckForValidMineCreation(this))
            {
                if (CanAddErrorMessage()) AddErrorMessage(ErrorMessage.AbilityDeploymentObstructed);
                return false;
            }
            return true;
        }

        public override void WriteUniqueActivationData()
        {
            // Default layout is time, owner position and orientation, then the owner's current
            // projectile ID; ReadActivationPacket must read in the same order.
            WriteActivationTimeOwnerPositionAndOrientation();
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].CurrentProjectileID);
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTimeOwnerPositionAndOrientation();
            ReadProjectileID();
        }

        protected void WriteProjectileID()
        {
            NetManager.Writer.Write(ClientManager.EByID[OwnerUID].CurrentProjectileID);
        }

        protected void ReadProjectileID()
        {
            ProjectileID = NetManager.Reader.ReadUInt16();
        }

        public override void CalculateAttackOffset(AIShip ai)
        {
            // Leads the target using the squared peak speed and the target's own velocity.
            ai.OffsetVectorCalculated = MathUtil.GetInterceptOffset(MaxSpeedSquaredOfProjectile, ai.TargetVelocityMagnitudeSquared, 
                                ai.DistanceToTarget, ai.DistanceToTargetSquared, ai.NormalizedVectorToTarget, ai.TargetVelocity, LifetimeOfProjectileInFrames);
        }

        /// <summary>
        /// Leads the target using its velocity relative to the AI ship and a projectile speed the
        /// caller supplies.
        /// </summary>
        protected void CalculateAttackOffsetSubjectToInertia(AIShip ai, float projectileSpeed)
        {
            Vector2 relativeVelocity = new Vector2
            {
                X = ai.TargetVelocity.X - ai.Velocity2D.X,
                Y = ai.TargetVelocity.Y - ai.Velocity2D.Y
            };
            float relativeVelocityMagnitudeSquared = relativeVelocity.X * relativeVelocity.X + relativeVelocity.Y * relativeVelocity.Y;
            ai.OffsetVectorCalculated = MathUtil.GetInterceptOffset(projectileSpeed, relativeVelocityMagnitudeSquared, 
                                ai.DistanceToTarget, ai.DistanceToTargetSquared, ai.NormalizedVectorToTarget, relativeVelocity, LifetimeOfProjectileInFrames);
        }

        public override float ShouldBeginCharging(AIShip ai)
        {
            if (ai.TargetUID == 0) return 0f;
            // Aim quality times a range falloff: the facing dot squared over Aim, capped at 1,
            // multiplied by 1 minus (distance/range) cubed. At half range the falloff is 0.875,
            // and at or beyond range it is 0.
            return Math.Min(1f, ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget / ai.Aim) * 
                    Math.Max(0f, (1f - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 3f)));
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if (ai.TargetUID == 0) return 0f;
            // Stricter than charging: the dot is cubed, so facing away gives a negative score, and
            // the falloff uses a square, giving 0.75 at half range.
            return Math.Min(1f, ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget * ai.FaceDirectionDotToSimulatedTarget / ai.Aim) * 
                    Math.Max(0f, (1f - (float)Math.Pow(ai.DistanceToSimulatedTarget / MaxDistanceOfProjectile, 2f)));
        }

        public virtual float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            if (IsPassiveAbility) return 0f;
            // Smoothstep-shaped in t, scaled by the square root of the cooldown (at least 1); t of
            // 0.5 with cooldown 4 gives 0.5 * 2 = 1. The score peaks at t = 1 and falls to 0 at t
            // = 1.5, and passive abilities always score 0.
            float twerp = ai.DistanceToTarget / (MaxDistanceOfProjectile * GlobalCooldownMedium);
            return (3f - 2f * twerp) * twerp * twerp * (float)Math.Sqrt(Math.Max(1f, Cooldown));
        }

        #region Equality and Comparison
        public bool Equals(ProjectileAbility other)
        {
            return ID == other.ID;
        }

        public int CompareTo(ProjectileAbility other)
        {
            // Orders by ID difference, so the result is negative when this ID is the smaller one.
            return ID - other.ID;
        }
        #endregion

        /// <summary>
        /// Rewinds the ID to the first of numProjectiles consecutive IDs, wrapping below zero
        /// through 65535: ID 2 with 5 projectiles gives -2, which is stored as 65533.
        /// </summary>
        protected void AdjustProjectileIDForChargedAbility(ushort numProjectiles)
        {
            int adjustedProjectileID = ProjectileID - numProjectiles + 1;
            if (adjustedProjectileID < 0) ProjectileID = (ushort)(65535 + adjustedProjectileID);
            else ProjectileID = (ushort)adjustedProjectileID;
        }
    }
}
