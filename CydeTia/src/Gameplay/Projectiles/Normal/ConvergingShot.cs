/*
 * Charged wave shot that moves with a caller-given velocity and constant acceleration for a
 * caller-given lifetime. Every constructor stores the motion values and Lifetime first, then calls
 * CommonInit, whose emitter and sprites are sized by Lifetime. Acceleration and Lifetime travel in
 * the creation packet after the base data, in half precision. On the reading side that order has
 * to match. A hit deals damage scaled by the charge, and death plays a burst and a sound.
 */
using System.IO;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    /// <summary>
    /// A blue, slightly transparent wave with a fixed lifetime.
    /// </summary>
    public class ConvergingShot : Projectile
    {
        /// <summary>
        /// Creates a new converging shot.
        /// </summary>
        public ConvergingShot(ushort ownerUID, ProjectileAbility ability, Vector2 velocity, Vector2 acceleration, float lifetime)
            : base(ownerUID, ability)
        {
            // Lifetime must be set before CommonInit because the emitter and both sprites use it
            // for their duration.
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
            CommonInit();
        }
        
        /// <summary>
        /// Creates a new converging shot.
        /// </summary>
        public ConvergingShot(ushort ownerUID, ref Vector2 position, ref Vector2 direction,
            ProjectileAbility ability, Vector2 velocity, Vector2 acceleration, float lifetime) : base(ownerUID, ref position, ref direction, ability)
        {
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
            CommonInit();
        }

        /// <summary>
        /// Creates a new converging shot.
        /// </summary>
        public ConvergingShot(ushort ownerUID, ref Vector3 position, ref Vector2 direction,
            ProjectileAbility ability, Vector2 velocity, Vector2 acceleration, float lifetime) : base(ownerUID, ref position, ref direction, ability)
        {
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
            CommonInit();
        }
        
        /// <summary>
        /// Attaches the sparkle emitter, which lasts twice Lifetime, and two lens-streak sprites to
        /// this projectile.
        /// </summary>
        private void CommonInit()
        {
            // Emitter
            TempEmitter emitter = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_SageSparkle,
                Lifetime * 2, TempEmitterDataManager.SageSurge, TintColor, this, Scale, 0.7f );
            // Swaps the emitter's particle animation to the diagonal lens streak used by the
            // sprites.
            emitter.Emitter.Animation = SpriteSheetManager.ParticleSheet.Animations["lensStreakDiag"];

            // Sprite
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop, BlendType.Additive, TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                Lifetime, ref TDManager.ScaleAlphaRotationZero, 0.2f, Lifetime,
                3.0f, 3.0f, 0.0f, 0.0f, 0.0f,
                0.0f, -0.1f,
                this, 0);

            // Sprite
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Stop, BlendType.Additive, TintColor, 255, ref TDManager.ScaleAlphaRotationZero,
                Lifetime, ref TDManager.ScaleAlphaRotationZero, 0.2f, Lifetime,
                3.0f, 3.0f, 0.0f, 0.0f, 0.0f,
                0.0f, TimeBetweenSynchs,
                this, 0);
        }
        /// <summary>
        /// Uses the owner's faction tint and hits enemies only.
        /// </summary>
        protected override void Initialize()
        {
            Entity owner = ClientManager.EByID[OwnerUID];

            BlendMode = BlendType.Additive;
            TintColor = owner.Faction.BrightTint;
            HitsFriendly = 0;
            HitsEnemy = 1;
            // It is given the largest float value as its mass.
            Mass = float.MaxValue;
            AudioManager.PlaySmartSound3D(SBType.Loop, "sine", this, 1);

            AngularVelocity = 0.2f;
        }
        /// <summary>
        /// Acceleration and Lifetime are written after the base data, as half-precision values, in
        /// the same order ReadCreationPacket reads them.
        /// </summary>
        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            NetManager.WriteAsHalfVector2(Acceleration, writer);
            NetManager.WriteAsHalfSingle(Lifetime, writer);
        }
        /// <summary>
        /// Reads in the same order WriteCreationPacket wrote.
        /// </summary>
        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            Acceleration = reader.ReadHalfVector2();
            Lifetime = reader.ReadHalfSingle();
            // Lifetime is read before this line, so LifetimeRemaining is scaled by the received
            // Lifetime and not by a locally set one.
            LifetimeRemaining *= Lifetime;
        }
        /// <summary>
        /// Damage runs from half to double the base as charge grows: ChargeRatio 0.5 gives
        /// Lerp(0.5, 2, 0.5) = 1.25 × Damage.
        /// </summary>
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            ClientManager.EByID[enemyUID].DealDirectDamage(owner.Abilities[AbilityID],
                MathHelper.Lerp(0.5f, 2.0f, ChargeRatio) * Damage, OwnerUID,
                relativeHitPosition);
        }
        protected override void OnDeathMedia()
        {
            // The 2D velocity is placed in the X/Z plane of a 3D vector, with Y 0, for the burst.
            ParticleCreator.Burst(Position, new Vector3(Velocity.X, 0, Velocity.Y), BurstDataManager.E_Luminade, TintColor, ImpactRadius * 0.9f, 1, 0, 0.6f);
            AudioManager.PlaySound3D(SBType.Shot, "starShotHit", ref Position, 1.0f);
        }
    }
}
