using System;
using System.Linq;
using Microsoft.Xna.Framework;

#region Using Directives
#endregion

namespace CydeTia.Gameplay.Entities
{
    /// <summary>
    /// Scales incoming damage by hit direction; a multiplier of 1 leaves damage unchanged.
    /// </summary>
    public class DirectionalShieldData
    {
        #region Properties

        public float DamageMultiplier;
        public Vector2 DirectionRelativeToFaceDirection;
        public Vector2 Direction;
        public float LifetimeRemainingRatio;
        
        /// <summary>
        /// Higher values means more of the damage multiplier comes from head-on directional hits,
        /// lower values means more comes from hits from the side 
        /// </summary>
        public float DirectionalPower;

        /// <summary>
        /// When true the damage multiplier fades away over the lifetime of the shield
        /// </summary>
        public bool FadeDamageMultiplierOverLifetime;

        #endregion

        #region Constructors

        public DirectionalShieldData(float damageMultiplier, Vector2 directionRelativeToFaceDirection, float directionalPower = 1f, bool fadeDamageMultiplierOverLifetime = false)
        {
            DamageMultiplier = damageMultiplier;
            DirectionRelativeToFaceDirection = directionRelativeToFaceDirection;
            Direction = directionRelativeToFaceDirection;
            DirectionalPower = directionalPower;
            FadeDamageMultiplierOverLifetime = fadeDamageMultiplierOverLifetime;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dot product of Direction and the hit direction, clamped at 0, raised to
        /// DirectionalPower, blends from 1 to the multiplier. Example: dot 0.5, power 2, multiplier
        /// 0.2 gives Lerp(1, 0.2, 0.25) = 0.8. Hits with a negative dot take full damage.
        /// </summary>
        public float GetDirectionalDamageMultiplier(Vector2 direction)
        {         
            float damageMultiplier = DamageMultiplier;
            if (FadeDamageMultiplierOverLifetime)
            {
                // With fading on, a LifetimeRemainingRatio of 0 yields 1, so the shield no longer
                // reduces anything.
                damageMultiplier = MathHelper.Lerp(1f, DamageMultiplier, LifetimeRemainingRatio);
            }

            return MathHelper.Lerp(1f, damageMultiplier, (float)Math.Pow(Math.Max(0f, (Direction.X * direction.X + Direction.Y * direction.Y)), DirectionalPower));
        }

        #endregion

    }
}
