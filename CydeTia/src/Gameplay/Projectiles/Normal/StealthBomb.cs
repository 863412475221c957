/*
 * Drives one stealth projectile from launch to death: it flies along its own velocity with a smoke
 * trail, hits only enemies, hits harder the longer it has flown, and ends in a distortion blast.
 * Initialize sets its look, sound, trail, starting motion and stealth state. Update re-aims the
 * thrust each tick before handing over to the base update. EnemyHitLogic scales Damage before the
 * base hit logic runs. OnDeathMedia plays the death bursts, sound and crosshair marker.
 */
namespace CydeTia.Gameplay.Projectiles.Normal 
{
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework;
    using CydeTia.Audio;
    using CydeTia.Gameplay.Abilities.ProjectileAbilities;
    using CydeTia.Graphics.ThreeDimensional;
    using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
    using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.ThreeDimensional.VertexStreams;
    using CydeTia.Util;
    #endregion
    public class StealthBomb : Projectile
    {
        #region Constructor
        /// <summary>
        /// Categoric constuctor
        /// </summary>
        /// <param name="ownerUID"></param>
        public StealthBomb(ushort ownerUID, ProjectileAbility ability)
            : base(ownerUID, ability){}
        #region Extended Constructors
        /// <summary>
        /// 2-D overload of vector3 constructor
        /// This is really emergency code since projectiles cannot be passed 2d vectors via 
        /// creation packets
        /// </summary>
        /// <param name="ownerUID"></param>
        /// <param name="position"></param>
        public StealthBomb(ushort ownerUID, ref Vector2 position, ref Vector2 direction,
                                  ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }

        /// <summary>
        /// 3-D/Creation packet overload
        /// </summary>
        /// <param name="ownerUID"></param>
        /// <param name="position"></param>
        public StealthBomb(ushort ownerUID, ref Vector3 position, ref Vector2 direction,
                                  ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability){}
        #endregion
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Initializes projectile parameters that are specific to this projectile type
        /// </summary>
        protected override void Initialize()
        {
            IsStealth = true;
            TintColor = Color.White;
            // The factor passed is the square root of the satellite sprite light intensity, so an
            // intensity of 0.64 gives 0.8.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, .5));
            // Zero friendly hits and one enemy hit.
            HitsFriendly = 0;
            HitsEnemy = 1;

            RotateToFaceDirection();
            AudioManager.PlaySmartSound3D(SBType.Loop, "stealthBombLoop", this, 1);

            // The trail lives as long as the projectile. Its sizes, speeds and final alpha are
            // drawn at random per shot, with alpha between StealthAlphaMultiplier and 0.5.
            VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(.8f, 1), "smokeThick",
                                            BlendType.Distortion, this,
                                            new Color(255, 255, 255, 90), Color.White, 0,
                                            VStreamData.Smoke, .2f, MathUtil.LerpRand(9f, 12f), MathUtil.LerpRand(9f, 12f),
                                            MathUtil.LerpRand(.125f, .175f),
                                            MathUtil.LerpRand(175f, 225f),
                                            MathUtil.LerpRand(10f, 25f),
                                            -1, 1, 0,
                                            TimeBetweenSynchs, .5f, MathUtil.LerpRand(StealthAlphaMultiplier, .5f), 2f, .8f, false,
                                            true, float.MinValue);

            // Thrust points along the starting face direction, so RotateToFaceDirection must run
            // first.
            Acceleration = FaceDirection * AccelerationRate;
            // Starting velocity is SpeedCap times TimeBetweenSynchs rather than zero.
            Velocity = FaceDirection * SpeedCap * TimeBetweenSynchs; // pre accelerated a bit
            DoStealthAlphaLogic();
            // This projectile writes no periodic update packets.
            WritesPeriodicUpdatePacket = false;
        }

        /// <summary>
        /// //Updates the projectile
        /// </summary>
        /// <param name="timeSmooth">Bool that specifies whether or not to smooth velocity vector</param>
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // The order matters: rotation follows the current velocity, the face direction follows
            // that rotation, and the thrust is rebuilt along it. Thrust therefore always pushes
            // along the path being flown when base.Update runs.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            Acceleration = FaceDirection * AccelerationRate;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            // The multiplier grows from 1 toward 2 as the shot ages. At launch LifetimeRemaining
            // equals Lifetime, giving ×1. Halfway through it gives 2 − 0.5 = ×1.5. It is applied
            // before the base call so the hit uses the scaled Damage.
            Damage *= 2f - LifetimeRemaining / Lifetime;
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }

        protected override void OnDeathMedia()
        {
            // A distortion sphere the size of the projectile's Scale, with no drift.
            ParticleCreator.Burst(Position, Vector2.Zero,
                                              BurstDataManager.E_DistortSphere, Color.White,
                                              Scale, 1, 0, 1, false);
            // An imploding distortion ring sized to the impact radius, which matches the area the
            // blast reaches.
            ParticleCreator.Burst(Position, Vector2.Zero,
                                              BurstDataManager.E_DistortImplodeRing, Color.White,
                                              (float)ImpactRadius, 1, 0, 1, false);

            AudioManager.PlaySound3D(SBType.Explosion, "stealthBombExplo", ref Position, 1);
            // A crosshair model sized by ImpactRadius is attached to a new node at the blast point
            // and tinted with the owner's faction colour. OwnerUID must still be present in EByID
            // when the bomb dies.
            ClientManager.AddAttachedModel(ClientManager.AddIANode(Position,
                                                                    Vector2.Zero, Vector2.Zero,
                                                                    1, 1), SimpleModelManager.CrossHair, 
                                                                ClientManager.EByID[OwnerUID].Faction.BrightTint,
                                                                BlendType.Additive, 1, ImpactRadius,
                                                                0, 1, 200, 0, 1, 0, 0, 0, 0,
                                                                (float)(Math.PI / 30), 0,
                                                                1, false, .35f);
        }
        #endregion
    }
}
