/*
 * Builds a debris projectile whose velocity is its launch direction times the initial speed plus
 * the given inertia, and which spins at a random rate. The constructor sets all of its physics and
 * appearance: radius and mass from scale, a random "trash" sprite sub-animation, and a trail
 * emitter tinted by the owner's faction that lasts for the projectile's lifetime. When it dies,
 * OnDeathMedia plays two particle bursts and a positional sound.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;
using CydeTia.Networking.Enums;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.SpecialCases
{
    public class Scrapnel : Projectile
    {
        private const float MassPerScale = 1;

        public Scrapnel(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, Vector2 inertia, float initSpeed, float scale, float lifetime)
            : base(ownerUID, ref position, ref direction, ability)
        {
            // Inertia is added after scaling, so it is not affected by initSpeed; for example,
            // direction (1,0), speed 10 and inertia (0,2) give a velocity of (10,2).
            this.Velocity = direction * initSpeed;
            this.Velocity += inertia;

            this.Scale = scale;
            // The radius is scale divided by root two, so a scale of 2 gives about 1.414.
            this.BoundingSphere.Radius = this.Scale * MathUtil.OneOverRootTwo;
            this.TintColor = Color.White;
            // The white tint is multiplied by the square root of the sprite light intensity, so an
            // intensity of 0.25 scales it by 0.5.
            DrawUtil.MultiplyColorIntensity(ref this.TintColor, (float)Math.Pow(SatelliteManager.SpriteLightIntensityValue, .5f));
            this.HitsFriendly = 0;
            this.HitsEnemy = 1;
            this.CanBeKilled = false;
            // Since MassPerScale is 1, mass equals scale.
            this.Mass = MassPerScale * this.Scale;

            // LifetimeRemaining starts equal to Lifetime, so the projectile begins with its full
            // lifetime.
            this.Lifetime = lifetime;
            this.LifetimeRemaining = lifetime;

            // The spin rate comes from a random float mapped by LerpExtrema into the range -0.125
            // to 0.125.
            this.AngularVelocity = MathUtil.LerpExtrema(-.125f, .125f, ClientManager.Rand.NextFloat(), 6);

            this.Animation = SpriteSheetManager.ParticleSheet.Animations["trash"].RandSubAnim(ClientManager.Rand);

            // The owner is found by looking up OwnerUID in ClientManager.EByID, and the trail uses
            // that owner's faction tint at half alpha.
            Color c = DrawUtil.MultiplyAlpha(ClientManager.EByID[this.OwnerUID].Faction.BrightTint, .5f);

            // The emitter is bound to this projectile and uses the same Lifetime.
            VStreamBatch.AddEmitter(this.Lifetime, StealthAlphaMultiplier, "gradiant", BlendType.Alpha, this, c, c, 0,
                VStreamData.EngineSpeedFade,
                1, 0,
                100, 0, 0,
                0,
                -1, 1,
                -MathUtil.OneOverFour,
                StealthAlphaMultiplier, MathUtil.OneOverTwo, 1, MathUtil.OneOverTwo,
                0, false, true);

            this.SpeedCap = 24;
        }

        protected override void OnDeathMedia()
        {
            // The two bursts scale with the projectile, at 2 and 1.75 times its Scale.
            ParticleCreator.Burst(this.Position, this.Velocity, BurstDataManager.E_Scrapnel, Color.White, this.Scale * 2, .5f, 0, 1, false);
            ParticleCreator.Burst(this.Position, this.Velocity, BurstDataManager.E_LaserHit, ClientManager.EByID[this.OwnerUID].Faction.BrightTint, this.Scale * 1.75f, 1, 1, StealthAlphaMultiplier, false);

            AudioManager.PlaySound3D(SBType.Explosion, "scrapnel", ref this.Position);
        }
    }
}
