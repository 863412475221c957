using System;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class BeamEmitter : Projectile
    {
        #region Initialization METHODS

        /// <summary>
        /// Used to create a projectile and throw it into the world.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        /// <param name="endAngle">The distance (in degrees) that the BeamEmitter will rotate</param>
        /// <param name="friction">The friction the BeamEmitter experiences throughout its lifetime (with knowledge that it is actually attached to a ship)</param>
        /// <param name="mass">The mass used to calculate movement</param>
        /// <param name="initialSpeed">The unit/s speed in which the BeamEmitter starts moving</param>
        /// <param name="numBeams">The number of beams that emitter nodes shoot out</param>
        /// <param name="initialRotation">The initial rotation of the BeamEmitter</param>
        /// <param name="timeToActivate">The time it takes to charge up</param>
        public BeamEmitter(ushort ownerUID, ProjectileAbility ability, float endAngle, float friction, float mass, float initialSpeed, int numBeams, float initialRotation, float timeToActivate)
            : base(ownerUID, ability)
        {
            EndAngle = endAngle;
            Friction = friction;
            Mass = mass;
            // Launched along the owner's current facing direction; the simulation constructors use
            // the passed direction instead.
            Velocity = ClientManager.EByID[OwnerUID].SimulationState.FaceDirection * initialSpeed;
            InitialRotation = initialRotation;
            TimeToActivate = timeToActivate;

            // Called in the constructor because InitialRotation must already be set; the first
            // node starts at that angle.
            AddEmitterNodes(numBeams);
        }

        /// <summary>
        /// Used for simulation only.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="position">Required position of the projectile</param>
        /// <param name="direction">Required direction of the projectile</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        /// <param name="endAngle">The distance (in degrees) that the BeamEmitter will rotate</param>
        /// <param name="friction">The friction the BeamEmitter experiences throughout its lifetime (with knowledge that it is actually attached to a ship)</param>
        /// <param name="mass">The mass used to calculate movement</param>
        /// <param name="initialSpeed">The unit/s speed in which the BeamEmitter starts moving</param>
        /// <param name="numBeams">The number of beams that emitter nodes shoot out</param>
        /// <param name="initialRotation">The initial rotation of the BeamEmitter</param>
        /// <param name="timeToActivate">The time it takes to charge up</param>
        public BeamEmitter(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float endAngle, float friction, float mass, float initialSpeed, int numBeams, float initialRotation, float timeToActivate)
            : base(ownerUID, ref position, ref direction, ability)
        {
            EndAngle = endAngle;
            Friction = friction;
            Mass = mass;
            Velocity = direction * initialSpeed;
            InitialRotation = initialRotation;
            TimeToActivate = timeToActivate;

            AddEmitterNodes(numBeams);
        }

        /// <summary>
        /// Used for simulation only.
        /// </summary>
        /// <param name="ownerUID">The UID of the projectile's owner</param>
        /// <param name="position">Required position of the projectile</param>
        /// <param name="direction">Required direction of the projectile</param>
        /// <param name="ability">The projectile's server-applied ability</param>
        /// <param name="endAngle">The distance (in degrees) that the BeamEmitter will rotate</param>
        /// <param name="friction">The friction the BeamEmitter experiences throughout its lifetime (with knowledge that it is actually attached to a ship)</param>
        /// <param name="mass">The mass used to calculate movement</param>
        /// <param name="initialSpeed">The unit/s speed in which the BeamEmitter starts moving</param>
        /// <param name="numBeams">The number of beams that emitter nodes shoot out</param>
        /// <param name="initialRotation">The initial rotation of the BeamEmitter</param>
        /// <param name="timeToActivate">The time it takes to charge up</param>
        public BeamEmitter(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float endAngle, float friction, float mass, float initialSpeed, int numBeams, float initialRotation, float timeToActivate)
            : base(ownerUID, ref position, ref direction, ability)
        {
            EndAngle = endAngle;
            Friction = friction;
            Mass = mass;
            Velocity = direction * initialSpeed;
            InitialRotation = initialRotation;
            TimeToActivate = timeToActivate;

            AddEmitterNodes(numBeams);
        }

        /// <summary>
        /// Called once per object type. Used for creating sprite/AI Logic (not including sprite location which should be updated in UpdateSprite3D()), network sync flags, and other essential one-time things.
        /// </summary>
        protected override void Initialize()
        {
            CanBeKilled = false;

            BlendMode = BlendType.Additive;
            
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsFriendly = 0;
            HitsEnemy = 0;
            // Facing starts on the X axis; Update then sets it from Rotation each frame.
            FaceDirection = Vector2.UnitX;

            // Looping charge sound; its intensity follows charge progress in Update.
            ChargeSound = AudioManager.PlaySmartSound3D(SBType.Loop, "chargeBuzz", this, 1f);
        }

        private void AddEmitterNodes(int numBeams)
        {
            EmitterNodes = new AnimatedSprite[numBeams];
            // Nodes are spaced evenly around a full circle. For example, 4 beams are a quarter
            // turn (about 1.571 rad) apart.
            AngleBetweenEmitters = MathUtil.TwoPi / (float)numBeams;

            float rotation = InitialRotation;

            Color color = Color.White;
            // Node brightness follows the square root of the satellite light intensity; an
            // intensity of 0.25 gives a factor of 0.5.
            DrawUtil.MultiplyColorIntensity(ref color, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5));

            for(int i = 0; i < numBeams; i++)
            {
                EmitterNodes[i] = ClientManager.AddAnimatedSprite("beamEmitterNode", AnimationType.Loop, BlendType.Alpha, color, 255, ref TDManager.ScaleAlphaRotationZero, 0f, ref TDManager.ScaleAlphaRotationZero, 0f, Lifetime, 1, 1, 0, 0, 0, rotation, 0, this);
                rotation += AngleBetweenEmitters;
            }

            ClientManager.AddAnimatedSprite("overload", AnimationType.None, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.BrightTint, 255, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime, 1, 1, 0, 0, 0, 0, 0.2f, this);
        }
        #endregion

        /// <summary>
        /// The angle (in radians) that the BeamEmitter will rotate
        /// </summary>
        public float EndAngle;

        /// <summary>
        /// The amount of friction applied to the BeamEmitter (with the assumption that it is attached to a ship)
        /// </summary>
        public float Friction;

        /// <summary>
        /// The angle (in radians) the BeamEmitter starts out with
        /// </summary>
        public float InitialRotation;

        /// <summary>
        /// The amount of time it takes to charge up
        /// </summary>
        public float TimeToActivate;

        /// <summary>
        /// Determines whether or not this projectile is active and doing damage
        /// </summary>
        public bool IsActive;

        protected float AngleBetweenEmitters;

        public AnimatedSprite[] EmitterNodes;

        private SmartCue3D ChargeSound;

        /// <summary>
        /// Updates the position and AI of all game objects
        /// </summary>
        /// <param name="timeSmooth">Multiplier to allow logic execution to be framerate independent</param>
        /// <param name="isPrediction">Is this update call a result of local prediction?</param>
        /// <returns>Returns a result byte. 255 -> no net synch required. 0 -> Position and Velocity Net Synch Required. 1 -> Additional Net Synch Required.</returns>
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Friction is adjusted for frame time so the slowdown stays the same at any framerate.
            float frictionMultiplierEffectiveOverTime = MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
            Velocity.X *= frictionMultiplierEffectiveOverTime;
            Velocity.Y *= frictionMultiplierEffectiveOverTime;

            // Charge, rotation and sound run only on real updates, never on prediction replays.
            if(!isPredictionUpdate)
            {
                float currentTime = Lifetime - LifetimeRemaining;
                // Charge progress from 0 to 1 over TimeToActivate; a TimeToActivate of 0 gives
                // infinity, which Min caps at 1.
                float rangeLerp = Math.Min(1, currentTime / TimeToActivate);

                if (rangeLerp != 1) { ChargeSound.SetPowerRatio(rangeLerp); }

                // Alpha shows the charge: half charged gives 127. IsActive becomes true only once
                // alpha reaches 255.
                TintColor.A = (byte)(rangeLerp * 255);

                if (TintColor.A == 255) { IsActive = true; }

                // Rotation holds at InitialRotation until charged, then moves linearly to
                // InitialRotation + EndAngle by the end of Lifetime. For example, Lifetime 4,
                // TimeToActivate 1, time 2.5 gives half of EndAngle.
                Rotation = InitialRotation + (EndAngle * (Math.Max(0, currentTime - TimeToActivate) / (Lifetime - TimeToActivate)));
                float rotation = Rotation;
                for(int i = 0; i < EmitterNodes.Length; i++)
                {
                    // Every node keeps its fixed spacing from the body's rotation.
                    EmitterNodes[i].Rotation = rotation;
                    rotation += AngleBetweenEmitters;
                }
                
                SetFaceDirectionToRotation();
            }

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        #region HIT LOGIC

        /// <summary>
        /// Left empty so the base hit logic never runs for this projectile.
        /// </summary>
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
        }

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_Electrical, TintColor, BoundingSphere.Radius, 1);
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_LaserHit, TintColor, BoundingSphere.Radius * 2, 1, 1);

            // The reference is dropped at death so the charge sound is no longer driven.
            ChargeSound = null;
        }
        #endregion

        #region SERIALIZATION METHODS
        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);

            // Only InitialRotation is sent, at half precision, so remote copies start their nodes
            // at a slightly rounded angle. The write order must match ReadCreationPacket.
            NetManager.WriteAsHalfSingle(InitialRotation, writer);
        }

        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);

            InitialRotation = reader.ReadHalfSingle();
        }
        #endregion

        public float GetRangeLerp()
        {
            // Sweep progress after charging, clamped to 0 through 1; stays 0 while still charging.
            return MathHelper.Clamp((Lifetime - LifetimeRemaining - TimeToActivate) / (Lifetime - TimeToActivate), 0, 1);
        }
    }
}
