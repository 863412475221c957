/*
 * Describes how an obstacle surface responds to impacts, through bounce, friction and damage
 * factors, and the effects it triggers. DoCollisionMedia scales a particle burst and a 3D sound by
 * the given square-root impulse, skipping whichever effect is not configured.
 */
#region Using Statements

using System;

using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;

#endregion

namespace CydeTia.Gameplay.Obstacles
{
    public class ObstacleMaterial
    {
        #region Public Fields

        public float Elasticity;
        public float Friction;
        public float DamageMultiplier;
        public SBType SoundBank;
        public string SoundCueName;
        public float BurstScaleMultiplier;
        public float BurstLifetimeMultiplier;
        public int RotateToVelocityDir;
        public float BurstAmountMultiplier;
        public Color BurstColor;
        public BurstData[] BurstData;

        #endregion

        #region Constructors

        /// <summary>
        /// Neutral multipliers of 1 with no sound or burst; the burst scale, lifetime, amount and
        /// rotate values stay at 0.
        /// </summary>
        public ObstacleMaterial()
        {
            Elasticity = 1;
            Friction = 1;
            DamageMultiplier = 1;
            SoundBank = SBType.Ability;
            SoundCueName = null;
            BurstColor = Color.White;
            BurstData = null;
        }
        /// <summary>
        /// Because burstData is params, leaving it out gives an empty array rather than null, so
        /// DoCollisionMedia still calls Burst.
        /// </summary>
        public ObstacleMaterial(float elasticity, float friction, float damageMultiplier, SBType soundBank, string soundCueName, float burstScale, float burstLifetime, int rotateToVel, float burstAmount, Color burstColor, params BurstData[] burstData)
        {
            Elasticity = elasticity;
            Friction = friction;
            DamageMultiplier = damageMultiplier;
            SoundBank = soundBank;
            SoundCueName = soundCueName;
            BurstScaleMultiplier = burstScale;
            BurstLifetimeMultiplier = burstLifetime;
            RotateToVelocityDir = rotateToVel;
            BurstAmountMultiplier = burstAmount;
            BurstColor = burstColor;
            BurstData = burstData;
        }

        #endregion

        #region Public Methods

        public void DoCollisionMedia(ref Vector2 colPos, ref Vector2 vel, float sqrtImpulse)
        {
            // Caps the impulse at 25, which is exactly where the 0.04 factor drives the sound
            // power ratio to 1.
            sqrtImpulse = Math.Min(sqrtImpulse, 25);
            if (BurstData != null)
            {
                ParticleCreator.Burst(ref colPos, ref vel, BurstData,
                BurstColor, sqrtImpulse * BurstScaleMultiplier, BurstLifetimeMultiplier,
                RotateToVelocityDir, sqrtImpulse * BurstAmountMultiplier, false);
            }
            if (SoundCueName != null)
            {
                AudioManager.PlaySound3D(SoundBank, SoundCueName, ref colPos, 1f).SetPowerRatio(Math.Min(1, sqrtImpulse * 0.04f));
            }
        }
        #endregion
    }
}
