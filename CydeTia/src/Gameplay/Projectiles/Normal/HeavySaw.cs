/*
 * Saw projectile that moves out along its face direction and back to its start over its lifetime,
 * following a sine curve, and cannot be killed. It carries a damage field with it. Each update
 * sets the position directly, and velocity is then rebuilt from the actual step so that it
 * reflects the real motion.
 */
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;
using System;

namespace CydeTia.Gameplay.Projectiles.Normal
{
    public class HeavySaw : Projectile
    {
        #region Fields

        /// <summary>
        /// Peak distance from the start point, reached at half the lifetime.
        /// </summary>
        public float Distance;

        public Vector2 InitialPosition;
        public Vector2 LastPosition;

        #endregion Fields

        #region Constructors

        public HeavySaw(ushort ownerUID, ref Vector2 position, ref Vector2 direction, ProjectileAbility ability, float distance)
            : base(ownerUID, ref position, ref direction, ability)
        {
            Distance = distance;
        }
        
        #endregion Constructors

        #region Methods

        protected override void Initialize()
        {
            InitialPosition = Position;

            Mass = float.MaxValue;
            CanBeKilled = false;

            TintColor = ClientManager.EByID[OwnerUID].Faction.BrightTint;
            HitsEnemy = 0;
            AngularVelocity = StealthAlphaMultiplier;

            ClientManager.AddAnimatedSprite("overload", AnimationType.Loop, BlendType.Additive, TintColor, 255, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, ref TDManager.ScaleAlphaRotationZero, StealthAlphaMultiplier, Lifetime, MathUtil.SqrtTwo, MathUtil.SqrtTwo, 0, 0, 0, (float)ClientManager.Rand.NextDouble() * MathHelper.TwoPi, AngularVelocity, this, 0);

            // The field is attached to this projectile for its lifetime, with a radius equal to
            // the bounding sphere's. Its damage effect receives Damage as it stands here, before
            // Damage is set to 175 below.
            ClientManager.ActiveFields.AddLast(new Field(FieldType.Null, true, false, OwnerUID, AbilityID, Lifetime, BoundingSphere.Radius, 0, this, null, null, null, Color.White, "", new DamageFieldEffect(Damage, OwnerUID, AbilityID, 0.05f, 1, 0, false)));

            Damage = 175f;

            AudioManager.PlaySmartSound3D(SBType.Loop, "grinder", this, 1f);
        }

        public override int Update(float timeSmooth, bool isPredictionUpdate = false)
        {
            // At 25% of life, sin(0.25π) ≈ 0.707, giving 70.7% of Distance; at 50% it reaches the
            // full Distance; at the end it returns to 0.
            float percentLife = 1.0f - (LifetimeRemaining / Lifetime);
            float currDist = (float)Math.Sin(MathHelper.Pi * percentLife) * Distance;

            LastPosition.X = Position.X;
            LastPosition.Y = Position.Y;

            Position.X = InitialPosition.X + FaceDirection.X * currDist;
            Position.Y = InitialPosition.Y + FaceDirection.Y * currDist;

            // Velocity is cleared during the base update, then rebuilt afterwards from the actual
            // step.
            Velocity.X = 0f;
            Velocity.Y = 0f;

            int retval = base.Update(timeSmooth, isPredictionUpdate);

            // The step taken this update is multiplied by TimeSmoothReciprocal to turn it into a
            // velocity.
            Velocity.X = (Position.X - LastPosition.X);
            Velocity.Y = (Position.Y - LastPosition.Y);
            Velocity *= ClientManager.TimeSmoothReciprocal;

            return retval;
        }

        #endregion Methods
    }
}
