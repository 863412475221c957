/*
 * Holds two sets of min/max ranges for emitter particle properties, a Start set and an End set,
 * before any random value is picked from them. Each property has a matching Start and End field.
 * Every method that edits one set edits the other in the same way, except SmartScaleEnd and
 * CopyEndDataFromStart, which touch only the End set. The constructors fill both sets, and the
 * shorter one copies the Start values into End. Instances are changed in place: CopyTo writes
 * every field into another instance, and the helpers multiply or overwrite chosen ranges.
 */
using Microsoft.Xna.Framework;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts
{
    /// <summary>
    /// Used to store emitter particle information pre randomization.
    /// </summary>
    public class TempEmitterData
    {
        /// <summary>
        /// Start set. Each Min/Max pair bounds a range, and no method here reorders a pair or
        /// checks that Min is at or below Max.
        /// </summary>
        public float StartSizeMin;
        public float StartSizeMax;

        public float StartVelocityMin;
        public float StartVelocityMax;

        /// <summary>
        /// The ratio fields are single values, not ranges. Of the helpers, only SetRotationSpeed
        /// changes a ratio (the rotation one), and MultiplySpeed leaves the velocity ratio as it
        /// is.
        /// </summary>
        public float StartEndVelocityRatio;

        /// <summary>
        /// RotationDelta is a single value that only the constructors, CopyTo and
        /// CopyEndDataFromStart write.
        /// </summary>
        public float StartRotationDelta;

        public float StartRotationVelocityMin;
        public float StartRotationVelocityMax;

        public float StartEndRotationVelocityRatio;

        public float StartLifetimeMin;
        public float StartLifetimeMax;

        public float StartInitScaleMin;
        public float StartInitScaleMax;

        public float StartFinalScaleMin;
        public float StartFinalScaleMax;

        /// <summary>
        /// Color is an XNA struct, so assigning one copies it, and the alpha edits below change
        /// this object's fields in place.
        /// </summary>
        public Color StartInitColorMin;
        public Color StartInitColorMax;

        public Color StartFinalColorMin;
        public Color StartFinalColorMax;

        /// <summary>
        /// The emission interval range is changed only by MultiplyEmissionTimes, the constructors
        /// and the copy methods.
        /// </summary>
        public float StartMsPerEmissionMin;
        public float StartMsPerEmissionMax;




        /// <summary>
        /// The End set mirrors the Start set field for field; the shorter constructor and
        /// CopyEndDataFromStart make the two identical.
        /// </summary>
        public float EndSizeMin;
        public float EndSizeMax;

        public float EndVelocityMin;
        public float EndVelocityMax;

        public float EndEndVelocityRatio;

        public float EndRotationDelta;

        public float EndRotationVelocityMin;
        public float EndRotationVelocityMax;

        public float EndEndRotationVelocityRatio;

        public float EndLifetimeMin;
        public float EndLifetimeMax;

        public float EndInitScaleMin;
        public float EndInitScaleMax;

        public float EndFinalScaleMin;
        public float EndFinalScaleMax;

        public Color EndInitColorMin;
        public Color EndInitColorMax;

        public Color EndFinalColorMin;
        public Color EndFinalColorMax;

        public float EndMsPerEmissionMin;
        public float EndMsPerEmissionMax;

        /// <summary>
        /// Leaves every float at 0 and every Color at its default with all channels 0, so callers
        /// fill it themselves, for example through CopyTo from a filled instance.
        /// </summary>
        public TempEmitterData() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TempEmitterData"/> class.
        /// Sets everything to be the same.
        /// </summary>
        public TempEmitterData(
            float startSizeMin,
            float startSizeMax,
            float startVelocityMin,
            float startVelocityMax,
            float startEndVelocityRatio,
            float startRotationDelta,
            float startRotationVelocityMin,
            float startRotationVelocityMax,
            float startEndRotationVelocityRatio,
            float startLifetimeMin,
            float startLifetimeMax,
            float startInitScaleMin,
            float startInitScaleMax,
            float startFinalScaleMin,
            float startFinalScaleMax,
            Color startInitColorMin,
            Color startInitColorMax,
            Color startFinalColorMin,
            Color startFinalColorMax,
            float startMsPerEmissionMin,
            float startMsPerEmissionMax,


            float endSizeMin,
            float endSizeMax,
            float endVelocityMin,
            float endVelocityMax,
            float endEndVelocityRatio,
            float endRotationDelta,
            float endRotationVelocityMin,
            float endRotationVelocityMax,
            float endEndRotationVelocityRatio,
            float endLifetimeMin,
            float endLifetimeMax,
            float endInitScaleMin,
            float endInitScaleMax,
            float endFinalScaleMin,
            float endFinalScaleMax,
            Color endInitColorMin,
            Color endInitColorMax,
            Color endFinalColorMin,
            Color endFinalColorMax,
            float endMsPerEmissionMin,
            float endMsPerEmissionMax)
        {
            // Assigns each parameter to the field of the same name, Start set first and then End
            // set, with no clamping or validation.
            this.StartSizeMin = startSizeMin;
            this.StartSizeMax = startSizeMax;
            this.StartVelocityMin = startVelocityMin;
            this.StartVelocityMax = startVelocityMax;
            this.StartEndVelocityRatio = startEndVelocityRatio;
            this.StartRotationDelta = startRotationDelta;
            this.StartRotationVelocityMin = startRotationVelocityMin;
            this.StartRotationVelocityMax = startRotationVelocityMax;
            this.StartEndRotationVelocityRatio = startEndRotationVelocityRatio;
            this.StartLifetimeMin = startLifetimeMin;
            this.StartLifetimeMax = startLifetimeMax;
            this.StartInitScaleMin = startInitScaleMin;
            this.StartInitScaleMax = startInitScaleMax;
            this.StartFinalScaleMin = startFinalScaleMin;
            this.StartFinalScaleMax = startFinalScaleMax;
            this.StartInitColorMin = startInitColorMin;
            this.StartInitColorMax = startInitColorMax;
            this.StartFinalColorMin = startFinalColorMin;
            this.StartFinalColorMax = startFinalColorMax;
            this.StartMsPerEmissionMin = startMsPerEmissionMin;
            this.StartMsPerEmissionMax = startMsPerEmissionMax;


            this.EndSizeMin = endSizeMin;
            this.EndSizeMax = endSizeMax;
            this.EndVelocityMin = endVelocityMin;
            this.EndVelocityMax = endVelocityMax;
            this.EndEndVelocityRatio = endEndVelocityRatio;
            this.EndRotationDelta = endRotationDelta;
            this.EndRotationVelocityMin = endRotationVelocityMin;
            this.EndRotationVelocityMax = endRotationVelocityMax;
            this.EndEndRotationVelocityRatio = endEndRotationVelocityRatio;
            this.EndLifetimeMin = endLifetimeMin;
            this.EndLifetimeMax = endLifetimeMax;
            this.EndInitScaleMin = endInitScaleMin;
            this.EndInitScaleMax = endInitScaleMax;
            this.EndFinalScaleMin = endFinalScaleMin;
            this.EndFinalScaleMax = endFinalScaleMax;
            this.EndInitColorMin = endInitColorMin;
            this.EndInitColorMax = endInitColorMax;
            this.EndFinalColorMin = endFinalColorMin;
            this.EndFinalColorMax = endFinalColorMax;
            this.EndMsPerEmissionMin = endMsPerEmissionMin;
            this.EndMsPerEmissionMax = endMsPerEmissionMax;


        }

        /// <summary>
        /// Passes the 21 Start arguments twice, so the End set begins equal to the Start set. The
        /// result matches calling the full constructor and then CopyEndDataFromStart.
        /// </summary>
        public TempEmitterData(
            float startSizeMin,
            float startSizeMax,
            float startVelocityMin,
            float startVelocityMax,
            float startEndVelocityRatio,
            float startRotationDelta,
            float startRotationVelocityMin,
            float startRotationVelocityMax,
            float startEndRotationVelocityRatio,
            float startLifetimeMin,
            float startLifetimeMax,
            float startInitScaleMin,
            float startInitScaleMax,
            float startFinalScaleMin,
            float startFinalScaleMax,
            Color startInitColorMin,
            Color startInitColorMax,
            Color startFinalColorMin,
            Color startFinalColorMax,
            float startMsPerEmissionMin,
            float startMsPerEmissionMax)
            : this(
                startSizeMin,
                startSizeMax,
                startVelocityMin,
                startVelocityMax,
                startEndVelocityRatio,
                startRotationDelta,
                startRotationVelocityMin,
                startRotationVelocityMax,
                startEndRotationVelocityRatio,
                startLifetimeMin,
                startLifetimeMax,
                startInitScaleMin,
                startInitScaleMax,
                startFinalScaleMin,
                startFinalScaleMax,
                startInitColorMin,
                startInitColorMax,
                startFinalColorMin,
                startFinalColorMax,
                startMsPerEmissionMin,
                startMsPerEmissionMax,
                startSizeMin,
                startSizeMax,
                startVelocityMin,
                startVelocityMax,
                startEndVelocityRatio,
                startRotationDelta,
                startRotationVelocityMin,
                startRotationVelocityMax,
                startEndRotationVelocityRatio,
                startLifetimeMin,
                startLifetimeMax,
                startInitScaleMin,
                startInitScaleMax,
                startFinalScaleMin,
                startFinalScaleMax,
                startInitColorMin,
                startInitColorMax,
                startFinalColorMin,
                startFinalColorMax,
                startMsPerEmissionMin,
                startMsPerEmissionMax)
        {
        }

        /// <summary>
        /// Copies all values from this TempEmitterData to another instance.
        /// </summary>
        /// <param name="data">Data Instance to copy to.</param>
        public void CopyTo(TempEmitterData data)
        {
            // Writes all 42 fields into data, End set first. A null data throws
            // NullReferenceException. Every field is a float or a Color struct, so later edits to
            // either instance do not affect the other.
            data.EndEndRotationVelocityRatio = this.EndEndRotationVelocityRatio;
            data.EndEndVelocityRatio = this.EndEndVelocityRatio;
            data.EndFinalColorMax = this.EndFinalColorMax;
            data.EndFinalColorMin = this.EndFinalColorMin;
            data.EndFinalScaleMax = this.EndFinalScaleMax;
            data.EndFinalScaleMin = this.EndFinalScaleMin;
            data.EndInitColorMax = this.EndInitColorMax;
            data.EndInitColorMin = this.EndInitColorMin;
            data.EndInitScaleMax = this.EndInitScaleMax;
            data.EndInitScaleMin = this.EndInitScaleMin;
            data.EndLifetimeMax = this.EndLifetimeMax;
            data.EndLifetimeMin = this.EndLifetimeMin;
            data.EndMsPerEmissionMin = this.EndMsPerEmissionMin;
            data.EndMsPerEmissionMax = this.EndMsPerEmissionMax;
            data.EndRotationDelta = this.EndRotationDelta;
            data.EndRotationVelocityMax = this.EndRotationVelocityMax;
            data.EndRotationVelocityMin = this.EndRotationVelocityMin;
            data.EndSizeMax = this.EndSizeMax;
            data.EndSizeMin = this.EndSizeMin;
            data.EndVelocityMax = this.EndVelocityMax;
            data.EndVelocityMin = this.EndVelocityMin;
            data.StartEndRotationVelocityRatio = this.StartEndRotationVelocityRatio;
            data.StartEndVelocityRatio = this.StartEndVelocityRatio;
            data.StartFinalColorMax = this.StartFinalColorMax;
            data.StartFinalColorMin = this.StartFinalColorMin;
            data.StartFinalScaleMin = this.StartFinalScaleMin;
            data.StartFinalScaleMax = this.StartFinalScaleMax;
            data.StartInitColorMax = this.StartInitColorMax;
            data.StartInitColorMin = this.StartInitColorMin;
            data.StartInitScaleMax = this.StartInitScaleMax;
            data.StartInitScaleMin = this.StartInitScaleMin;
            data.StartLifetimeMax = this.StartLifetimeMax;
            data.StartLifetimeMin = this.StartLifetimeMin;
            data.StartMsPerEmissionMin = this.StartMsPerEmissionMin;
            data.StartMsPerEmissionMax = this.StartMsPerEmissionMax;
            data.StartRotationDelta = this.StartRotationDelta;
            data.StartRotationVelocityMin = this.StartRotationVelocityMin;
            data.StartRotationVelocityMax = this.StartRotationVelocityMax;
            data.StartSizeMax = this.StartSizeMax;
            data.StartSizeMin = this.StartSizeMin;
            data.StartVelocityMax = this.StartVelocityMax;
            data.StartVelocityMin = this.StartVelocityMin;
        }

        /// <summary>
        /// Multiplies the alpha.
        /// </summary>
        /// <param name="multiplier">The multiplier.</param>
        public void MultiplyAlpha(float multiplier)
        {
            // Each alpha byte is multiplied as a float and cast back, which truncates: 255 * 0.5 =
            // 127.5 becomes 127. Keep the multiplier between 0 and 1, because the cast to byte
            // does not clamp a product above 255 or below 0. RGB channels are left unchanged.
            StartInitColorMin.A = (byte)(StartInitColorMin.A * multiplier);
            StartInitColorMax.A = (byte)(StartInitColorMax.A * multiplier);
            StartFinalColorMin.A = (byte)(StartFinalColorMin.A * multiplier);
            StartFinalColorMax.A = (byte)(StartFinalColorMax.A * multiplier);

            EndInitColorMin.A = (byte)(EndInitColorMin.A * multiplier);
            EndInitColorMax.A = (byte)(EndInitColorMax.A * multiplier);
            EndFinalColorMin.A = (byte)(EndFinalColorMin.A * multiplier);
            EndFinalColorMax.A = (byte)(EndFinalColorMax.A * multiplier);
        }

        /// <summary>
        /// Sets the alpha.
        /// </summary>
        /// <param name="alpha">The alpha.</param>
        public void SetAlpha(byte alpha)
        {
            // Overwrites the alpha of all eight colors with one value and leaves RGB alone; unlike
            // MultiplyAlpha, it discards the previous alpha entirely.
            StartInitColorMin.A = alpha;
            StartInitColorMax.A = alpha;
            StartFinalColorMin.A = alpha;
            StartFinalColorMax.A = alpha;

            EndInitColorMin.A = alpha;
            EndInitColorMax.A = alpha;
            EndFinalColorMin.A = alpha;
            EndFinalColorMax.A = alpha;
        }

        /// <summary>
        /// Changes the final scale to 0 so polytris are removed immediately, and optionally
        /// sets the alpha to a new value.
        /// </summary>
        /// <param name="alpha">The new alpha.</param>
        public void Shards(byte alpha = 255)
        {
            // Only the Final scale ranges of both sets change; the Init scale, size, velocity and
            // lifetime ranges keep their values.
            StartFinalScaleMin = 0;
            StartFinalScaleMax = 0;

            EndFinalScaleMin = 0;
            EndFinalScaleMax = 0;

            // Runs after the scale edit. With the default 255, every color becomes fully opaque,
            // replacing any alpha set earlier by MultiplyAlpha or SetAlpha.
            SetAlpha(alpha);
        }

        /// <summary>
        /// Scale all scale attributes.
        /// </summary>
        public void Scale(float scale)
        {
            // Multiplies the Init and Final scale ranges of both sets, while size, velocity and
            // lifetime stay as they are. For example, StartInitScaleMin 2 with scale 0.5 becomes
            // 1, and a scale of 0 collapses every scale range to 0.
            StartInitScaleMin *= scale;
            StartInitScaleMax *= scale;

            StartFinalScaleMin *= scale;
            StartFinalScaleMax *= scale;

            EndInitScaleMin *= scale;
            EndInitScaleMax *= scale;

            EndFinalScaleMin *= scale;
            EndFinalScaleMax *= scale;
        }

        /// <summary>
        /// Multiplies velocity by the multiplier.
        /// </summary>
        public void MultiplySpeed(float multiplier)
        {
            // Only the four velocity bounds change; the ratio fields, the rotation velocities and
            // the sizes are left as they are.
            StartVelocityMin *= multiplier;
            StartVelocityMax *= multiplier;

            EndVelocityMin *= multiplier;
            EndVelocityMax *= multiplier;
        }

        /// <summary>
        /// Multiplies the size while not affecting scale.
        /// </summary>
        public void MultiplySize(float multiplier)
        {
            // Touches only the size ranges; the Init and Final scale ranges are untouched, which
            // keeps size separate from Scale.
            StartSizeMin *= multiplier;
            StartSizeMax *= multiplier;
            EndSizeMin *= multiplier;
            EndSizeMax *= multiplier;
        }

        /// <summary>
        /// Applies one factor to the scale, velocity and size ranges of both sets. For example, 2
        /// turns StartSizeMax 3 into 6, StartVelocityMax 10 into 20 and StartInitScaleMax 1 into 2.
        /// The three calls touch separate fields, so their order does not change the result.
        /// Lifetimes, emission times, rotation and colors stay the same.
        /// </summary>
        public void ScaleAll(float scale)
        {
            Scale(scale);
            MultiplySpeed(scale);
            MultiplySize(scale);
        }

        /// <summary>
        /// Multiplies the emission times.
        /// </summary>
        /// <param name="m">The m.</param>
        public void MultiplyEmissionTimes(float m)
        {
            // Multiplies the emission ranges of both sets by m; for example, m = 2 turns a Start
            // range of 50..100 into 100..200, and m = 0 sets all four to 0.
            StartMsPerEmissionMin *= m;
            StartMsPerEmissionMax *= m;
            EndMsPerEmissionMin *= m;
            EndMsPerEmissionMax *= m;
        }

        /// <summary>
        /// Works on the End set only and scales the Init scale, Final scale, size and velocity
        /// ranges together, like ScaleAll limited to End. The Start set keeps its values, so
        /// afterwards the two sets differ even if they were equal before.
        /// </summary>
        public void SmartScaleEnd(float scale)
        {
            EndInitScaleMin *= scale;
            EndInitScaleMax *= scale;
            EndFinalScaleMin *= scale;
            EndFinalScaleMax *= scale;
            EndSizeMin *= scale;
            EndSizeMax *= scale;
            EndVelocityMin *= scale;
            EndVelocityMax *= scale;
        }

        /// <summary>
        /// Scales only the Init scale ranges of both sets. Calling ScaleInit and then ScaleFinal
        /// with the same factor gives the same result as Scale.
        /// </summary>
        public void ScaleInit(float scale)
        {
            StartInitScaleMin *= scale;
            StartInitScaleMax *= scale;
            EndInitScaleMin *= scale;
            EndInitScaleMax *= scale;
        }

        /// <summary>
        /// Scales only the Final scale ranges of both sets; the Init ranges are left as they are.
        /// </summary>
        public void ScaleFinal(float scale)
        {
            StartFinalScaleMin *= scale;
            StartFinalScaleMax *= scale;
            EndFinalScaleMin *= scale;
            EndFinalScaleMax *= scale;
        }

        /// <summary>
        /// Overwrites all 21 End fields with the Start values, discarding any End-only changes such
        /// as SmartScaleEnd. To keep such changes, call this method first and apply them
        /// afterwards.
        /// </summary>
        public void CopyEndDataFromStart()
        {
            EndSizeMin = StartSizeMin;
            EndSizeMax = StartSizeMax;

            EndVelocityMin = StartVelocityMin;
            EndVelocityMax = StartVelocityMax;

            EndEndVelocityRatio = StartEndVelocityRatio;

            EndRotationDelta = StartRotationDelta;

            EndRotationVelocityMin = StartRotationVelocityMin;
            EndRotationVelocityMax = StartRotationVelocityMax;

            EndEndRotationVelocityRatio = StartEndRotationVelocityRatio;

            EndLifetimeMin = StartLifetimeMin;
            EndLifetimeMax = StartLifetimeMax;

            EndInitScaleMin = StartInitScaleMin;
            EndInitScaleMax = StartInitScaleMax;

            EndFinalScaleMin = StartFinalScaleMin;
            EndFinalScaleMax = StartFinalScaleMax;

            EndInitColorMin = StartInitColorMin;
            EndInitColorMax = StartInitColorMax;

            EndFinalColorMin = StartFinalColorMin;
            EndFinalColorMax = StartFinalColorMax;

            EndMsPerEmissionMin = StartMsPerEmissionMin;
            EndMsPerEmissionMax = StartMsPerEmissionMax;
        }

        /// <summary>
        /// Builds ranges that are symmetric around zero: speed 3 gives -3..3 in both sets. Pass a
        /// non-negative speed, or Min ends up above Max. Both rotation ratio fields take endRatio,
        /// and RotationDelta is left as it is.
        /// </summary>
        public void SetRotationSpeed(float speed, float endRatio)
        {
            this.StartRotationVelocityMin = -speed;
            this.StartRotationVelocityMax = speed;
            this.EndRotationVelocityMin = -speed;
            this.EndRotationVelocityMax = speed;

            this.StartEndRotationVelocityRatio = endRatio;
            this.EndEndRotationVelocityRatio = endRatio;
        }
    }
}
