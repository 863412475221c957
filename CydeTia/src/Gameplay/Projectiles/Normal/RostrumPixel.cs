/*
 * Builds an enemy-only projectile whose color follows its owner's health, which spins, trails
 * square after-images, and kills any enemy it touches outright. Initialize sets the tint, hit
 * flags, motion and an attached after-image emitter, EnemyHitLogic destroys the struck entity, and
 * OnDeathMedia adds no effects.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using System;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class RostrumPixel : Projectile
    {
        public RostrumPixel(ushort ownerUID, ProjectileAbility ability)
            : base(ownerUID, ability)
        {
        }
        public RostrumPixel(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }
        public RostrumPixel(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }

        protected override void Initialize()
        {
            // The 2.5 exponent keeps the tint near red until health is high: at HPRatio 0.5 the
            // weight is about 0.18, so mostly red, and it reaches pure cyan only at 1.0.
            TintColor = Color.Lerp(new Color(255,0,0), new Color(0,255,255), (float)Math.Pow(ClientManager.EByID[OwnerUID].HPRatio, 2.5));
            HitsFriendly = 0;
            HitsEnemy = 1;
            BlendMode = BlendType.Additive;
            Mass = float.MaxValue;
            AngularVelocity = .35f;
            // The projectile starts at SpeedCap along its facing direction instead of building up
            // speed.
            Velocity = FaceDirection * SpeedCap;
            TempEmitter ae = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_AfterImage,
                float.MaxValue,
                TempEmitterDataManager.AfterImage, TintColor, this,
                BoundingSphere.Radius, .025f);
            ae.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["square"];
            // Setting min and max to AngularVelocity makes every after-image square spin at the
            // projectile's own rate, and the Pi start delta offsets each one by half a turn.
            ae.Data.StartRotationVelocityMin = AngularVelocity;
            ae.Data.StartRotationVelocityMax = AngularVelocity;
            ae.Emitter.LifetimeMultiplier = UpdatePacketLifetimeRemainingCutOff;
            ae.Data.StartRotationDelta = MathHelper.Pi;
        }
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            Entity e = ClientManager.EByID[enemyUID];
            // No damage is computed and no health is checked; every enemy hit is killed.
            e.Kill(false);
        }
        /// <summary>
        /// Empty, so the projectile ends with no burst or sound.
        /// </summary>
        protected override void OnDeathMedia()
        {
        }
    }
}
