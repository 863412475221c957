/*
 * Drives a particle Emitter over a fixed duration by blending start and end parameter ranges from
 * Data according to how much time is left. Each Update can follow a live Target, computes
 * LifetimeLeftRatio from DurationLeft over Duration, rewrites the Emitter's ranges, counts down
 * and ticks the Emitter. An inactive Emitter goes through UpdateOffscreen instead, which only
 * tracks position and counts down. Both return 1 to ask the caller to remove the instance.
 * Initialize resets an existing instance from the ParticleCreator TE_ fields, and CopyTo
 * duplicates one instance into another.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Util;
using CydeTia.Gameplay;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump
{
    /// <summary>
    /// This type of emitter is responsible for simulating non-environmental particles.  This emitter does not contain
    /// any information on starting, ending or simuating environmental forces.  This emitter allows the range of 
    /// values to be fluxed from a start time to a end time.
    /// </summary>
    public class TempEmitter
    {   
        #region Properties

        /// <summary>
        /// Its size, velocity, rotation, lifetime, scale, color and emission ranges are overwritten
        /// from Data on every active Update.
        /// </summary>
        public Emitter                      Emitter;
        public float                        Duration;
        /// <summary>
        /// Remaining seconds; each update subtracts ClientManager.ElapsedGameTimeSeconds, and the
        /// value is forced to -1 once the Target stops being live.
        /// </summary>
        public float                        DurationLeft;
        /// <summary>
        /// Equals 1 at the start and 0 at the end of the duration, with the two swapped when
        /// PlayInReverse is 1.
        /// </summary>
        public float                        LifetimeLeftRatio;
        /// <summary>
        /// Optional; when set, the emitter follows it, and the instance ends as soon as the target
        /// is no longer live.
        /// </summary>
        public IAnimated                    Target;

        /// <summary>
        /// Flag indicating whether the emitter should be removed during the next possible moment.
        /// </summary>
        public int                      RemoveRequested;
        public TempEmitterData              Data;

        /// <summary>
        /// Flag indicating whether the emitter will expire when its duration is up.
        /// </summary>
        public int                      ExpiresOnDuration = 1;

        /// <summary>
        /// If set to 1, the TempEmitter will be played in reverse.
        /// </summary>
        public int                      PlayInReverse;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Allocates its own Emitter and Data so that CopyTo and Initialize can copy into them.
        /// </summary>
        public TempEmitter()
        {
            Emitter = new Emitter();
            Data = new TempEmitterData();
        }
        #endregion

        #region Primary Function(s)

        /// <summary>
        /// Updates the state of the emitter, and any particles emitted.
        /// </summary>
        /// <returns>1 if the emitter has been removed, 0 otherwise.</returns>
        public int Update()
        {
            // An inactive emitter skips parameter blending and Emitter.Update, but it still
            // follows the target and counts down.
            if (Emitter.IsActive == 0)
            {
                return UpdateOffscreen();
            }
            #region Update Emitter
            if (Target != null)
            {
                if (Target.IsLive() == 1)
                {
                    Emitter.Position = Target.GetPosition();
                    Emitter.Inertia = Target.GetVelocity();
                    Emitter.Radius = Target.GetRadius();
                    // The 2D facing maps X to X and Y to Z, so only the X and Z components of
                    // Direction are changed.
                    Vector2 facing = Target.GetFaceDirection();
                    Emitter.Direction.X = facing.X;
                    Emitter.Direction.Z = facing.Y;
                }
                else
                {
                    // Ends the instance even when ExpiresOnDuration is 0.
                    DurationLeft = -1;
                    return 1;
                }
            }
            #endregion

            // Math.Max guards against a zero Duration. Example: Duration 2 and DurationLeft 0.5
            // give 0.25, so each Lerp below yields End + 0.25 * (Start - End), three quarters of
            // the way to the end values.
            LifetimeLeftRatio = MathHelper.Clamp(DurationLeft / Math.Max(Duration, MathUtil.Epsilon), 0, 1);
            if (PlayInReverse == 1)
            {
                LifetimeLeftRatio = 1 - LifetimeLeftRatio;
            }

            // Lerp takes End first and Start second, so a ratio of 1 gives the start values and a
            // ratio of 0 the end values.
            Emitter.SizeMin = MathHelper.Lerp(Data.EndSizeMin, Data.StartSizeMin, LifetimeLeftRatio);
            Emitter.SizeMax = MathHelper.Lerp(Data.EndSizeMax, Data.StartSizeMax, LifetimeLeftRatio);

            Emitter.VelocityMin = MathHelper.Lerp(Data.EndVelocityMin, Data.StartVelocityMin, LifetimeLeftRatio);
            Emitter.VelocityMax = MathHelper.Lerp(Data.EndVelocityMax, Data.StartVelocityMax, LifetimeLeftRatio);
            Emitter.EndVelocityRatio = MathHelper.Lerp(Data.EndEndVelocityRatio, Data.StartEndVelocityRatio, LifetimeLeftRatio);

            Emitter.RotationDelta = MathHelper.Lerp(Data.EndRotationDelta, Data.StartRotationDelta, LifetimeLeftRatio);
            Emitter.RotationVelocityMin = MathHelper.Lerp(Data.EndRotationVelocityMin, Data.StartRotationVelocityMin, LifetimeLeftRatio);
            Emitter.RotationVelocityMax = MathHelper.Lerp(Data.EndRotationVelocityMax, Data.StartRotationVelocityMax, LifetimeLeftRatio);
            Emitter.EndRotationVelocityRatio = MathHelper.Lerp(Data.EndEndRotationVelocityRatio, Data.StartEndRotationVelocityRatio, LifetimeLeftRatio);

            Emitter.LifetimeMin = MathHelper.Lerp(Data.EndLifetimeMin, Data.StartLifetimeMin, LifetimeLeftRatio);
            Emitter.LifetimeMax = MathHelper.Lerp(Data.EndLifetimeMax, Data.StartLifetimeMax, LifetimeLeftRatio);

            Emitter.InitScaleMin = MathHelper.Lerp(Data.EndInitScaleMin, Data.StartInitScaleMin, LifetimeLeftRatio);
            Emitter.InitScaleMax = MathHelper.Lerp(Data.EndInitScaleMax, Data.StartInitScaleMax, LifetimeLeftRatio);

            Emitter.FinalScaleMin = MathHelper.Lerp(Data.EndFinalScaleMin, Data.StartFinalScaleMin, LifetimeLeftRatio);
            Emitter.FinalScaleMax = MathHelper.Lerp(Data.EndFinalScaleMax, Data.StartFinalScaleMax, LifetimeLeftRatio);

            Emitter.InitColorMin = Color.Lerp(Data.EndInitColorMin, Data.StartInitColorMin, LifetimeLeftRatio);
            Emitter.InitColorMax = Color.Lerp(Data.EndInitColorMax, Data.StartInitColorMax, LifetimeLeftRatio);

            Emitter.FinalColorMin = Color.Lerp(Data.EndFinalColorMin, Data.StartFinalColorMin, LifetimeLeftRatio);
            Emitter.FinalColorMax = Color.Lerp(Data.EndFinalColorMax, Data.StartFinalColorMax, LifetimeLeftRatio);

            // These Data values already include any MultiplyEmissionTimes scaling.
            Emitter.MsPerEmissionMin = MathHelper.Lerp(Data.EndMsPerEmissionMin, Data.StartMsPerEmissionMin, LifetimeLeftRatio);
            Emitter.MsPerEmissionMax = MathHelper.Lerp(Data.EndMsPerEmissionMax, Data.StartMsPerEmissionMax, LifetimeLeftRatio);

            // Because the countdown comes after the blend, the first update without PlayInReverse
            // uses the full start values.
            DurationLeft -= ClientManager.ElapsedGameTimeSeconds;
            Emitter.Update();

            if (ExpiresOnDuration == 1 && (DurationLeft < 0))
            {
                return 1;
            }
            // With expiry off, removal happens only when RemoveRequested is 1 or the target dies.
            return RemoveRequested;
        }
        public int UpdateOffscreen()
        {
            #region Update Position
            if (Target != null)
            {
                if (Target.IsLive() == 1)
                {
                    Emitter.Position = Target.GetPosition();
                }
                else
                {
                    DurationLeft = -1;
                    return 1;
                }
            }
            #endregion

            // Keeps the ratio current, without the reverse flip and without any parameter
            // blending.
            LifetimeLeftRatio = MathHelper.Clamp(DurationLeft / Math.Max(Duration, MathUtil.Epsilon), 0, 1);
            DurationLeft -= ClientManager.ElapsedGameTimeSeconds;

            if (ExpiresOnDuration == 1 && (DurationLeft < 0))
            {
                return 1;
            }
            return RemoveRequested;
        }
        #endregion

        #region Util. Function(s)
        /// <summary>
        /// The emitter's data is copied into the target's own Data object, so MultiplyEmissionTimes
        /// on either leaves the other alone. The copy's countdown restarts at the full Duration.
        /// </summary>
        public void CopyTo(TempEmitter tempEmitter)
        {
            // Target, ExpiresOnDuration, RemoveRequested and PlayInReverse are not copied.
            Emitter.CopyToLite(tempEmitter.Emitter);
            Data.CopyTo(tempEmitter.Data);
            tempEmitter.Duration = Duration;
            tempEmitter.DurationLeft = Duration;
        }
        /// <summary>
        /// Start and end values are scaled alike, and the Emitter picks up the change at the next
        /// blend in Update. Example: a multiplier of 2 turns a 10..20 start range into 20..40.
        /// </summary>
        public void MultiplyEmissionTimes(float multiplier)
        {
            Data.StartMsPerEmissionMin *= multiplier;
            Data.StartMsPerEmissionMax *= multiplier;
            Data.EndMsPerEmissionMin *= multiplier;
            Data.EndMsPerEmissionMax *= multiplier;
        }
        public static void Initialize(TempEmitter tempEmitter)
        {
            // Every flag and timer below is set explicitly, so none keeps a value from an earlier
            // use of the instance.
            ParticleCreator.TE_Emitter.CopyToLite(tempEmitter.Emitter);
            tempEmitter.Duration = ParticleCreator.TE_Duration;
            tempEmitter.DurationLeft = ParticleCreator.TE_Duration;
            tempEmitter.Emitter.ColorMultiplier = ParticleCreator.TE_ColorMultiplier;

            // The Emitter starts with the unscaled start emission times, and the multiplied Data
            // values replace them on the first active Update.
            tempEmitter.Emitter.MsPerEmissionMin = ParticleCreator.TE_Data.StartMsPerEmissionMin;
            tempEmitter.Emitter.MsPerEmissionMax = ParticleCreator.TE_Data.StartMsPerEmissionMax;
            ParticleCreator.TE_Data.CopyTo(tempEmitter.Data);
            tempEmitter.Target = ParticleCreator.TE_Target;

            tempEmitter.Emitter.Position = ParticleCreator.TE_Position;
            tempEmitter.Emitter.Inertia = Vector3.Zero;
            tempEmitter.ExpiresOnDuration = 1;
            tempEmitter.RemoveRequested = 0;
            tempEmitter.PlayInReverse = 0;
            tempEmitter.Emitter.TimeSinceLastEmission = 0;

            tempEmitter.Emitter.ScaleEmitter(ParticleCreator.TE_ScaleMultiplier);
            // This must come after the Data copy above, which would otherwise overwrite the
            // scaling. Example: a TE multiplier of 2 and a batch multiplier of 1.5 multiply every
            // ms-per-emission value by 3.
            tempEmitter.MultiplyEmissionTimes(ParticleCreator.TE_EmissionTimeMultiplier * ParticleBatch.EmissionTimeMultiplier);
        }
        #endregion
    }
}
