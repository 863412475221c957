/*
 * Defines a projectile that launches along its facing at full speed. It carries a looping sound,
 * two particle emitters, a randomly chosen coffin model and two streak sprites. Each update it
 * turns to match its velocity before the base update runs. It adds no effect when it hits an
 * enemy; on death it plays a burst and asks its owner's ability to create a field where it died.
 */
using CydeTia.Gameplay.Abilities;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class PoisonCoffin : Projectile
    {
        public PoisonCoffin(ushort ownerUID, ProjectileAbility ability)
            : base(ownerUID, ability)
        {
        }
        public PoisonCoffin(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }
        public PoisonCoffin(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {

        }

        protected override void Initialize()
        {
            Mass = 8;

            TintColor = DrawUtil.TargetReticleGreen;

            HitsFriendly = 0;
            HitsEnemy = 1;

            RotateToFaceDirection();
            // RotateToFaceDirection must run first so that FaceDirection is set before velocity is
            // derived from it; the projectile then starts at exactly SpeedCap.
            Velocity = FaceDirection * SpeedCap;

            WritesDeathPacket = true;

            AudioManager.PlaySmartSound3D(SBType.Loop, "anathemosLoop", this, 1f);
            Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat, Lifetime, TempEmitterDataManager.Corrode, new Color(20, 100, 30, 255), this, Scale, StealthAlphaMultiplier);
            // Unlike the corrode emitter, which is bounded by Lifetime, this sparkle emitter is
            // given float.MaxValue and so has no lifetime limit of its own.
            Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle, float.MaxValue, TempEmitterDataManager.SageSurgeDoubleScale, DrawUtil.TargetReticleGreen, this, Scale, .5f);

            bool lerpNormalScaling = true;
            // Rand.Next(Length) yields an index from 0 to Length - 1, so each listed coffin model
            // is equally likely to be picked for this projectile.
            ClientManager.AddAttachedModel(this, SimpleModelManager.GetModelByName(HullManager.CoffinNames[ClientManager.Rand.Next(HullManager.CoffinNames.Length)])
                , Color.White, BlendType.Alpha, Lifetime, Scale, Scale, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, lerpNormalScaling, .35f);

            // Two looping additive streaks share the same texture and color and differ only in two
            // paired size-like arguments and the final value.
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, DrawUtil.TargetReticleGreen, 255, ref TDManager.AlphaRotationZero, .2f, ref TDManager.AlphaRotationZero,
                .2f, Lifetime, 5, 5, 0, 0, 0, 0, .075f, this);
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Loop, BlendType.Additive, DrawUtil.TargetReticleGreen, 255, ref TDManager.AlphaRotationZero, .2f, ref TDManager.AlphaRotationZero,
                .2f, Lifetime, 3, 3, 0, 0, 0, 0, .15f, this);
        }



        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            RotateToVelocityDirection();
            // Face direction is synced to the new rotation so that it follows the velocity,
            // matching how it was set up in Initialize.
            SetFaceDirectionToRotation();

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        /// <summary>
        /// Left empty, so this class adds no per-hit effect of its own on enemy contact.
        /// </summary>
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
        }

        protected override void OnDeathMedia()
        {
            AudioManager.PlaySound3D(SBType.Ability, "igniteCore", Position);

            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_EnergeticBurst, DrawUtil.TargetReticleGreen, ImpactRadius, 1, 1, 1, false);

            // The owner entity is looked up by OwnerUID and its ability by AbilityID; the field is
            // created at the death position.
            ClientManager.EByID[OwnerUID].Abilities[AbilityID].CreateField(null, Position, 1f, 1f);
        }
    }
}
