/*
 * Defines an orb projectile that takes its owner's faction bright tint, draws additively, and is
 * set to hit enemies but not friendlies. It starts with CanBeKilled false, and becomes killable
 * only once the owner's entity reports Live of 0. At that point its remaining lifetime is cut to
 * KillLifetimeRemaining. On each enemy hit, the base hit logic runs first and then the owner
 * attaches a Gemini beacon to the struck enemy. On death it emits two particle bursts and a fizzle
 * sound at its position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Networking;
using CydeTia.Audio;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class GeminiOrb : Projectile
    {
        public GeminiOrb(ushort ownerUID, ProjectileAbility ability)
            : base(ownerUID, ability) { }
        public GeminiOrb(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }
        public GeminiOrb(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability) { }
        protected override void Initialize()
        {
            CanBeKilled = false;
            BlendMode = BlendType.Additive;
            // The owner is looked up by OwnerUID, and the same tint is reused for the death
            // sparks.
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsFriendly = 0;
            HitsEnemy = 1;
            Mass = float.MaxValue;
        }
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // Checking CanBeKilled makes this switch happen once; otherwise LifetimeRemaining
            // would be reset to KillLifetimeRemaining on every update while Live stays 0.
            if (  ClientManager.EByID[OwnerUID].Live == 0  &&
                  CanBeKilled == false  )
            {
                CanBeKilled = true;
                LifetimeRemaining = KillLifetimeRemaining;
            }

            return base.Update(timeSmooth, isPredictionUpdate);
        }
        protected override void OnDeathMedia()
        {
            // The distortion sphere is white and scaled by StealthAlphaMultiplier, while the
            // sparks below use the faction tint at 0.8.
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_DistortSphere, Color.White, Scale, 1f, 0,
                StealthAlphaMultiplier);
            ParticleCreator.Burst(ref Position, ref Velocity, BurstDataManager.E_Sparks, TintColor, Scale, 1f, 1, 0.8f);
            AudioManager.PlaySound3D(SBType.Shot, "starShotFizzle", ref Position, 1f);
        }
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            base.EnemyHitLogic(enemyUID, relativeHitPosition);

            // The beacon is attached only after the base hit logic has run for this enemy.
            ClientManager.EByID[OwnerUID].AttachGeminiBeaconTo(enemyUID);
        }
    }
}
