/*
 * Parameter sets for vertex streams. Each set has four per-emitter delegates giving width, jitter,
 * impulse and alpha factors, plus the thresholds that decide when a new vertex is created. A null
 * delegate becomes a constant 1. The static presets are built from the private wave and noise
 * helpers, which read ClientManager's elapsed game time and add the emitter's Seed to the phase.
 * Clone copies a set into a new instance and can apply a change to the copy; EngineSpeedFade is
 * made that way from Engine.
 */
using System;
using System.Linq;
using CydeTia.Gameplay;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Util.DataStructures;

namespace CydeTia.Graphics.ThreeDimensional.VertexStreams
{
    public class VStreamData
    {
        public ToFloatDelegate<VStreamEmitter> WidthLogic; //logic for the width to be varied
        public ToFloatDelegate<VStreamEmitter> JitterLogic; //logic for the jitter to be varied
        public ToFloatDelegate<VStreamEmitter> ImpulseLogic; //logic for the impulse to be varied
        public ToFloatDelegate<VStreamEmitter> AlphaLogic; //logic for the alpha to be varied

        /// <summary>
        /// Defaults to 10. Default and WaveScale keep that, CasterShot uses 5, and the other
        /// presets use 0.
        /// </summary>
        public float MinDistance;
        public float DistanceThreshold; //how different (distance) two positions have to be before the vstream will logically create a new vertex
        public float DotThreshold; //how different two directions have to be before the vstream will logically create a new vertex
        public float MinTime; //the minimum number of seconds that must have passed in order for a new vertex to be logically created
        public float TimeRatioThreshold; //how different the time since the target has last spawned a vertex to its birthtime have to be in order for new vertices to be logically created

        /// <summary>
        /// All factors are 1 and the constructor defaults apply: distance 1000, dot 0.995, time
        /// ratio 1, minimum time 0, minimum distance 10.
        /// </summary>
        public static VStreamData Default = new VStreamData();

        /// <summary>
        /// A dot threshold of 0.998 is a turn of about 3.6 degrees, and a minimum time of 1/30 s
        /// allows at most about 30 new vertices per second.
        /// </summary>
        public static VStreamData Engine = new VStreamData(null, null, null, null,
            distanceResolution: 30, dotResolution: 0.998f, timeRatioThreshold: 1f, minTime: 1f / 30f, minDistance: 0);

        public static VStreamData EngineDoubleWidth = new VStreamData(e => 2f, null, null, null,
            distanceResolution: 50, dotResolution: 0.996f, timeRatioThreshold: 1f, minTime: 1f / 30f, minDistance: 0);

        /// <summary>
        /// Jitter is a raw cosine at frequency 10, ranging from -1 to 1.
        /// </summary>
        public static VStreamData EngineDoubleWidthWaveJitter = new VStreamData(e => 2f, e => Wave(e, 10f), null, null,
            distanceResolution: 50, dotResolution: 0.996f, timeRatioThreshold: 1f, minTime: 1f / 30f, minDistance: 0);

        public static VStreamData RandJitter = new VStreamData(null, RandomJitter, null, null,
            distanceResolution: 30, dotResolution: 0.995f, timeRatioThreshold: 0.333f, minTime: 0, minDistance: 0);

        /// <summary>
        /// Width comes from MathUtil.RandFloat on every evaluation, and impulse from SmokeWave
        /// between 0.9 and 1.1.
        /// </summary>
        public static VStreamData Smoke = new VStreamData(e => MathUtil.RandFloat(0.5f, 1.1f, 0.75f), RandomJitter, e => SmokeWave(e, 0.9f, 1.1f, 15f), null,
            distanceResolution: 30, dotResolution: 0.995f, timeRatioThreshold: 0.333f, minTime: 0, minDistance: 0);

        /// <summary>
        /// Width runs from 0.666 to 1.5, jitter from -1 to 1, and impulse from 0.9 to 1.1, each
        /// through SmokeWave at its own frequency.
        /// </summary>
        public static VStreamData Fire = new VStreamData(e => SmokeWave(e, 0.666f, 1.5f, 20f), e => SmokeWave(e, -1, 1, 30f), e => SmokeWave(e, 0.9f, 1.1f, 25f), null,
            distanceResolution: 30, dotResolution: 0.995f, timeRatioThreshold: 0.333f, minTime: 0, minDistance: 0);

        public static VStreamData WaveJitter = new VStreamData(null, JitterWave, null, null,
            distanceResolution: 20, dotResolution: 0.995f, timeRatioThreshold: 0.333f, minTime: 0, minDistance: 0);

        /// <summary>
        /// The one-parameter Wave overload matches the delegate, so width swings between 0.5 and
        /// 1.5; every other setting keeps its default.
        /// </summary>
        public static VStreamData WaveScale = new VStreamData(Wave);
        public static VStreamData CasterShot = new VStreamData(
            distanceResolution: 1000, dotResolution: 0.998f, timeRatioThreshold: 1f, minTime: 0, minDistance: 5);

