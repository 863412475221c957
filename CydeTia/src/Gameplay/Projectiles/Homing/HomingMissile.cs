/*
 * Defines a homing missile built on HomingProjectile. The base constructor picks the target
 * through the view-cone check before Init runs, using the face direction the base set. Init then
 * sets the speed along that direction, sets the tint, and sets the hit flags so the missile hits
 * enemies but not friendlies. It also starts the launch and tracking sounds and attaches a smoke
 * emitter in the owner's faction colour for the missile's lifetime. Each Update lets the base
 * class steer and move the missile, then turns the sprite to face its new velocity. On death it
 * shows a fire burst.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;

namespace CydeTia.Gameplay.Projectiles.Homing
{
    /// <summary>
    /// A projectile that changes direction over time to track a target.
    /// </summary>
    public class HomingMissile : HomingProjectile
    {
        /// <summary>
        /// Creates a new homing missile.
        /// </summary>
        /// <param name="ownerUID">Unique ID for the object that spawned this projectile.</param>
        /// <param name="targetUID">The entity this projectile should track.</param>
        /// <param name="ability">The Ability used to set various variables of this Projectile.</param>
        /// <param name="initialSpeed">The starting speed of the missile.</param>
        public HomingMissile(ushort ownerUID, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, targetUID, ability)
        {
            // Every constructor shares this setup, which runs after the base constructor has set
            // FaceDirection.
            Init(initialSpeed);
        }

        /// <summary>
        /// Same as the first constructor but starts at a given 2D position and direction.
        /// </summary>
        public HomingMissile(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            Init(initialSpeed);
        }

        /// <summary>
        /// Same as the first constructor but starts at a given 3D position.
        /// </summary>
        public HomingMissile(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float initialSpeed)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            Init(initialSpeed);
        }
        private void Init(float initialSpeed)
        {
            // Rotation is derived from velocity, and FaceDirection is then rebuilt from that
            // rotation so the two stay consistent.
            Velocity = FaceDirection * initialSpeed;
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();

            BlendMode = BlendType.Alpha;
            TintColor = Color.White;
            // The tint is scaled by the square root of the sprite light intensity. For example, an
            // intensity of 0.25 scales the tint by 0.5.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, 0.5f));
            HitsFriendly = 0;
            HitsEnemy = 1;

            AudioManager.PlaySound3D(SBType.Shot, "rocketLaunch1", ref Position, 1.0f);
            // The looping tracking sound is bound to this missile, unlike the one-shot launch
            // sound that plays at its position.
            AudioManager.PlaySmartSound3D(SBType.Loop, "trackingMissile", this, 1.0f);

            // The owner is looked up by OwnerUID, so the smoke takes that entity's faction bright
            // tint.
            Color smokeColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;

            VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(0.45f, 0.55f), "smokeThick", BlendType.Alpha,
                            this, smokeColor, smokeColor, 0.0f,
                            VStreamData.Smoke, 0.2f,
                            MathUtil.LerpRand(6.0f, 8.0f),
                            MathUtil.LerpRand(6.0f, 8.0f),
                            MathUtil.LerpRand(0.125f, 0.175f),
                            MathUtil.LerpRand(125f, 175f),
                            MathUtil.LerpRand(10.0f, 20f), -1, 1f, -0.1f,
                            TimeBetweenSynchs,
                            0.5f, MathUtil.LerpRand(StealthAlphaMultiplier, 0.5f),
                            2.0f, 0.8f, false, true, float.MinValue);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            //Track the target. 
            int kill = base.Update(timeSmooth, isPredictionUpdate);

            // The base update steers the velocity toward the target. Re-aligning afterward keeps
            // the sprite and FaceDirection pointing along the new velocity, and the base's kill
            // result is passed through unchanged.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();

            return kill;
        }

        protected override void OnDeathMedia()
        {
            // The burst appears at the missile's last position with no drift, scaled to the
            // missile.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Fire, Color.White, Scale, 1f, 0, 1f, false);
        }
    }
}
