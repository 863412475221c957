/*
 * Projectile that flies out along its launch heading, then after Delay seconds stops accelerating,
 * brakes and swings through half a turn over TimeToTurn seconds, and finally accelerates back the
 * opposite way. Initialize captures the launch rotation and builds a smoke trail. Update reads
 * elapsed lifetime on every call to pick the phase, then hands off to the base projectile update.
 * The trail is hidden while turning and narrowed afterwards, and death plays a fire burst and an
 * explosion sound.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class NX180 : Projectile
    {
        //Delay before turning around
        public float Delay;
        VStreamEmitter Emitter;
        /// <summary>
        /// Seconds the half turn takes; also the lifetime of the break emitter started when turning
        /// begins.
        /// </summary>
        float TimeToTurn = 0.5f;
        float InitialRotation;
        /// <summary>
        /// Set on the first turning frame so the break effect starts only once.
        /// </summary>
        bool HasBegunTurning;
        
        /// <summary>
        /// The three constructors differ only in how position is given; each stores the delay and
        /// can attach the looping longbow sound to this projectile.
        /// </summary>
        public NX180(ushort ownerUID, ProjectileAbility ability, float delay, bool playSmartSound = true)
            : base(ownerUID, ability)
        {
            Delay = delay;

            if (playSmartSound)
                AudioManager.PlaySmartSound3D(SBType.Loop, "longbow", this, 1.0f);
        }
        
        public NX180(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float delay, bool playSmartSound = true)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Delay = delay;

            if (playSmartSound)
                AudioManager.PlaySmartSound3D(SBType.Loop, "longbow", this, 1.0f);
        }

        public NX180(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float delay, bool playSmartSound = true)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Delay = delay;

            if (playSmartSound)
                AudioManager.PlaySmartSound3D(SBType.Loop, "longbow", this, 1.0f);
        }

        protected override void Initialize()
        {
            TintColor = Color.White;
            // The tint is scaled by the square root of the sprite light intensity, so an intensity
            // of 0.25 gives a factor of 0.5.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5));

            HitsFriendly = 0;
            HitsEnemy = 1;

            RotateToFaceDirection();

            Color emitterColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            Emitter = VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.3f, 0.325f), "smokeThick", BlendType.Alpha, this, emitterColor, emitterColor, 0,
                VStreamData.Smoke, 0.2f, MathUtil.LerpRand(3, 4), MathUtil.LerpRand(3, 4), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(125.0f, 150.0f), (MathUtil.LerpRand(10, 20)), -1f, 1f, 0f,
                TimeBetweenSynchs, 0.5f, MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f), 2f, 0.8f, false, true, float.MinValue);

            // Taken after RotateToFaceDirection, so the half turn is measured from the launch
            // heading.
            InitialRotation = Rotation;
            
            Acceleration = FaceDirection * AccelerationRate;
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Elapsed time is the lifetime used so far. timeTurning is negative until Delay has
            // passed, so before then neither branch runs and the launch acceleration set in
            // Initialize stays.
            float timeActivated = Lifetime - LifetimeRemaining;
            float timeTurning = timeActivated - Delay;

            if (timeActivated >= Delay && timeTurning <= TimeToTurn)
            {
                if (!HasBegunTurning)
                {
                    HasBegunTurning = true;
                    
                    TempEmitter breakEmitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.F_ShipBreaks_Generic, TimeToTurn, TempEmitterDataManager.Friction, Color.White, this, 1, 1);
                    breakEmitter.Emitter.SizeMultiplier = BoundingSphere.Radius;
                    breakEmitter.Emitter.ScaleMultiplier = BoundingSphere.Radius;
                }

                Velocity *= MathUtil.FrictionSubjectToTimeSmooth(0.96f, timeSmooth);

                Acceleration = Vector2.Zero;
                // This reduces to InitialRotation plus pi times the turn fraction; for example,
                // 0.25 s into a 0.5 s turn adds pi/2.
                Rotation = InitialRotation - (InitialRotation - (InitialRotation + (float)Math.PI)) * (timeTurning / TimeToTurn);
                Emitter.WidthRatio = 0f;
            }
            else if (timeTurning > TimeToTurn)
            {
                Emitter.WidthRatio = 0.2f;

                // The rotation is pinned to the reversed heading each frame, and FaceDirection is
                // refreshed before the acceleration uses it.
                Rotation = InitialRotation + (float)Math.PI;
                SetFaceDirectionToRotation();

                Acceleration = FaceDirection * AccelerationRate;
            }
            
            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Fire, Color.White, Scale, 1, 0, 1, false);

            AudioManager.PlaySound3D(SBType.Explosion, "exploLongbow", ref Position, 1f);
        }
    }
}
