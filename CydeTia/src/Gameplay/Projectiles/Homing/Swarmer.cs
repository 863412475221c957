using System;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics;
using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Homing
{
    /// <summary>
    /// An orange tiny missile with a lasting smoke trail that can target a single entity.
    /// </summary>
    /// <remarks>
    /// Fires upwards in an initial circle before seeking towards the target.
    /// </remarks>
    public class Swarmer : HomingProjectile
    {
        /// <summary>
        /// Creates a new swarmer missile.
        /// </summary>
        /// <remarks>
        /// This constructor will most likely be used to compute a server-side deterministic position each frame.
        /// </remarks>
        public Swarmer(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability, float launchAngle, float lifetime)
            : base(ownerUID, targetUID, ability)
        {
            // Sin is taken of the negated angle, so the facing's Y axis runs opposite to the
            // rotation angle.
            FaceDirection.X = ((float)Math.Cos(launchAngle));
            FaceDirection.Y = ((float)Math.Sin(-launchAngle));
            Rotation = launchAngle;
            // The launch speed is fixed, and the base homing update then steers from this starting
            // direction.
            Velocity = FaceDirection * 2.15f;

            TargetUID = targetUID;

            // The lifetime is given directly, so each missile in a swarm can be given its own
            // lifetime.
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
        }
        /// <summary>
        /// Creates a new swarmer missile.
        /// </summary>
        /// <remarks>
        /// This constructor will most likely be used to compute a server-side deterministic position each frame.
        /// </remarks>
        /// <param name="position">The missile's initial position.</param>
        public Swarmer(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float launchAngle, float lifetime)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            FaceDirection.X = ((float)Math.Cos(launchAngle));
            FaceDirection.Y = ((float)Math.Sin(-launchAngle));
            Rotation = launchAngle;
            Velocity = FaceDirection * 2.15f;

            TargetUID = targetUID;

            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
        }
       
        protected override void Initialize()
        {
            BlendMode = BlendType.Alpha;
            TintColor = Color.White;
            // The white tint is dimmed by the square root of the sprite light intensity. For
            // example, an intensity of 0.25 gives half brightness.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5f));

            // So that it isn't knocked away by any of its allies.
            HitsFriendly = 0;

            HitsEnemy = 1;

            Entity owner = ClientManager.EByID[OwnerUID];
            // Dronebee hulls play the loop only on even projectile IDs, which halves the looping
            // sounds from their swarms. Other hulls always play it.
            if (owner.GetHull().ID != HullManager.D_Dronebee.ID || owner.CurrentProjectileID % 2 == 0)
            {
                AudioManager.PlaySmartSound3D(SBType.Loop, "swarmerRocket", this, 1); 
            }

            Color color = owner.Faction.BrightTint;

            VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.45f, 0.55f), "smokeThick", BlendType.Alpha, this, color, color, 0, VStreamData.Smoke, 0.2f,
                MathUtil.LerpRand(6f, 8), MathUtil.LerpRand(6f, 8), MathUtil.LerpRand(0.125f, 0.175f), MathUtil.LerpRand(125f, 175f), MathUtil.LerpRand(10f, 20f),
                -1, 1, -0.1f, TimeBetweenSynchs, 0.5f, MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f), 2f, 0.8f, false, true);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // The missile is rotated after the base update so its sprite matches the velocity that
            // homing has just changed.
            int ret = base.Update(timeSmooth, isPredictionUpdate);
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            return ret;
        }

        protected override void OnDeathMedia()
        {
            // The burst is given zero velocity, so the explosion stays where the missile died
            // instead of carrying on.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Fire, Color.White, Scale, 1, 0, 1f);
            AudioManager.PlaySound3D(SBType.Explosion, "exploSwarmer", ref Position, 1.0f);
        }
    }
}
