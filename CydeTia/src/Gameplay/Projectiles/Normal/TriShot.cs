/*
 * A projectile drawn with additive blending in the owner's faction tint, trailed by spinning star
 * after-images and a ring sprite for its whole lifetime, with a looping sound. On death it plays
 * two particle bursts and a hit sound at its position.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class TriShot : Projectile
    {
        #region Definitions

        #endregion

        #region Instance Fields

        #endregion

        #region Constructors

        public TriShot(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability) 
            : base(ownerUID, ref position, ref direction, ability) { }
        public TriShot(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }

        #endregion

        #region Protected Methods

        /// <summary>
        /// OwnerUID must be present in ClientManager.EByID when this runs, because the tint is read
        /// from the owner's faction.
        /// </summary>
        protected override void Initialize()
        {
            BlendMode = BlendType.Additive;
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            HitsEnemy = 1;
            // The maximum float mass is combined with a velocity set at SpeedCap along the facing
            // direction.
            Mass = float.MaxValue;
            Velocity = FaceDirection * SpeedCap;
            AngularVelocity = 0.35f;

            TempEmitter emitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_AfterImage,
                    Lifetime, TempEmitterDataManager.AfterImage, TintColor, this, Scale, UpdateEaseStiffness);
            emitter.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["starBig"];
            // Min and max are equal, so every after-image spins at one rate: 0.35 * 60 = 21.
            emitter.Data.StartRotationVelocityMax = AngularVelocity * 60f;
            emitter.Data.StartRotationVelocityMin = emitter.Data.StartRotationVelocityMax;
            emitter.Emitter.LifetimeMultiplier = 0.5f;

            ClientManager.AddAnimatedSprite("ring", AnimationType.Loop, BlendType.Additive, TintColor,
                255, ref TDManager.ScaleAlphaRotationZero, 0.20f, ref TDManager.ScaleAlphaRotationZero, 0.20f,
                Lifetime, 1f, 1f, 0, 0, 0, 0, 0, this, 0);

            AudioManager.PlaySmartSound3D(SBType.Loop, "starShotLoop", this, 1f);
        }
        protected override void OnDeathMedia()
        {
            // Two bursts are layered at the death point, the first 1.25 times larger than the
            // second.
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_LaserHit,
                    TintColor, Scale * 1.25f, 1f, 1, 0.4f, false);
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_PlasmaHit,
                    TintColor, Scale, 1f, 1, 0.4f, false);

            AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1f);
        }
        #endregion

        #region Public Methods

        #endregion
    }
}
