/*
 * Fires a homing missile that is created locally on activation and rebuilt on remote clients from
 * a network packet. Locally, Activate takes the direction from the button when one is bound and
 * picks a target nearest that direction within MaxDistanceOfProjectile. It then adds a
 * HomingMissile and calls base.Activate to produce the activation packet.
 * WriteUniqueActivationData and ReadActivationPacket handle position, time, direction, target and
 * projectile ID in the same order. ActivateRemote relies on that order to rebuild the missile with
 * the sender's ID and target and advance it by latency.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Homing;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Util;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Homing
{
    /// <summary>
    /// Data to adhere to initialiation packet.
    /// OwnerID
    /// Position
    /// ActivationTime
    /// Direction
    /// TargetID
    /// ProjectileID
    /// </summary>
    public class FireMissleTurret : HomingProjectileAbility
    {
        /// <summary>
        /// Launch speed given to every HomingMissile this ability builds, separate from the
        /// acceleration and speed cap passed to the base.
        /// </summary>
        public float InitialSpeed;

        public FireMissleTurret(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
                                    float pAcceleration, float pMaxSpeed, float pViewAngle, 
                                    float pScale, float pDamage, ushort pImpactRadius, string pAnimationName, 
                                    float cooldown, float energyCost, float heatCost, float shieldCost,
                                    float hullCost, byte maxPayload, float initialSpeed)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pViewAngle, pScale, pDamage, pImpactRadius,
           pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, false)
        {
            InitialSpeed = initialSpeed;
            IsRocketAbility = true;
        }

        /// <summary>
        /// Used by Clone. It takes the stored max distance and view cone cosine instead of a view
        /// angle, plus the global cooldown and ID, so a copy matches the original.
        /// </summary>
        private FireMissleTurret(string name, AbilityType type, AbilityAlignment alignment, float pLifetime,
                                        float pAcceleration, float pMaxSpeed, float pMaxDistance, float pViewAngleCosine,
                                        float pScale, float pDamage, ushort pImpactRadius, string pAnimationName,
                                        float cooldown, float energyCost, float heatCost, float shieldCost,
                                        float hullCost, byte maxPayload, float globalCooldown, ushort id, float initialSpeed)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pViewAngleCosine, pScale, pDamage, pImpactRadius,
           pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, id, false)
        {
            InitialSpeed = initialSpeed;
        }

        public override void Activate()
        {
            // Determine Activation data.
            if(Button != null)
            {
                // Without a bound button, ActivationDirection keeps whatever value it already
                // held, such as the one set by ShouldActivateUniqueLogic.
                ActivationDirection = Button.Direction;
                // The button's Y component is negated before it serves as the activation
                // direction.
                ActivationDirection.Y *= -1;
                //Projectile owner must know their target.
            }
            //Retrieve target and set to ActivationDirection.
            GetTargetUIDNearestToDirection(ActivationDirection, MaxDistanceOfProjectile, false);

            // Activate an new homing missile at the prescribed position and direction.
            HomingMissile projectile = new HomingMissile(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID,
                this, InitialSpeed);
            // The missile was constructed with TargetUID as resolved by the lookup above. That
            // same field is later serialized by WriteTarget.
            ClientManager.AddProjectile(projectile);

            // We must create/intialize a network packet so that this activation will be visible to remote players.
            base.Activate();
        }

        public override void ActivateRemote(float latency)
        {
            HomingMissile projectile = new HomingMissile(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID,
                this, InitialSpeed);
            // Replacing the locally generated ID with the sender's ProjectileID lets the copies on
            // both machines be referred to by the same ID.
            projectile.ID = ProjectileID;
            projectile.TargetUID = TargetUID;
            // Advances the missile from the sender's activation time using the latency, so it
            // starts closer to where the sender's copy already is.
            projectile.ApplyPrediction(NetworkActivationTime, latency);

            ClientManager.AddProjectile(projectile);
        }

        /// <summary>
        /// The order here must match ReadActivationPacket field for field. Reordering either side
        /// would misread every later field.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationPosition();
            WriteActivationTime();

            WriteActivationDirection();

            WriteTarget();

            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationPosition();
            ReadActivationTime();

            ReadActivationDirection();

            ReadTarget();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            // Builds a missile from the current activation fields, without the separate ID and
            // target assignments that ActivateRemote makes.
            return new HomingMissile(OwnerUID, ref ActivationPosition, ref ActivationDirection, TargetUID, this, InitialSpeed);
        }

        /// <summary>
        /// Returns a desirability score. It is zero unless the AI is aggressive and has a target;
        /// otherwise it is 1 - distance / (range * (1 + OneMinusPiloting)), which goes negative
        /// beyond that stretched range. Example: range 500, OneMinusPiloting 0.25 and a target 250
        /// away give 1 - 250/625 = 0.6.
        /// </summary>
        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            if(ai.ActiveStrategy == AIStrategy.Aggressive && ai.TargetUID != 0)
            {
                // Side effect: whenever a score is produced, even a low one, the next activation
                // is aimed at the simulated target.
                ActivationDirection = ai.NormalizedVectorToSimulatedTarget;
                return (1 - ai.DistanceToSimulatedTarget / (MaxDistanceOfProjectile * (1 + ai.OneMinusPiloting)));
            }
            return 0f;
        }

        public override Ability Clone()
        {
            return new FireMissleTurret(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, 
                MaxDistanceOfProjectile, ViewConeAngleCosineOfProjectile, ProjectileScale, ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, 
                Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, InitialSpeed);
        }
    }
}
