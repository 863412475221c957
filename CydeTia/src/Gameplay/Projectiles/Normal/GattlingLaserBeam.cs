/*
 * Implements a laser projectile whose speed cap equals the magnitude of the velocity it is created
 * with. On initialization it takes the largest float as its mass, draws additively in the owner
 * faction's bright tint, hits only enemies and rotates to face its direction. When it dies it
 * leaves a laser-hit particle burst.
 */
using System;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class GattlingLaserBeam : Projectile
    {
        public GattlingLaserBeam(ushort ownerUID, ProjectileAbility ability, Vector2 initialVelocity)
            : base(ownerUID, ability)
        {            
            Velocity.X = initialVelocity.X;
            Velocity.Y = initialVelocity.Y;

            // SpeedCap is the length of the initial velocity, so (3, 4) gives 5.
            SpeedCap = (float)Math.Sqrt(Velocity.X * Velocity.X + Velocity.Y * Velocity.Y);
        }
        
        public GattlingLaserBeam(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, Vector2 initialVelocity)
            : base(ownerUID, ref position, ref direction, ability)
        {            
            Velocity.X = initialVelocity.X;
            Velocity.Y = initialVelocity.Y;

            SpeedCap = (float)Math.Sqrt(Velocity.X * Velocity.X + Velocity.Y * Velocity.Y);
        }

        public GattlingLaserBeam(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability, Vector2 initalVelocity)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Velocity.X = initalVelocity.X;
            Velocity.Y = initalVelocity.Y;

            SpeedCap = (float)Math.Sqrt(Velocity.X * Velocity.X + Velocity.Y * Velocity.Y);
        }

        protected override void Initialize()
        {
            // The largest float value is used as its mass.
            Mass = float.MaxValue;

            BlendMode = BlendType.Additive;

            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            // Friendly hits are off and enemy hits are on.
            HitsFriendly = 0;
            HitsEnemy = 1;

            RotateToFaceDirection();
        }
        
        protected override void OnDeathMedia()
        {
            // The burst moves at 35% of the beam's velocity, uses twice its scale and its tint,
            // and receives TimeBetweenSynchs.
            ParticleCreator.Burst(Position, Velocity * 0.35f, BurstDataManager.E_LaserHit, TintColor, Scale * 2, 1, 1, TimeBetweenSynchs, false);
        }
    }
}
