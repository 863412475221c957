/*
 * A mine projectile that slows by friction every update and carries an additive light sprite
 * tinted with the owner's faction colour. The light's alpha pulses along a cosine of the time
 * since spawn, set by FlashSpeed and FlashRange, and its rotation follows the mine. The mine hits
 * only enemies, and on death it bursts with fire and plays an explosion sound.
 */
namespace CydeTia.Gameplay.Projectiles.Normal {
    using Microsoft.Xna.Framework;
    using Util;
    using Graphics.ThreeDimensional.ParticleSystem.Particles;
    using Audio;
    using Graphics.ThreeDimensional.Models.AttachedModels;
    using Graphics.TwoDimensional.SpriteSheets;
    using Abilities.ProjectileAbilities;
    using Graphics.ThreeDimensional.Sprite3D;
    using System;
    using Graphics.ThreeDimensional.ParticleSystem;
    using Interfaces;
    using Graphics.ThreeDimensional.ParticleSystem.Emitters;
    using Entities;
    using CydeTia.Gameplay.Abilities.ProjectileAbilities;

    public class MineLayerMine : Projectile {

        public float Friction;

        public AnimatedSprite Light;
        public byte FlashSpeed;
        public float FlashRange;
        /// <summary>
        /// Midpoint of the alpha pulse on the 0–255 scale; FlashRange becomes the pulse
        /// half-amplitude on the same scale.
        /// </summary>
        private float FlashBase;

        public MineLayerMine(ushort ownerUID, ProjectileAbility ability, float friction, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ability) {

            Friction = friction;

            FlashSpeed = flashSpeed;
            // For flashRange in 0..1 the swing stays within 0..255. Example: 0.6 gives a
            // half-range of 0.3 and a base of 0.7, which become 76.5 and 178.5, so alpha swings
            // between 102 and 255.
            FlashRange = flashRange * 0.5f;
            FlashBase = 1f - FlashRange;
            FlashBase *= 255;
            FlashRange *= 255;

            // The light's tint is read from the owner's faction, so OwnerUID must resolve in
            // EByID.
            AddLighting(lightAnimation);
        }

        public MineLayerMine(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float friction, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability) {

            Friction = friction;

            FlashSpeed = flashSpeed;
            FlashRange = flashRange * 0.5f;
            FlashBase = 1f - FlashRange;
            FlashBase *= 255;
            FlashRange *= 255;

            AddLighting(lightAnimation);
        }

        public MineLayerMine(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float friction, byte flashSpeed, float flashRange, string lightAnimation)
            : base(ownerUID, ref position, ref direction, ability) {

            Friction = friction;

            FlashSpeed = flashSpeed;
            FlashRange = flashRange * 0.5f;
            FlashBase = 1f - FlashRange;
            FlashBase *= 255;
            FlashRange *= 255;

            AddLighting(lightAnimation);
        }

        protected override void Initialize() {
            TintColor = Color.White;
            HitsFriendly = 0;
            // Hits enemies but not friendlies.
            HitsEnemy = 1;
            RotateToFaceDirection();

            Entity owner = ClientManager.EByID[OwnerUID];

            AngularVelocity = 0.125f;
            Mass = 8f;
        }

        private void AddLighting(string lightAnimName) {
            // The light is attached to the mine and lives 15 units beyond the mine's Lifetime.
            Light = ClientManager.AddAnimatedSprite(lightAnimName, AnimationType.Loop, BlendType.Additive, ClientManager.EByID[OwnerUID].Faction.Tint,
                255, ref TDManager.ScaleAlphaRotationZero, 0, ref TDManager.ScaleAlphaRotationZero, 0,
                Lifetime + 15f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, this, 0);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false) {
            // The angle is (Lifetime − LifetimeRemaining) × FlashSpeed. Its cosine, between −1 and
            // 1, scales FlashRange around FlashBase before the cast to byte.
            Light.Tint.A = (byte)((Math.Cos((Lifetime - LifetimeRemaining) * FlashSpeed)) * FlashRange + FlashBase);
            // Velocity is damped before base.Update runs in the same call.
            Velocity *= MathUtil.FrictionSubjectToTimeSmooth(Friction, timeSmooth);
            Light.Rotation = Rotation;
            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia() {
            // The 2D velocity is carried into the burst on X and Z, so the debris keeps the mine's
            // motion.
            ParticleCreator.Burst(Position, new Vector3(Velocity.X, 0f, Velocity.Y), BurstDataManager.E_Fire, Color.White, Scale, 1f, 0, 0.85f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "explo1", ref Position);
        }
    }
}
