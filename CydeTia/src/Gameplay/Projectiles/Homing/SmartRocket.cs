/*
 * Defines a homing rocket that may track untargetable entities, launches along its facing at a
 * given speed and keeps its rotation and facing locked to its velocity after every base update.
 * Without a target it accelerates straight ahead at AccelerationRate; with one, steering is left
 * to the base update. Construction also starts a looping 3D sound and a smoke emitter tinted with
 * the owner's faction colour. A hit attaches a Gemini beacon for the owner to the struck enemy,
 * and death plays a fire burst and an explosion sound.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Util;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.EventSystem;

namespace CydeTia.Gameplay.Projectiles.Homing
{
    public class SmartRocket : HomingProjectile
    {
        public SmartRocket(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, targetUID, ability)
        {
            CanTrackUntargetable = true;
            // Init reads FaceDirection, Lifetime and OwnerUID, so it runs last in each
            // constructor.
            Init(initialSpeed);
        }
        public SmartRocket(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            CanTrackUntargetable = true;
            Init(initialSpeed);
        }
        public SmartRocket(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            CanTrackUntargetable = true;
            Init(initialSpeed);
        }
        private void Init(float initialSpeed)
        {
            Velocity = (FaceDirection * initialSpeed);
            // Rotation is taken from velocity first, then FaceDirection is rebuilt from that
            // rotation so the two agree.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            BlendMode = BlendType.Alpha;
            TintColor = Color.White;
            // Tint brightness scales with the square root of the sprite light intensity, e.g. 0.25
            // gives a multiplier of 0.5.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5f));
            HitsFriendly = 0;
            HitsEnemy = 1;
            AudioManager.PlaySmartSound3D(SBType.Loop, "swarmerRocket", this, 1);
            Color tint = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // The trail lasts the rocket's Lifetime, and several sizes and rates are drawn with
            // LerpRand, so each rocket's smoke differs slightly.
            VStreamBatch.AddEmitter(Lifetime,
                                    MathUtil.LerpRand(0.45f, 0.55f),
                                    "smokeThick",
                                    BlendType.Alpha,
                                    this, tint, tint,
                                    0, VStreamData.Smoke,
                                    0.2f,//speedCapOverride 
                                    MathUtil.LerpRand(6.0f,8.0f), //max X //Max Scale
                                    MathUtil.LerpRand(6.0f,8.0f), //max Y //Max Scale
                                    MathUtil.LerpRand(0.125f,0.175f), //Init scale // width
                                    MathUtil.LerpRand(125,175), //Final scale //Height
                                    MathUtil.LerpRand(10,20), //rotation W
                                    -1, //Rotation direction 1 //Pointing direction
                                    1, //scaleMultiplier
                                    -0.1f, //colorMultiplier
                                    TimeBetweenSynchs, //timeToActivate
                                    0.5f, //inertiaEffect
                                    MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f), //alphaMultiplier
                                    2, //alphaSpeedupMultiplier
                                    0.8f, //alphaSlowdownMultiplier
                                    false, //dynamicAlpha
                                    true, //dynamicColor
                                    float.MinValue
                                    );
        }
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            if (TargetUID == 0)
            {
                // TargetUID 0 means no target, so the rocket thrusts along its current facing;
                // with a target, Acceleration is not touched here.
                Acceleration = AccelerationRate * FaceDirection;
            }
            int ret = base.Update(timeSmooth, isPredictionUpdate);
            // The base update may change velocity, so rotation and facing are realigned
            // afterwards, in the same order as Init.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            return ret;
        }
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            // The beacon is attached before the base hit logic runs.
            ClientManager.EByID[OwnerUID].AttachGeminiBeaconTo(enemyUID);
            base.EnemyHitLogic(enemyUID, relativeHitPosition);
        }
        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_Fire, Color.White, Scale, 1f, 0, 1f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "exploSwarmer", ref Position, 1.0f);
        }
    }
}
