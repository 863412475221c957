using System;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Homing
{
    /// <summary>
    /// An orange shot with a lasting smoke trail that can target a single entity.
    /// </summary>
    /// <remarks>
    /// This class will create corresponding view reactive emitter trails.
    /// </remarks>
    public class HeatSeeker : HomingProjectile
    {
        /// <summary>
        /// The acceleration at full target heat. The actual rate is scaled down from this every
        /// frame.
        /// </summary>
        public float MaxAcceleration;

        /// <summary>
        /// Creates a new heatseeker.
        /// </summary>
        /// <remarks>
        /// This constructor will be used for client derived explosions to deterministically compute each frame's position.
        /// </remarks>
        public HeatSeeker(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, targetUID, ability)
        {
            Init(initialSpeed);
        }
        /// <summary>
        /// Creates a new heatseeker.
        /// </summary>
        /// <remarks>
        /// This constructor will be used for client derived explosions to deterministically compute each frame's position.
        /// </remarks>
        /// <param name="position">The missile's initial position.</param>
        public HeatSeeker(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            Init(initialSpeed);
        }

        /// <summary>
        /// Creates a new heatseeker.
        /// </summary>
        /// <remarks>
        /// This constructor will be used for client derived explosions to deterministically compute each frame's position.
        /// </remarks>
        /// <param name="position">The missile's initial position.</param>
        public HeatSeeker(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            Init(initialSpeed);
        }

        private void Init(float initialSpeed)
        {
            // The missile is turned to its launch velocity straight away so it is drawn facing the
            // right way from its first frame.
            Velocity = FaceDirection * initialSpeed;
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            BlendMode = BlendType.Alpha;
            TintColor = Color.White;
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5f));
            HitsFriendly = 0;
            HitsEnemy = 1;
            AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref Position, 1.0f);
            AudioManager.PlaySmartSound3D(SBType.Loop, "trackingMissile", this, 1); 

            Color color = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.45f, 0.55f), "smokeThick", BlendType.Alpha, this, color, color, 0, VStreamData.Smoke, 0.2f, MathUtil.LerpRand(6f, 8), MathUtil.LerpRand(6f, 8),
                MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(125f, 175f), MathUtil.LerpRand(10f, 20f),
                -1, 1, -0.1f, TimeBetweenSynchs, 0.5f,
                MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f), 2f, 0.8f, false, true);

            // The base acceleration is kept here because AccelerationRate is overwritten every
            // frame.
            MaxAcceleration = AccelerationRate;
            // The missile keeps tracking targets that others cannot target.
            CanTrackUntargetable = true;
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            int ret = base.Update(timeSmooth, isPredictionUpdate);

            // If it has a target...
            if (TargetUID != 0)
            {
                // ...scale the acceleration with the target's heat.
                AccelerationRate = MaxAcceleration * ClientManager.EByID[TargetUID].Statistics.Heat.CurrentRatio;
            }

            // The missile is rotated after the base update so it faces the velocity that homing
            // has just changed.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            return ret;
        }

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_Fire, Color.White, Scale, 1, 0, 1f);
        }
    }
}
