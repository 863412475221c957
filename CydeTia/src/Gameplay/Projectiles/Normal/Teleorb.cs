/*
 * Builds an enemy-only orb projectile that flies at SpeedCap, loops a 3D sound, and draws a
 * vertex-stream trail plus two animated orb sprites in its owner's faction tint. On an enemy hit
 * it deals no damage here. Instead it writes its position and the enemy's UID into the owner's
 * ability at AbilityID. At death it plays a distortion implode ring, an implode spark burst and a
 * one-shot sound at its position.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Interfaces;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class Teleorb : Projectile
    {
        public Teleorb(ushort ownerUID, ProjectileAbility ability)
            : base(ownerUID, ability)
        {
        }
        public Teleorb(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }
        public Teleorb(ushort ownerUID, ref Vector3 position, ref Vector2 direction, ProjectileAbility ability)
            : base(ownerUID, ref position, ref direction, ability)
        {
        }

        protected override void Initialize()
        {
            // The tint comes from the owner's faction rather than from health, so orbs of the same
            // faction share one color.
            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            BlendMode = BlendType.Additive;
            HitsFriendly = 0;
            HitsEnemy = 1;
            Mass = float.MaxValue;
            AudioManager.PlaySmartSound3D(SBType.Loop, "kratosOrbs", this, 1f);
            // The trail emitter and both sprites below are attached to this projectile and given
            // Lifetime as their duration.
            VStreamBatch.AddEmitter(Lifetime, .666f/2f, "circleVaried", BlendType.Additive, this, TintColor, TintColor, (float)1, VStreamData.Engine,
                .666f, 0, 1, 0f, 0, 0, -1f, 1f, 0f, StealthAlphaMultiplier, 0f, 1f, 3f, 0f, true, true, float.MinValue);
            Velocity = FaceDirection * SpeedCap;
            // The two sprite calls differ only in the numeric pair (2,2 then 3,3) and the final
            // argument (2 then 6).
            ClientManager.AddAnimatedSprite("orb", AnimationType.Loop, BlendType.Additive, TintColor, 255, ref TDManager.AlphaRotationZero, .2f, ref TDManager.AlphaRotationZero, .2f,
                Lifetime, 2, 2, 0f, 0f, 0, 0, 0, this, 2);
            ClientManager.AddAnimatedSprite("orb", AnimationType.Loop, BlendType.Additive, TintColor, 255, ref TDManager.AlphaRotationZero, .2f, ref TDManager.AlphaRotationZero, .2f,
                Lifetime, 3, 3, 0f, 0f, 0, 0, 0, this, 6);
        }
        protected override void OnDeathMedia()
        {
            // The distortion ring is drawn in white at ten times Scale, while the sparks use the
            // tint at half Scale.
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_DistortImplodeRing, Color.White, Scale * 10, 1.25f, 1, .5f, false);
            ParticleCreator.Burst(Position, Vector2.Zero, BurstDataManager.E_SparkImplode, TintColor, Scale * .5f, 1.25f, 1, UpdatePacketLifetimeRemainingCutOff, false);
            AudioManager.PlaySound3D(SBType.Ability, "kirbyIn", ref Position, 1f);
        }
        protected override void EnemyHitLogic(ushort enemyUID, Vector2 relativeHitPosition)
        {
            // Each hit overwrites ActivationPosition, so only the latest contact point remains,
            // but adds to HitEnemyEntityUIDs, so UIDs from several hits accumulate.
            ClientManager.EByID[OwnerUID].Abilities[AbilityID].ActivationPosition = Position;
            ClientManager.EByID[OwnerUID].Abilities[AbilityID].HitEnemyEntityUIDs.Add(enemyUID);
        }
    }
}
