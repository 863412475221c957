/*
 * Fires a dark matter orb whose speed is SpeedCapOfProjectile scaled by the charge ratio and which
 * starts with the owner's XZ velocity. On the owner's machine Activate spawns the orb, plays the
 * shot sound and writes an activation packet. Remote machines read that packet back in the same
 * field order and rebuild the orb in ActivateRemote, with a matching ID and latency prediction. AI
 * ships score the ability at 1.35 times the base values and aim by solving an intercept quadratic
 * for the charged shot speed. Clone copies every setting, the ID included, through the protected
 * constructor.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Buffs.BaseTypes;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Util;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    /// <summary>
    /// Data to adhere to initialiation packet.
    /// OwnerID
    /// Position
    /// Direction
    /// ActivationTime
    /// ChargeTier
    /// 
    /// </summary>
    public class FireDarkMatterOrb : ProjectileAbility
    {
        /// <summary>
        /// Stored by both constructors and carried into each clone. The orb is given this ability
        /// when it is built.
        /// </summary>
        public float Force;
        public float Duration;
        public Buff FrictionDebuff;

        /// <summary>
        /// The owner's XZ velocity at firing time. It is written into the activation packet so the
        /// remote orb inherits the same velocity.
        /// </summary>
        private Vector2 ActivationVelocity;


        /// <summary>
        /// Sets ActivationState to Pressed, so the ability activates when the button goes down
        /// rather than on release.
        /// </summary>
        public FireDarkMatterOrb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime, float pAcceleration,
             float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, float cooldown,
             float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload, float force, float duration, Buff frictionDebuff)
            : base(name, type, alignment, pLifetime, pAcceleration,
                        pMaxSpeed, pScale, pDamage, pImpactRadius, pAnimationName, cooldown, 
                        energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            Force = force;
            Duration = duration;
            FrictionDebuff = frictionDebuff;
            // This ability activates on Pressed.
            ActivationState = ButtonWrapperState.Pressed;
        }

        /// <summary>
        /// Used by Clone. It takes the max distance, global cooldown and ID directly so the copy
        /// matches the original.
        /// </summary>
        protected FireDarkMatterOrb(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
            float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius,
            string pAnimationName, float cooldown, float energyCost, float heatCost, float shieldCost, float hullCost, byte maxPayload,
            float globalCooldown, ushort ID, float force, float duration, Buff frictionDebuff)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
            pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            Force = force;
            Duration = duration;
            FrictionDebuff = frictionDebuff;
        }


        public override void Activate()
        {
            // Determine Activation data.
            Entity owner = ClientManager.EByID[OwnerUID];
            // The ship moves in the world XZ plane, so its Z velocity becomes the 2D Y component
            // of the projectile velocity.
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;

            // Activate an new orb of dark matter at the prescribed position and direction.
            ClientManager.AddProjectile(new DarkMatterOrb(OwnerUID, this, ActivationVelocity, SpeedCapOfProjectile * ChargeRatio));

            //Play sound.
            AudioManager.PlaySound3D(SBType.Ability, "darkOrbShot", ref ActivationPosition);

            // We must create/intialize a network packet so that this activation will be visible to remote players.
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            // Called before the orb is built, so ProjectileID, which is assigned to the orb below,
            // lines up with this activation.
            AdjustProjectileIDForChargedAbility(1);

            DarkMatterOrb orb = new DarkMatterOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, ActivationVelocity, SpeedCapOfProjectile * ChargeRatio);
            orb.ID = ProjectileID;
            // Advances the orb using the packet's activation time and the latency. This orb passes
            // 1 as the last argument, where the plasma lances pass 0.25.
            orb.ApplyPrediction(NetworkActivationTime, latency, 1f);

            ClientManager.AddProjectile(orb);

            //Play sound.
            AudioManager.PlaySound3D(SBType.Ability, "darkOrbShot", ref ActivationPosition);
        }

        /// <summary>
        /// In this ability the base fields are written first, then charge, then velocity.
        /// ReadActivationPacket must keep the same order.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            base.WriteUniqueActivationData();
            WriteChargeRatio();
            NetManager.WriteAsHalfVector2(ActivationVelocity);
        }

        public override void ReadActivationPacket()
        {
            base.ReadActivationPacket();
            ReadChargeRatio();
            // ActivateRemote and CreateRemoteProjectile both build their orbs from this velocity
            // after the read.
            ActivationVelocity = NetManager.ReadHalfVector2();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds the same orb as ActivateRemote, but sets no ID and applies no prediction.
            return new DarkMatterOrb(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, ActivationVelocity, SpeedCapOfProjectile * ChargeRatio);
        }

        /// <summary>
        /// This and the next two overrides scale the base AI score by 1.35. A base of 0.4 becomes
        /// 0.54, so AI ships favour this ability more than the plasma orb, which uses 1.1.
        /// </summary>
        public override float ShouldBeginCharging(AIShip ai)
        {
            return base.ShouldBeginCharging(ai) * 1.35f;
        }

        public override float ShouldSetAsActiveProjectileAbility(AIShip ai)
        {
            return base.ShouldSetAsActiveProjectileAbility(ai) * 1.35f;
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            return base.ShouldActivateUniqueLogic(ai) * 1.35f;
        }

        /// <summary>
        /// Finds the aim offset from the intercept time t that solves (s² − v²)t² + 2d(−n·v)t − d²
        /// = 0. Here s is the shot speed, v the relative velocity, d the distance and n the unit
        /// vector to the target. For a still target 100 away and s = 10, the discriminant is
        /// 4,000,000, so t = 2000 × 0.5 / 100 = 10 frames and the offset is zero.
        /// </summary>
        public override void CalculateAttackOffset(AIShip ai)
        {
            Vector2 ownerXZVelocity = new Vector2(ai.SimulationState.Velocity.X, ai.SimulationState.Velocity.Z);
            Vector2 relativeXZVelocity;
            relativeXZVelocity.X = ai.TargetVelocity.X - (ai.SimulationState.Velocity.X - ownerXZVelocity.X);
            relativeXZVelocity.Y = ai.TargetVelocity.Y - (ai.SimulationState.Velocity.Z - ownerXZVelocity.Y);
            float relVelSquared = relativeXZVelocity.X * relativeXZVelocity.X + relativeXZVelocity.Y * relativeXZVelocity.Y;

            // Epsilon keeps the shot speed above zero when ChargeRatio is 0, so the quadratic's t²
            // coefficient still includes a speed term.
            float bulletSpeed = SpeedCapOfProjectile * (ChargeRatio + MathUtil.Epsilon);

            float bulletSpeedSquaredMinusRelVelSquared = bulletSpeed * bulletSpeed - relVelSquared; // radical

            float dotOfNormVectorTorelativeXZVelocity = -ai.NormalizedVectorToTarget.X * relativeXZVelocity.X + -ai.NormalizedVectorToTarget.Y * relativeXZVelocity.Y;

            float linearTerm = 2 * ai.DistanceToTarget * dotOfNormVectorTorelativeXZVelocity; //It'll produce a negative value.
            float constantTerm = -ai.DistanceToTargetSquared;

            // Attack offset is currently distance.
            ai.OffsetVectorCalculated.X = relativeXZVelocity.X * LifetimeOfProjectileInFrames;
            ai.OffsetVectorCalculated.Y = relativeXZVelocity.Y * LifetimeOfProjectileInFrames;

            float paramOnRelevantLine;

            // A negative discriminant means there is no real intercept, so the lifetime-based
            // offset set above is kept.
            float discriminant = linearTerm * linearTerm - 4 * bulletSpeedSquaredMinusRelVelSquared * constantTerm;

            // Same intercept solve as the plasma orb, but using the charged speed.
            if (discriminant >= 0)
            {
                paramOnRelevantLine = (-linearTerm + (float)Math.Sqrt(discriminant)) * (.5f / bulletSpeedSquaredMinusRelVelSquared);

                // The intercept is used only if it falls within the orb's lifetime in frames.
                // Otherwise the default offset stays.
                if (paramOnRelevantLine <= LifetimeOfProjectileInFrames)
                {
                    // Attack offset should be the vector rather.
                    ai.OffsetVectorCalculated.X = relativeXZVelocity.X * paramOnRelevantLine;
                    ai.OffsetVectorCalculated.Y = relativeXZVelocity.Y * paramOnRelevantLine;
                }
            }
        }

        /// <summary>
        /// Passes Force, Duration and FrictionDebuff through along with the base settings, so the
        /// copy builds the same orbs.
        /// </summary>
        public override Ability Clone()
        {
            return new FireDarkMatterOrb(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile,
                MaxDistanceOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, 
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, Force, Duration, FrictionDebuff);
        }
    }
}
