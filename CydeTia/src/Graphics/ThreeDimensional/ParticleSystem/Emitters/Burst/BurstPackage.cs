#region Using Statements
using System;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Interfaces;
using CydeTia.Audio;
using CydeTia.Util;
#endregion

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    /// <summary>
    /// Emits repeated particle bursts from a live target for Duration seconds. The rate, color,
    /// scale, amount, lifetime and inertia all interpolate from their Start values to their End
    /// values across that time.
    /// </summary>
    public class BurstPackage
    {
        #region Fields (23)

        /// <summary>
        /// The minimum time in seconds between two sounds played due to this burst package.
        /// </summary>
        public const float MinimumTimeBetweenSounds = 0.125f;
        /// <summary>
        /// The object that the particles will come from.
        /// </summary>
        public IAnimated Target;
        /// <summary>
        /// The power (exponent) to raise the remaining lifetime ratio to before lerping.
        /// This should be a positive number.
        /// 1.0f is neutral.
        /// Numbers greater than 1 will speed up the lerping process at the beginning.
        /// Numbers less than 1 will speed up the lerping process at the end.
        /// </summary>
        public float LifetimeRatioPower;
        /// <summary>
        /// The pool of burst datas that this burst package can draw from.
        /// The burst datas can have various input amounts without the need for duplicate emitters (a limited
        /// resource)
        /// </summary>
        public BurstPackageData[] BurstPackageData;
        /// <summary>
        /// The multiplier to the start weight power of the burst package.
        /// </summary>
        public float StartBurstOrderWeightPower;
        /// <summary>
        /// The multiplier to the end weight power of the burst package.
        /// </summary>
        public float EndBurstOrderWeightPower;
        /// <summary>
        /// The start multiplier to the inertia value of each burstdata.
        /// </summary>
        public float StartInertiaMultiplier;
        /// <summary>
        /// The start amount of milliseconds between each burst data's burst.
        /// </summary>
        public float StartMSPerBurst;
        /// <summary>
        /// The start amount of tint multiplier each burstdata gets.
        /// </summary>
        public Color StartColorMultiplier;
        /// <summary>
        /// The start amount of scale multiplier each burstdata gets.
        /// </summary>
        public float StartScaleMultiplier;
        /// <summary>
        /// The start amount of burst data multiplier each burstdata gets.
        /// </summary>
        public float StartAmountMultiplier;
        /// <summary>
        /// The start amount of lifetime multiplier of each burst data's particle.
        /// </summary>
        public float StartLifetimeMultiplier;
        /// <summary>
        /// The end multiplier to the inertia value of each burstdata.
        /// </summary>
        public float EndInertiaMultiplier;
        /// <summary>
        /// The end amount of milliseconds between each burst data's burst.
        /// </summary>
        public float EndMSPerBurst;
        /// <summary>
        /// The end amount of tint multiplier each burstdata gets.
        /// </summary>
        public Color EndColorMultiplier;
        /// <summary>
        /// The end amount of scale multiplier each burstdata gets.
        /// </summary>
        public float EndScaleMultiplier;
        /// <summary>
        /// The end amount of burst data multiplier each burstdata gets.
        /// </summary>
        public float EndAmountMultiplier;
        /// <summary>
        /// The end amount of lifetime multiplier of each burst data's particle.
        /// </summary>
        public float EndLifetimeMultiplier;
        /// <summary>
        /// The time that this burst package lasts in seconds.
        /// </summary>
        public float Duration;
        /// <summary>
        /// The remaining duration that this burst packages persists in seconds.
        /// </summary>
        public float DurationLeft;
        /// <summary>
        /// The accumulated time in milliseconds not yet spent on bursts.
        /// </summary>
        public float ElapsedTime;
        /// <summary>
        /// The amount of seconds since the game began that the last sound was played for this package.
        /// </summary>
        public float TimeOfLastSound = float.MinValue;

        #endregion Fields

        #region Constructors (3)

        public BurstPackage()
        { }

        /// <summary>
        /// Creates a burst package from the lerp information in the parameters
        /// </summary>
        public BurstPackage(float lifetimeRatioPower,
            float startInertiaMultiplier, float startMSPerBurst, Color startColorMultiplier, 
            float startScaleMultiplier, float startAmountMultiplier, float startLifetimeMultiplier, 
            float startBurstOrderWeightPower,
            float endInertiaMultiplier, float endMSPerBurst, Color endColorMultiplier, 
            float endScaleMultiplier, float endAmountMultiplier, float endLifetimeMultiplier, 
            float endBurstOrderWeightPower,
            params BurstPackageData[] burstPackageData)
        {
            StartInertiaMultiplier = startInertiaMultiplier;
            StartMSPerBurst = startMSPerBurst;
            StartColorMultiplier = startColorMultiplier;
            StartScaleMultiplier = startScaleMultiplier;
            StartAmountMultiplier = startAmountMultiplier;
            StartLifetimeMultiplier = startLifetimeMultiplier;
            EndInertiaMultiplier = endInertiaMultiplier;
            EndMSPerBurst = endMSPerBurst;
            EndColorMultiplier = endColorMultiplier;
            EndScaleMultiplier = endScaleMultiplier;
            EndAmountMultiplier = endAmountMultiplier;
            EndLifetimeMultiplier = endLifetimeMultiplier;
            StartBurstOrderWeightPower = startBurstOrderWeightPower;
            EndBurstOrderWeightPower = endBurstOrderWeightPower;
            BurstPackageData = burstPackageData;
            // The duration is only a default here. Initialize overwrites it from ParticleCreator
            // when the package is pooled into use.
            Duration = 1f;
            DurationLeft = 1f;
            LifetimeRatioPower = lifetimeRatioPower;
        }
        /// <summary>
        /// Creates a burst package without any lerp information in the parameters
        /// </summary>
        public BurstPackage(float lifetimeRatioPower,
            float startInertiaMultiplier, float startMSPerBurst, Color startColorMultiplier,
            float startScaleMultiplier, float startAmountMultiplier, float startLifetimeMultiplier,
            float startBurstOrderWeightPower,
            params BurstPackageData[] burstPackageData)
            : this(lifetimeRatioPower, startInertiaMultiplier, startMSPerBurst, startColorMultiplier,
            startScaleMultiplier, startAmountMultiplier, startLifetimeMultiplier, startBurstOrderWeightPower,
            startInertiaMultiplier, startMSPerBurst, startColorMultiplier, startScaleMultiplier,
            startAmountMultiplier, startLifetimeMultiplier, startBurstOrderWeightPower, burstPackageData)
        { }

        #endregion Constructors

        //--------------------------------------------------
        // Initialization
        //--------------------------------------------------
                
        #region Initialize (1)

        public static void Initialize(BurstPackage pack)
        {
            // Takes its setup from the static ParticleCreator.BP_* fields, so those must be set
            // just before this call.
            pack.Target = ParticleCreator.BP_Target;
            pack.Duration = ParticleCreator.BP_Duration;
            pack.DurationLeft = ParticleCreator.BP_Duration;

            // Shares the template's BurstPackageData array reference rather than a copy.
            pack.CopyFrom(ParticleCreator.BP_Package);

            // The multiplier scales milliseconds per burst. A value above 1 therefore spaces
            // bursts further apart.
            pack.StartMSPerBurst *= ParticleCreator.BP_BurstAmountMultiplier;
            pack.EndMSPerBurst *= ParticleCreator.BP_BurstAmountMultiplier;

            pack.StartScaleMultiplier *= ParticleCreator.BP_ScaleMultiplier;
            pack.EndScaleMultiplier *= ParticleCreator.BP_ScaleMultiplier;
        }

        #endregion Initialize
        #region CopyFrom (1)

        private void CopyFrom(BurstPackage pack)
        {
            StartInertiaMultiplier = pack.StartInertiaMultiplier;
            StartMSPerBurst = pack.StartMSPerBurst;
            StartColorMultiplier = pack.StartColorMultiplier;
            StartScaleMultiplier = pack.StartScaleMultiplier;
            StartAmountMultiplier = pack.StartAmountMultiplier;
            StartLifetimeMultiplier = pack.StartLifetimeMultiplier;
            EndInertiaMultiplier = pack.EndInertiaMultiplier;
            EndMSPerBurst = pack.EndMSPerBurst;
            EndColorMultiplier = pack.EndColorMultiplier;
            EndScaleMultiplier = pack.EndScaleMultiplier;
            EndAmountMultiplier = pack.EndAmountMultiplier;
            EndLifetimeMultiplier = pack.EndLifetimeMultiplier;
            StartBurstOrderWeightPower = pack.StartBurstOrderWeightPower;
            EndBurstOrderWeightPower = pack.EndBurstOrderWeightPower;
            BurstPackageData = pack.BurstPackageData;
            LifetimeRatioPower = pack.LifetimeRatioPower;
        }

        #endregion CopyFrom

        //--------------------------------------------------
        // Update
        //--------------------------------------------------
                
        #region Update (1)

        /// <summary>
        /// Returns whether or not this burst package is done and should be cleaned up
        /// </summary>
        public bool Update()
        {
            // Once the target dies or time runs out, the package clears its references and reports
            // completion. Update must not be called again after it returns true, because Target is
            // null.
            if (Target.IsLive() == 0 || DurationLeft <= 0)
            {
                Dispose();
                return true;
            }

            // DurationLeft can go below zero in the last frame. That drives the ratio past 1 for
            // that frame, before the next call ends the package.
            DurationLeft -= ClientManager.ElapsedGameTimeSeconds;
            ElapsedTime += ClientManager.ElapsedGameTimeMilliseconds;


            // For example, with half the duration left and a power of 2, the lerp is 0.25.
            // Positions on the curve lag behind elapsed time.
            var lerpPercent = (float)Math.Pow(1f - (DurationLeft / Duration), LifetimeRatioPower);

            var currentMSPerBurst = MathHelper.Lerp(StartMSPerBurst, EndMSPerBurst, lerpPercent);
            Ray r = default(Ray);
            var currentWeightPower = MathHelper.Lerp(StartBurstOrderWeightPower, EndBurstOrderWeightPower, lerpPercent);
            

            // Catches up on every burst owed since the last frame. If currentMSPerBurst is zero or
            // negative, this loop never ends.
            while (ElapsedTime >= currentMSPerBurst)
            {
                r = Target.GetSurfaceRay();

                // Index = round(r^power * (n-1)). A power above 1 favors early entries and a power
                // below 1 favors later ones. For example, with n=5, power 2 and r=0.5, the index
                // is round(1) = 1.
                var randomBurstPackage = BurstPackageData[(int)((Math.Pow(ParticleCreator.Rand.NextDouble(),
                    currentWeightPower))*(BurstPackageData.Length - 1)+0.5)];

                ParticleCreator.Burst(r.Position, r.Direction * MathHelper.Lerp(StartInertiaMultiplier, EndInertiaMultiplier, lerpPercent) * randomBurstPackage.InertiaMultiplier, randomBurstPackage.BurstData,
                    
                    // I do it this way so as to not override burst package defaults
                    DrawUtil.MultiplyColors(randomBurstPackage.GetColor(), Color.Lerp(StartColorMultiplier, EndColorMultiplier, lerpPercent))
                    , randomBurstPackage.GetScale() * MathHelper.Lerp(StartScaleMultiplier, EndScaleMultiplier, lerpPercent)
                    , randomBurstPackage.LifetimeMultiplier * MathHelper.Lerp(StartLifetimeMultiplier, EndLifetimeMultiplier, lerpPercent)
                    , randomBurstPackage.RotateToVelocityDirection,
                    randomBurstPackage.AmountMultiplier * MathHelper.Lerp(StartAmountMultiplier, EndAmountMultiplier, lerpPercent),
                    false);

                // Limits sounds to one per 0.125 s for this package. TimeOfLastSound starts at
                // float.MinValue, so the first eligible burst can always play.
                if (randomBurstPackage.CueName != null && ParticleCreator.Rand.NextDouble() < randomBurstPackage.SoundChance && ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastSound > MinimumTimeBetweenSounds)
                {
                    AudioManager.PlaySound3D(randomBurstPackage.SoundBank, randomBurstPackage.CueName, r.Position, 1f, true);
                    TimeOfLastSound = ClientManager.TotalElapsedGameTimeSeconds;
                }
                
                // The leftover remainder carries over, so the average rate holds even when frame
                // times do not divide evenly.
                ElapsedTime -= currentMSPerBurst;
            }

            return false;
        }

        #endregion Update

        //--------------------------------------------------
        // Dispose
        //--------------------------------------------------

        #region Dispose (1)

        public void Dispose()
        {
            Target = null;
            BurstPackageData = null;
        }

        #endregion Dispose
    }
}
