/*
 * Drives a killable rocket that keeps accelerating along its facing and tracks an attachment time
 * that counts down. Every constructor overload sets the mass and attachment duration; they differ
 * only in how position is given to the base. Initialize starts a looping sound and a
 * faction-tinted trail, adds a field bound to the rocket and turns on periodic network updates.
 * The remaining duration goes into the creation packet and is read back in the same position.
 * Death produces a fire burst sized by ImpactRadius and a hit sound.
 */
using System;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using Microsoft.Xna.Framework;
using System.IO;
using CydeTia.Gameplay.Fields;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Audio;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.SpecialCases
{
    public class RopeRocket : Projectile
    {
        public float AttachmentDurationRemaining;
        public bool HasBeenReleased;

        /// <summary>
        /// Overload without position or direction; the base decides where the rocket starts.
        /// </summary>
        public RopeRocket(ushort ownerUID, ProjectileAbility ability, float mass, float attachmentDuration)
            : base(ownerUID, ability)
        {
            Mass = mass;
            AttachmentDurationRemaining = attachmentDuration;
        }

        /// <summary>
        /// Overload that takes a 2D position.
        /// </summary>
        public RopeRocket(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float mass, float attachmentDuration)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Mass = mass;
            AttachmentDurationRemaining = attachmentDuration;
        }

        /// <summary>
        /// Overload that takes a 3D position.
        /// </summary>
        public RopeRocket(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float mass, float attachmentDuration)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Mass = mass;
            AttachmentDurationRemaining = attachmentDuration; ;
        }

        protected override void Initialize()
        {
            WritesDeathPacket = true;
            CanBeKilled = true;
            TintColor = Color.White;

            HitsFriendly = 0;
            HitsEnemy = 1;

            // The loop sound is tied to this projectile.
            AudioManager.PlaySmartSound3D(SBType.Loop, "rocketOnARopeLoop", this);

            var emsetup = Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.AddAttachedTempEmitter(
                Graphics.ThreeDimensional.ParticleSystem.EmitterManager.P_ShipAfterburner_Generic, Lifetime,
                Graphics.ThreeDimensional.ParticleSystem.TempEmitterDataManager.SineShotTrail,
                ClientManager.EByID[OwnerUID].Faction.BrightTint, this);
            // Turns the attached afterburner emitter into a fast pipe-type trail with slightly
            // larger particles.
            emsetup.Emitter.VelocityMultiplier = 7.5f;
            emsetup.Emitter.Type = Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts.EmitterType.Pipe;
            emsetup.Data.StartSizeMax = 1f;
            emsetup.Data.EndSizeMax = 1.2f;

            // Trail scale follows the rocket's own Scale, and the offset is the negative of that
            // Scale, so a larger rocket moves the emission point further.
            emsetup.Emitter.ScaleMultiplier = Scale; 
            emsetup.Emitter.OffsetLength = -Scale;

            // Adds a field to ActiveFields with the owner, ability, lifetime and this rocket as
            // its anchor.
            ClientManager.ActiveFields.AddLast(new CydeTia.Gameplay.Fields.Field(Gameplay.Fields.FieldType.Null, false, false, OwnerUID,
                AbilityID, Lifetime, 1, 1, this, null, null, null, Color.White, ""));

            // Enabled after setup, so periodic packets carry the fully initialized state.
            WritesPeriodicUpdatePacket = true;
            // Aligns Rotation with the facing set by the constructor.
            RotateToFaceDirection();
        }

        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            // Written at half precision after the base data, which keeps only about three
            // significant digits of the duration.
            NetManager.WriteAsHalfSingle(AttachmentDurationRemaining, writer);
        }

        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            // Must mirror WriteCreationPacket: base data first, then one half-precision value.
            AttachmentDurationRemaining = reader.ReadHalfSingle();
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Prediction updates do not count down, so replayed predictions cannot use up
            // attachment time. The countdown uses elapsed game seconds, not timeSmooth.
            if (!isPredictionUpdate)
                AttachmentDurationRemaining -= ClientManager.ElapsedGameTimeSeconds;
            // Recomputed every update from the current facing, so turning the rocket turns its
            // thrust.
            Acceleration = AccelerationRate * FaceDirection;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia()
        {
            // The burst radius comes from ImpactRadius.
            Graphics.ThreeDimensional.ParticleSystem.ParticleCreator.Burst(Position, Vector2.Zero, Graphics.ThreeDimensional.ParticleSystem.Emitters.BurstDataManager.E_Fire,
                Color.White, ImpactRadius, 1f, 0, 1.5f, false);
            AudioManager.PlaySound3D(SBType.Shot, "rocketOnARopeHit", ref Position);
        }
    }
}
