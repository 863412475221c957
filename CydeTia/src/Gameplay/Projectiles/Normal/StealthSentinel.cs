/*
 * Stealth projectile that circles its owner at a fixed radius and angular speed, and is hidden
 * from a local player whose faction is an enemy of the owner's. The constructors derive the
 * angular velocity and orbit parameters. Each Update places the sentinel on the circle from
 * elapsed lifetime and the owner's display position, and shortens its life once the owner is no
 * longer live. Only the starting orbit angle is added to the creation packet, and periodic update
 * packets are turned off, so the orbit is computed from that angle, elapsed lifetime and the
 * owner's position rather than from periodic updates.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using System;
using System.IO;
using System.Linq;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class StealthSentinel : Projectile
    {
        #region Fields

        public const float DefendDamageThreshold = 50;

        public float OrbitRadius;
        public float InitialOrbitAngle;
        public float OrbitAngularVelocity;

        #endregion Fields

        #region Constructors

        public StealthSentinel(ushort ownerUID, ProjectileAbility ability, float cyclesPerSecond, float angleOffset, float orbitRadiusMultiplier)
            : base(ownerUID, ability)
        {            
            // For example, 0.5 cycles per second gives π radians per unit of elapsed lifetime.
            OrbitAngularVelocity = cyclesPerSecond * MathHelper.TwoPi;
            DoSpecialInitLogic(angleOffset, orbitRadiusMultiplier);
        }
        
        public StealthSentinel(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float cyclesPerSecond, float angleOffset, float orbitRadiusMultiplier)
            : base(ownerUID, ref position, ref direction, ability)
        {
            OrbitAngularVelocity = cyclesPerSecond * MathHelper.TwoPi;
            DoSpecialInitLogic(angleOffset, orbitRadiusMultiplier);
        }

        public StealthSentinel(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, float cyclesPerSecond, float angleOffset, float orbitRadiusMultiplier)
            : base(ownerUID, ref position, ref direction, ability)
        {
            OrbitAngularVelocity = cyclesPerSecond * MathHelper.TwoPi;
            DoSpecialInitLogic(angleOffset, orbitRadiusMultiplier);
        }

        #endregion Constructors

        #region Methods

        protected override void Initialize()
        {
            IsStealth = true;

            BlendMode = BlendType.Alpha;

            Entity owner = ClientManager.EByID[OwnerUID];

            TintColor = Color.White;

            HitsEnemy = 1;

            AngularVelocity = 0.125f;

            Mass = float.MaxValue;

            // Alpha 0 hides the sentinel from a local player whose faction is an enemy of the
            // owner's; friendly and own sentinels keep full alpha.
            if (ClientManager.LocalShip.Faction.EnemyFactions.Contains(ClientManager.EByID[OwnerUID].Faction.Type))
            {
                TintColor.A = 0;
            }

            AudioManager.PlaySmartSound3D(SBType.Loop, "sineSoft", this, 1f);

            // Position comes from the orbit, so no periodic updates are written.
            WritesPeriodicUpdatePacket = false;
        }

        private void DoSpecialInitLogic(float angleOffset, float orbitRadiusMultiplier)
        {
            // The orbit starts at the face direction's angle plus the offset; facing +X with an
            // offset of π/2 starts at π/2.
            InitialOrbitAngle = (float)Math.Atan2(FaceDirection.Y, FaceDirection.X) + angleOffset;
            // The radius scales the sum of both bounding radii, so a multiplier of 1 puts the two
            // spheres exactly touching.
            OrbitRadius = (BoundingSphere.Radius + ClientManager.EByID[OwnerUID].BoundingSphere.Radius) * orbitRadiusMultiplier;
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            Entity owner = ClientManager.EByID[OwnerUID];
            // Once the owner is not live, remaining life is clamped down to KillLifetimeRemaining,
            // but only if it is currently above that value.
            if (owner.Live == 0 && LifetimeRemaining > KillLifetimeRemaining)
                LifetimeRemaining = KillLifetimeRemaining;

            // The angle grows linearly with elapsed lifetime, starting from InitialOrbitAngle.
            float currAngle = InitialOrbitAngle + ((Lifetime - LifetimeRemaining) * OrbitAngularVelocity);

            // The owner's 3D Z coordinate becomes the sentinel's 2D Y.
            Position.X = owner.DisplayState.Position.X + (float)Math.Cos(currAngle) * OrbitRadius;
            Position.Y = owner.DisplayState.Position.Z + (float)Math.Sin(currAngle) * OrbitRadius;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        public override void WriteCreationPacket(BinaryWriter writer)
        {
            base.WriteCreationPacket(writer);
            // Written at half precision, so the reader gets a slightly rounded angle.
            NetManager.WriteAsHalfSingle(InitialOrbitAngle, writer);
        }
        public override void ReadCreationPacket(BinaryReader reader)
        {
            base.ReadCreationPacket(reader);
            InitialOrbitAngle = reader.ReadHalfSingle();
        }

        protected override void OnDeathMedia()
        {
            ParticleCreator.Burst(Position, new Vector3(Velocity.X, 0f, Velocity.Y), BurstDataManager.E_Fire, TintColor, Scale, 1f, 0, 1f, false);
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_DistortSphere, Color.White, Scale, 1f, 0, 1f, false);
            AudioManager.PlaySound3D(SBType.Explosion, "explo3", ref Position, 1f);
        }

        #endregion Methods
    }
}