        /// <summary>
        /// Static initializers run in textual order, so Engine is built before this clone reads it.
        /// Alpha goes from 0 at rest to 1 at speed 10 and above.
        /// </summary>
        public static VStreamData EngineSpeedFade = Engine.Clone(m =>
            {
                m.AlphaLogic = e => SpeedLerp(e, 0, 1, 10f, 1);
            });

        public VStreamData(ToFloatDelegate<VStreamEmitter> widthLogic = null, ToFloatDelegate<VStreamEmitter> jitterLogic = null,
            ToFloatDelegate<VStreamEmitter> impulseLogic = null, ToFloatDelegate<VStreamEmitter> alphaLogic = null, float distanceResolution = 1000f,
            float dotResolution = 0.995f, float timeRatioThreshold = 1f, float minTime = 0, float minDistance = 10f)
        {
            // The constructor never leaves a delegate null.
            if (widthLogic == null)
                widthLogic = e => { return 1f; };
            if (jitterLogic == null)
                jitterLogic = e => { return 1f; };
            if (impulseLogic == null)
                impulseLogic = e => { return 1f; };
            if (alphaLogic == null)
                alphaLogic = e => { return 1f; };

            this.WidthLogic = widthLogic;
            this.JitterLogic = jitterLogic;
            this.ImpulseLogic = impulseLogic;
            this.AlphaLogic = alphaLogic;
            this.MinDistance = minDistance;
            this.DistanceThreshold = distanceResolution;
            this.DotThreshold = dotResolution;
            this.MinTime = minTime;
            this.TimeRatioThreshold = timeRatioThreshold;
        }

        public void CopyTo(VStreamData data)
        {
            // Delegate references are copied, so the copy shares the same logic objects.
            data.WidthLogic = WidthLogic;
            data.JitterLogic = JitterLogic;
            data.ImpulseLogic = ImpulseLogic;
            data.AlphaLogic = AlphaLogic;
            data.MinDistance = MinDistance;
            data.DistanceThreshold = DistanceThreshold;
            data.DotThreshold = DotThreshold;
            data.MinTime = MinTime;
            data.TimeRatioThreshold = TimeRatioThreshold;
        }

        //functions used to vary the above fields
        private static float Constant(VStreamEmitter e)
        {
            return 1f;
        }

        private static float Wave(VStreamEmitter e)
        {
            // The cosine is mapped to 0..1 and then to 0.5..1.5: a cosine of 1 gives 1.5, and -1
            // gives 0.5.
            return MathHelper.Lerp(0.5f, 1.5f, (float)((Math.Cos(ClientManager.TotalElapsedGameTimeSeconds * 60f + e.Seed) + 1) * 0.5f));
        }

        private static float JitterWave(VStreamEmitter e)
        {
            return (float)Math.Cos(ClientManager.TotalElapsedGameTimeSeconds * 30f + e.Seed);
        }

        private static float Wave(VStreamEmitter e, float freq)
        {
            // Returns the raw cosine in -1..1, not rescaled like the one-parameter overload.
            return (float)Math.Cos(ClientManager.TotalElapsedGameTimeSeconds * freq + e.Seed);
        }

        private static float SmokeWave(VStreamEmitter e, float min, float max, float freq)
        {
            // Three 0..1 waves at frequency multiples 1, -0.7123 and 0.6373 are multiplied,
            // square-rooted and lerped. Example: factors 1, 0.5 and 0.5 give 0.25, whose root 0.5
            // yields 1.0 for the range 0.9..1.1; the root lifts small products toward the middle.
            return MathHelper.Lerp(min, max, (float)Math.Pow(((float)(Math.Cos(ClientManager.TotalElapsedGameTimeSeconds * freq + e.Seed) + 1) * 0.5f
                * ((float)(Math.Sin(ClientManager.TotalElapsedGameTimeSeconds * freq * -0.7123f + e.Seed) + 1) * 0.5f)
                * ((float)(Math.Cos(ClientManager.TotalElapsedGameTimeSeconds * freq * 0.6373f + e.Seed) + 1) * 0.5f)), 0.5f));
        }

        private static float RandomJitter(VStreamEmitter e)
        {
            // Maps the shared Rand's NextFloat onto -1..1 afresh on every call, with no use of the
            // seed.
            return MathHelper.Lerp(-1, 1, ClientManager.Rand.NextFloat());
        }

        private static float SpeedLerp(VStreamEmitter e, float min, float max, float speed, float pow)
        {
            // Speed is divided by the given speed, capped at 1 and raised to pow. For
            // EngineSpeedFade, speed 5 gives alpha 0.5, and speed 20 gives 1.
            return MathHelper.Lerp(min, max, (float)Math.Pow(Math.Min(1f, e.Target.GetVelocity2D().Length() / speed), pow));
        }

        public VStreamData Clone(InstanceMethod<VStreamData> m = null)
        {
            // Fields are filled with defaults and then overwritten by CopyTo. The change m runs
            // only on the copy, so the source preset stays as it was.
            var res = new VStreamData();
            CopyTo(res);
            if (m != null)
                m(res);
            return res;
        }
    }

}
