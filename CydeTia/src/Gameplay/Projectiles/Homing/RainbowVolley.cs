/*
 * Homing projectile with a random light tint that hits only enemies, cannot be pushed by bodies or
 * killed, and can track untargetable targets. The constructor sets speed, target and lifetime.
 * Initialize then attaches a lens-streak sprite and a sine-wave emitter, both lasting that
 * lifetime. It loops a sound only when the owner's current projectile ID is a multiple of three,
 * which keeps one loop per three volleys. Each update turns the body to match its velocity.
 */
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.Gameplay.Projectiles.Homing
{
    public class RainbowVolley : HomingProjectile
    {
        /// <summary>
        /// The start velocity is FaceDirection times initSpeed. Lifetime and LifetimeRemaining both
        /// take the caller's value, so the volley starts at full life.
        /// </summary>
        public RainbowVolley(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ushort targetUID, HomingProjectileAbility ability, float lifetime, float initSpeed)
            : base(ownerUID, ref position, ref direction, targetUID, ability)
        {
            Velocity = FaceDirection * initSpeed;
            TargetUID = targetUID;
            Lifetime = lifetime;
            LifetimeRemaining = lifetime;
        }





        #region Methods

        #region Initialization
        protected override void Initialize()
        {
            //Can track untargetable enemies
            CanTrackUntargetable = true;

            //Sprite and visual effect parameters
            BlendMode = BlendType.Alpha;
            // A random hue from 0 to 360, saturation 0.35 and full value give each volley its own
            // light colour. The sprite, emitter and death burst all reuse that colour.
            TintColor = new Color(DrawUtil.HSVToRGB(new Vector3(ClientManager.Rand.NextFloat() * 360f, 0.35f, 1f)));
            HitsFriendly = 0;
            HitsEnemy = 1;

            //Physics data
            Mass = float.MaxValue; //Cannot be pushed by other bodies

            //Entity data
            CanBeKilled = false;

            //Visual effect
            ClientManager.AddAnimatedSprite("lensStreakDiag", AnimationType.Pendulum, BlendType.Additive,
                TintColor, 255, ref TDManager.ScaleAlphaRotationZero, 0.2f, ref TDManager.ScaleAlphaRotationZero, 
                0.2f, Lifetime, 5.0f, 5.0f, 0f, 0f, 0f, ClientManager.Rand.NextFloat() * MathHelper.TwoPi, 
                MathUtil.LerpExtrema(-0.125f, 0.125f, ClientManager.Rand.NextFloat(), 12f), this, 0);

            // This emitter lasts the projectile's Lifetime and takes TintColor for both of its
            // colour arguments.
            VStreamBatch.AddEmitter(Lifetime, 0.125f, "sineWaveDistort", BlendType.Additive, this, TintColor, TintColor, 0f, VStreamData.RandJitter, 0.333f, 
                0f, 4f, -.5f, 0f, 50f, -1f, 1f, 0f, 0f, 1f, 1f, 1f, 0f, true, true);

            //Audio
            if (ClientManager.EByID[OwnerUID].CurrentProjectileID % 3 == 0)
                AudioManager.PlaySmartSound3D(SBType.Loop, "sageNova", this, 1f); 
        }
        #endregion


        #region Update
        /// <summary>
        /// Rotation is set after the base update, so it follows the velocity the base just
        /// produced. FaceDirection is then set from that rotation. The base's return value is
        /// passed through unchanged.
        /// </summary>
        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            int retVal = base.Update(timeSmooth, isPredictionUpdate);
            RotateToVelocityDirection();
            SetFaceDirectionToRotation();
            return retVal;
        }
        #endregion


        #region Death
        protected override void OnDeathMedia()
        {
            // The burst carries 0.425 of the final velocity and is 1.7 times the projectile's
            // scale. It passes StealthAlphaMultiplier where ClusterShot passes an amount
            // multiplier.
            ParticleCreator.Burst(Position, Velocity * 0.425f, BurstDataManager.E_LaserHit, TintColor, Scale * 1.7f, 1f, 1, StealthAlphaMultiplier, false);
        }
        #endregion
        
        #endregion
    }
}
