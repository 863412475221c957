/*
 * A projectile whose setup takes its tint from the owning entity's faction. It cannot be killed,
 * has HitsEnemy set to 1, and travels at SpeedCap along its face direction. Initialize attaches a
 * particle emitter and two animated sprites to the projectile for its Lifetime. A looping sound
 * plays only for every third projectile ID. Each Update realigns the face direction to the current
 * rotation before the base update. On death, the projectile fires three particle bursts and a hit
 * sound at its position.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class ContraOrb : Projectile
    {
        public ContraOrb(ushort ownerUID,
                           ref Vector2 position,
                           ref Vector2 direction,
                           ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }

        #region Main Methods

        protected override void Initialize()
        {
            // The owner is looked up by OwnerUID, so it must still exist in ClientManager.EByID.
            var o = ClientManager.EByID[OwnerUID];

            BlendMode = BlendType.Additive;
            TintColor = o.Faction.BrightTint;
            HitsEnemy = 1;
            CanBeKilled = false;
            Mass = 60;
            Velocity = FaceDirection * SpeedCap;
            // AngularVelocity takes the value of StealthAlphaMultiplier. The streak sprite below
            // passes -0.5 times this value.
            AngularVelocity = StealthAlphaMultiplier;

            // The emitter follows this projectile for Lifetime, with TintColor passed as both of
            // its colors.
            VStreamBatch.AddEmitter(
                    Lifetime,
                    0.2f,
                    "gradiant",
                    BlendType.Additive,
                    this,
                    TintColor,
                    TintColor,
                    0,
                    VStreamData.Engine,
                    1,
                    0,
                    100,
                    0,
                    -150,
                    0,
                    -1,
                    1,
                    0,
                    0.5f,
                    0.5f,
                    1,
                    1,
                    MathUtil.OneOverRootTwo,
                    false,
                    false);

            // The ring sprite is bound to this projectile for Lifetime and gets 0 in the argument
            // where the streak sprite passes its spin value.
            ClientManager.AddAnimatedSprite(
                    "ring",
                    AnimationType.Loop,
                    BlendType.Additive,
                    TintColor,
                    255,
                    ref TDManager.ScaleAlphaRotationZero,
                    0.2f,
                    ref TDManager.ScaleAlphaRotationZero,
                    0.2f,
                    Lifetime,
                    1,
                    1,
                    0,
                    0,
                    0,
                    0, 0,
                    this);

            // The streak sprite differs from the ring in three ways: it uses the "lensStreakDiag"
            // sheet, it passes 3, 3 where the ring passes 1, 1, and it passes -AngularVelocity *
            // 0.5f in place of 0.
            ClientManager.AddAnimatedSprite(
                    "lensStreakDiag",
                    AnimationType.Loop,
                    BlendType.Additive,
                    TintColor,
                    255,
                    ref TDManager.ScaleAlphaRotationZero,
                    0.2f,
                    ref TDManager.ScaleAlphaRotationZero,
                    0.2f,
                    Lifetime,
                    3,
                    3,
                    0,
                    0,
                    0,
                    0, -AngularVelocity * 0.5f,
                    this);

            // For example, owner projectile IDs 0, 3 and 6 start the "sageNova" loop, while 1, 2,
            // 4 and 5 do not.
            if (o.CurrentProjectileID % 3 == 0)
                AudioManager.PlaySmartSound3D(
                    SBType.Loop,
                    "sageNova",
                    this,
                    1);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // The face direction is refreshed before base.Update, so the base step uses the
            // rotation as it stands now.
            SetFaceDirectionToRotation();
            return base.Update(timeSmooth, isPredictionUpdate);
        }

        #endregion

        protected override void OnDeathMedia()
        {
            // The three bursts use Scale times 1.5, Scale times 1.25 and Scale times 1. The first
            // is white and takes StealthAlphaMultiplier, while the other two are tinted and take
            // 0.4.
            ParticleCreator.Burst(
                Position,
                Vector2.Zero,
                BurstDataManager.E_DistortImplodeRing,
                Color.White,
                Scale * 1.5f,
                1.25f,
                1,
                StealthAlphaMultiplier,
                false);

            ParticleCreator.Burst(
                    Position,
                    Vector2.Zero,
                    BurstDataManager.E_LaserHit,
                    TintColor,
                    Scale * 1.25f,
                    1,
                    1,
                    0.4f,
                    false);

            ParticleCreator.Burst(
                    Position,
                    Vector2.Zero,
                    BurstDataManager.E_PlasmaHit,
                    TintColor,
                    Scale,
                    1,
                    1,
                    0.4f,
                    false);

            // The hit sound plays at the projectile's position at the time of death.
            AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1);
        }
    }
}
