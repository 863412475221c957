/*
 * Creates and updates one plasma orb whose byte Index picks its look, damage, speed, lifetime,
 * mass and death effects from the FirePlasmaOrb tables. Constructors store the index and inertia,
 * and DoIndexLogic then applies the tables; ReadCreationPacket reads the index from the packet and
 * applies them the same way. Index 0 gets flares, attached emitters and a looping sound, while
 * other indices trail a vertex stream and turn to face their motion.
 */
namespace CydeTia.Gameplay.Projectiles.Normal
{
    using System;
    using System.IO;
    using Microsoft.Xna.Framework;
    using CydeTia.Audio;
    using CydeTia.Gameplay.Abilities.ProjectileAbilities;
    using CydeTia.Gameplay.Abilities.ProjectileAbilities.Normal;
    using CydeTia.Graphics.ThreeDimensional.Sprite3D;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
    using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
    using CydeTia.Graphics.ThreeDimensional.VertexStreams;
    using CydeTia.Graphics.TwoDimensional.SpriteSheets;
    using CydeTia.Util;
    /// <summary>
    /// The projectile for all charged fire normal abilities: inferno, bash and pulsar.
    /// </summary>
    public class PlasmaOrb : Projectile
    {
        /// <summary>
        /// Index of this projectile, see class description.
        /// </summary>
        public byte Index;
        /// <summary>
        /// True to play this projectile's death cue.
        /// </summary>
        public bool PlayDeathSound;
        /// <summary>
        /// Velocity is set to the inertia before DoIndexLogic, because that method adds the launch
        /// speed onto it rather than replacing it.
        /// </summary>
        public PlasmaOrb(ushort ownerUID, ProjectileAbility ability, byte index, Vector2 inertia, bool playDeathSound=true)
            : base(ownerUID, ability)
        {
            Index = index;
            Velocity = inertia;
            DoIndexLogic();
            PlayDeathSound = playDeathSound;
        }
        public PlasmaOrb(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, byte index, Vector2 inertia, bool playDeathSound=true)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Index = index;
            Velocity = inertia;
            DoIndexLogic();
            PlayDeathSound = playDeathSound;
        }
        /// <summary>
        /// Unlike the other constructors, this one does not call DoIndexLogic, so the table values
        /// are applied only when DoIndexLogic runs later, as ReadCreationPacket does.
        /// </summary>
        public PlasmaOrb(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, byte index, Vector2 inertia, bool isRemote, bool playDeathSound=true)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Index = index;
            Velocity = inertia;
            PlayDeathSound = playDeathSound;
        }
        public PlasmaOrb(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, byte index, Vector2 inertia, bool playDeathSound=true)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Index = index;
            Velocity = inertia;
            DoIndexLogic();
            PlayDeathSound = playDeathSound;
        }
        /// <summary>
        /// THe constructor logic of this projectile with access to index (since it was not settable at the time of construction).
        /// </summary>
        private void DoIndexLogic()
        {
            WritesDeathPacket = false;
            BlendMode = BlendType.Additive;
            // Reads the owner from ClientManager.EByID, so OwnerUID must already be set by the
            // base constructor and must resolve to an entity.
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            Animation = SpriteSheetManager.ProjectileSheet.Animations[FirePlasmaOrb.Animations[Index]];
            Scale = FirePlasmaOrb.Scales[Index];
            Damage = FirePlasmaOrb.Damages[Index];
            // Launch speed scales with charge: inertia (1, 0), FaceDirection (0, 1), initial speed
            // 10 and ChargeRatio 0.5 give Velocity (1, 5).
            Velocity += FaceDirection * FirePlasmaOrb.InitialSpeeds[Index] * ChargeRatio;
            AngularVelocity = FirePlasmaOrb.AngularVelocities[Index];
            Lifetime = FirePlasmaOrb.Lifetimes[Index];
            // Restarts the countdown at the full table lifetime for this index.
            LifetimeRemaining = Lifetime;
            Mass = FirePlasmaOrb.Masses[Index];
            HitsEnemy = FirePlasmaOrb.HitsEnemy[Index];
            CanBeKilled = FirePlasmaOrb.CanBeKilled[Index];
            SpeedCap = FirePlasmaOrb.SpeedCaps[Index];
            // Index 0 takes the heavier effect set and returns early, so it never gets the vertex
            // stream below.
            if (Index == 0)
            {
                // Three stacked flares follow the orb in its tint for its lifetime, each starting
                // at a random angle between 0 and 2π.
                ClientManager.AddAnimatedSprite("flare", AnimationType.Pendulum, BlendType.Additive, TintColor, 220, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, TimeBetweenSynchs, Lifetime,
                    MathUtil.OneOverRootTwo, MathUtil.OneOverRootTwo, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, MathUtil.RandFloat(-0.1f, TimeBetweenSynchs, 1), this);
                ClientManager.AddAnimatedSprite("flare", AnimationType.Pendulum, BlendType.Additive, TintColor, 170, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, TimeBetweenSynchs, Lifetime,
                    MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, MathUtil.RandFloat(-0.075f, 0.075f, 1), this);
                ClientManager.AddAnimatedSprite("flare", AnimationType.Pendulum, BlendType.Additive, TintColor, 128, ref TDManager.AlphaRotationZero, 0.2f, ref TDManager.AlphaRotationZero, TimeBetweenSynchs, Lifetime,
                    2, 2, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, MathUtil.RandFloat(-0.05f, 0.05f, 1), this);
                TempEmitter te;
                // Two emitters attach to the orb: a distortion layer at 0.875 of its scale with a
                // velocity multiplier of 0.65, and an additive layer in the faction tint with a
                // lifetime multiplier of 0.65.
                te = ParticleCreator.AddAttachedTempEmitter(EmitterManager.C_Overheat, float.MaxValue, TempEmitterDataManager.Overheat, new Color(255, 255, 255, 120), this, Scale * 0.875f, 2.5f);
                te.Emitter.VelocityMultiplier = 0.65f; te.Emitter.BlendType = BlendType.Distortion;
                te = ParticleCreator.AddAttachedTempEmitter(EmitterManager.S_Overload, float.MaxValue, TempEmitterDataManager.CasterCharge, TintColor, this, Scale, 1f);
                te.Emitter.BlendType = BlendType.Additive; te.Emitter.LifetimeMultiplier = 0.65f;
                AudioManager.PlaySmartSound3D(SBType.Loop, "pulsarLoop", this, 1);
                return;
            }
            VStreamBatch.AddEmitter(Lifetime, 0.125f, "sineWaveDistort", BlendType.Additive, this, TintColor, TintColor, 0, VStreamData.RandJitter, 0.333f, 0, 4, -0.5f,
                0.0f, 50f, -1, 1, 0, 0f, 1, 1, 1, 0, true, true, float.MinValue);
        }
        protected override void OnDeathMedia()
        {
            // Burst velocity, data, scale and amount all come from the FirePlasmaOrb tables at
            // Index, so each orb type dies differently.
            ParticleCreator.Burst(Position, Velocity * FirePlasmaOrb.BurstVelocityMultipliers[Index], FirePlasmaOrb.BurstData[Index], TintColor, Scale * FirePlasmaOrb.BurstScaleMultipliers[Index], 1, 1, FirePlasmaOrb.BurstAmountMultipliers[Index], false);
            if (PlayDeathSound)
                AudioManager.PlaySound3D(SBType.Explosion, FirePlasmaOrb.ExplosionCueNames[Index], ref Position, 1);
        }
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Only non-zero indices turn toward their velocity; index 0 keeps whatever rotation
            // the base update gives it.
            if (Index != 0)
                RotateToVelocityDirection();
            return base.Update(timeSmooth, isPredictionUpdate);
        }
        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            // The index is written after the base fields, matching the order in which
            // ReadCreationPacket reads them.
            writer.Write(Index);
        }
        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            Index = reader.ReadByte();
            // The index is checked against Animations.Length before DoIndexLogic uses it to index
            // the FirePlasmaOrb tables; a bad byte throws InvalidDataException instead.
            if (Index >= FirePlasmaOrb.Animations.Length)
                throw new InvalidDataException("Plasma orb index out of range: " + Index);
            DoIndexLogic();
        }
    }
}
