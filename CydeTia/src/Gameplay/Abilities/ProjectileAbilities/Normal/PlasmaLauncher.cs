/*
 * Fires one plasma particle per activation along the owner's facing, rotated by a wobble that
 * depends on game time, and passes the owner's planar velocity to it. Locally, Activate computes
 * the direction and velocity, spawns the particle and writes an activation packet. Remote clients
 * read the same fields and spawn a latency-predicted copy in ActivateRemote. Both paths share a
 * per-instance throttle that plays the fire sound at most once per 0.24 seconds, and the AI score
 * favours refiring soon after the last activation.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Projectiles.Normal;
using CydeTia.Util;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal
{
    public class PlasmaLauncher : ProjectileAbility
    {
        public float EndScaleRatio;
        public float Friction;
        public Vector2 ActivationVelocity;

        /// <summary>
        /// Wobble amplitudes in radians and their angular frequencies; Activate sums the three
        /// sinusoids.
        /// </summary>
        private static float SmallAmplitude = 0.0436332314f;
        private static float MediumAmplitude = MathHelper.Pi / 52;
        private static float LargeAmplitude = MathHelper.Pi / 36;
        private static float SmallAmplitudeFrequency = 12 * (float)Math.PI;
        private static float MediumAmplitudeFrequency = 5f * (float)Math.PI;
        private static float LargeAmplitudeFrequency = 4.1783185f;

        public float Heat;

        public PlasmaLauncher(string name, AbilityType type, AbilityAlignment alignment,
                        float pLifetime, float pAcceleration, float pMaxSpeed, float pScale, float pDamage, ushort pImpactRadius,
                        String pAnimationName, float cooldown, float energyCost,
                        float heatCost, float shieldCost,
                        float hullCost, byte maxPayload, float endScaleRatio, float friction, float heat)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload)
        {
            EndScaleRatio = endScaleRatio;
            Friction = friction;
            Heat = heat;
            // Only the public constructor sets Pressed activation, invulnerable projectiles and
            // the melee flag; the protected one gets ProjectileInvulnarable from the registered
            // blueprint in the base class.
            ActivationState = ButtonWrapperState.Pressed;
            ProjectileInvulnarable = true;
            IsMeleeAbility = true;
        }

        protected PlasmaLauncher(string name, AbilityType type, AbilityAlignment alignment,
                        float pLifetime, float pAcceleration, float pMaxSpeed, float pMaxDistance, float pScale, float pDamage, ushort pImpactRadius,
                        String pAnimationName, float cooldown, float energyCost,
                        float heatCost, float shieldCost,
                        float hullCost, byte maxPayload, float globalCooldown, ushort ID, float endScaleRatio, float friction, float heat)
            : base(name, type, alignment, pLifetime, pAcceleration, pMaxSpeed, pMaxDistance, pScale, pDamage, pImpactRadius,
                   pAnimationName, cooldown, energyCost, heatCost, shieldCost, hullCost, maxPayload, globalCooldown, ID)
        {
            EndScaleRatio = endScaleRatio;
            Friction = friction;
            Heat = heat;
            // Replaces the passed maximum distance with a friction-based travel distance, starting
            // from 40% of the peak speed.
            MaxDistanceOfProjectile = MathUtil.FrictionDistanceTraveled(MaxSpeedOfProjectile * 0.4f, Friction, 0.01f);
        }

        /// <summary>
        /// At 60 updates a second, this lets the sound replay at most on every 15th frame.
        /// </summary>
        private static float TimeBetweenFireSounds = 0.24f;
        private float TimeOfLastFireSound;
        public override void Activate()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            // oscillatorily offset the activation direction to make channels harder to anticipate
            float modulatorTime = ClientManager.TotalElapsedGameTimeSeconds;
            // The offset never exceeds the sum of the three amplitudes, and any two activations at
            // the same game time get the same offset.
            float offset = (float)(LargeAmplitude * Math.Cos(modulatorTime * LargeAmplitudeFrequency)
                    + MediumAmplitude * Math.Sin(modulatorTime * MediumAmplitudeFrequency)
                    + SmallAmplitude * Math.Cos(modulatorTime * SmallAmplitudeFrequency));

            float cos = (float)Math.Cos(offset);
            float sin = (float)Math.Sin(offset);

            // Standard 2D rotation of the facing vector by the offset angle.
            ActivationDirection.X = owner.SimulationState.FaceDirection.X * cos - owner.SimulationState.FaceDirection.Y * sin;
            ActivationDirection.Y = owner.SimulationState.FaceDirection.X * sin + owner.SimulationState.FaceDirection.Y * cos;
            
            // The planar velocity takes the 3D Z component as its Y.
            ActivationVelocity.X = owner.SimulationState.Velocity.X;
            ActivationVelocity.Y = owner.SimulationState.Velocity.Z;

            DoFireSoundLogic();
            ClientManager.AddProjectile(new PlasmaLauncherParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, EndScaleRatio, Friction, ActivationVelocity, Heat));
            WriteActivationPacket();
        }

        public override void ActivateRemote(float latency)
        {
            PlasmaLauncherParticle particle = new PlasmaLauncherParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, EndScaleRatio, Friction, ActivationVelocity, Heat);
            particle.ID = ProjectileID;
            particle.ApplyPrediction(NetworkActivationTime, latency, 0.5f);
            ClientManager.AddProjectile(particle);
            DoFireSoundLogic();
        }

        private void DoFireSoundLogic()
        {
            if (ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastFireSound >= TimeBetweenFireSounds)
            {
                AudioManager.PlaySound3D(SBType.Shot, "fireFast", ref ClientManager.EByID[OwnerUID].Position2D);
                TimeOfLastFireSound = ClientManager.TotalElapsedGameTimeSeconds;
            }
        }

        /// <summary>
        /// Order must match ReadActivationPacket.
        /// </summary>
        public override void WriteUniqueActivationData()
        {
            WriteActivationTime();
            WriteActivationPosition();
            WriteActivationDirection();
            WriteOwnerVelocity();
            WriteProjectileID();
        }

        public override void ReadActivationPacket()
        {
            ReadActivationTime();
            ReadActivationPosition();
            ReadActivationDirection();
            ActivationVelocity = ReadOwnerVelocity();
            ReadProjectileID();
        }

        public override Projectile CreateRemoteProjectile()
        {
            return new PlasmaLauncherParticle(OwnerUID, ref ActivationPosition, ref ActivationDirection, this, EndScaleRatio, Friction, ActivationVelocity, Heat);
        }

        public override float ShouldActivateUniqueLogic(AIShip ai)
        {
            // bonus aggression if fresh
            float lifeTime = ClientManager.TotalElapsedGameTimeSeconds - ActivationTime;
            // Within the first second after activation, the base score is divided by the squared
            // elapsed time: at 0.5 seconds it is quadrupled, and at 0.1 seconds it is multiplied
            // by 100. At exactly 0 or from 1 second on, the base score is used unchanged.
            if (lifeTime < 1f && lifeTime > 0f) return base.ShouldActivateUniqueLogic(ai) / (lifeTime * lifeTime);
            
            else return base.ShouldActivateUniqueLogic(ai);
        }

        public override Ability Clone()
        {
            // The protected constructor recomputes MaxDistanceOfProjectile from speed and
            // friction, so the distance passed here is not kept.
            return new PlasmaLauncher(Name, Type, Alignment, LifetimeOfProjectile, AccelerationRateOfProjectile, SpeedCapOfProjectile, MaxDistanceOfProjectile, ProjectileScale,
                ProjectileDamage, ProjectileImpactRadius, ProjectileAnimationName, Cooldown, EnergyCost, HeatCost, ShieldCost, HullCost, MaxPayload, GlobalCooldown, ID, EndScaleRatio, Friction, Heat);
        }
    }
}
