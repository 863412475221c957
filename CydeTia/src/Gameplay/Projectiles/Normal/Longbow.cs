/*
 * A projectile that, on initialization, sets its tint and hit rules, starts a looping sound and
 * attaches a faction-colored smoke trail. Each update re-aims its facing and acceleration along
 * its current velocity before the base update runs. On death it plays a fire burst and an
 * explosion sound at its position.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Normal {
    public class Longbow : Projectile {
        public Longbow(ushort ownerUID, ProjectileAbility ability) : base(ownerUID, ability) { }
        public Longbow(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability) : base(ownerUID, ref position, ref direction, ability) { }
        public Longbow(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability) : base(ownerUID, ref position, ref direction, ability) { }

        protected override void Initialize() {
            TintColor = Color.White;
            // White is scaled by the square root of the sprite light intensity, so an intensity of
            // 0.25 gives a multiplier of 0.5.
            DrawUtil.MultiplyColorIntensity(ref TintColor, (float)(Math.Pow(SatelliteManager.SpriteLightIntensityValue, .5)));

            HitsFriendly = 0;
            HitsEnemy = 1;

            this.RotateToFaceDirection();

            Entity owner = ClientManager.EByID[OwnerUID];
            // For owners with the D_Dronebee hull, the loop sound plays only on even projectile
            // IDs, so every other shot is silent. All other hulls always play it.
            if (owner.GetHull().ID != HullManager.D_Dronebee.ID || owner.CurrentProjectileID % 2 == 0) {
                AudioManager.PlaySmartSound3D(SBType.Loop, "longbow", this, 1.0f);
            }

            Color faction = owner.Faction.BrightTint;
            // The trail's emitter uses this projectile's Lifetime and is attached to it. Each
            // LerpRand range varies the trail per shot.
            VStreamBatch.AddEmitter(Lifetime, MathUtil.LerpRand(.45f, .55f), "smokeThick", BlendType.Alpha, this, faction, faction, 0f, VStreamData.Smoke, .2f, MathUtil.LerpRand(6, 8), MathUtil.LerpRand(6, 8), MathUtil.LerpRand(.125f, .175f), MathUtil.LerpRand(175, 225), MathUtil.LerpRand(10, 25), -1, 1, 0, TimeBetweenSynchs, .5f, MathUtil.LerpRand(StealthAlphaMultiplier,.5f), 2f, .8f, false, true, float.MinValue);

            Acceleration = FaceDirection * AccelerationRate;

            // Velocity starts along the facing direction at SpeedCap times TimeBetweenSynchs
            // rather than from zero.
            Velocity = FaceDirection * SpeedCap * TimeBetweenSynchs;
        } //initialize

        public override int Update(float timeSmooth, bool isPredictionUpdate = false) {
            // Rotation follows velocity first and facing then copies rotation, so the acceleration
            // below points where the projectile is actually moving, not along the previous frame's
            // facing.
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();

            Acceleration = FaceDirection * AccelerationRate;

            return base.Update(timeSmooth, isPredictionUpdate);
        }

        protected override void OnDeathMedia() {
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_Fire, Color.White, Scale, 1, 0, 1, false);

            AudioManager.PlaySound3D(SBType.Explosion,"exploLongbow",ref Position, 1.0f);
        }
    }
}
