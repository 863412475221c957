/*
 * Holds the settings for one cone effect: a noise type name and blend mode, starting frequency and
 * amplitude, further noise terms (amplitude, octaves, lacunarity, gain), a threshold power, high
 * and low tint colours, and noise scale, offset, radius multiplier and shift and vertical speeds.
 * The constructor copies each argument into the public field of the same meaning. The fields stay
 * writable afterward, so any holder can change them.
 */
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Graphics.ThreeDimensional.ConeSystem.Data
{
    public class ConeData
    {
        public string NoiseType;
        public BlendType BlendType;

        public float InitialFrequency;
        public float InitialAmplitude;

        public float Amplitude;
        /// <summary>
        /// Octaves is a float rather than an integer, so fractional counts can be stored.
        /// </summary>
        public float Octaves;
        public float Lacunarity;
        public float Gain;
        public float ThresholdPower;
        public Vector4 HighTint;
        public Vector4 LowTint;

        public Vector3 NoiseScale;
        public Vector3 NoiseOffset;
        public float InitNoiseRadiusMultiplier;
        public float NoiseShiftSpeed;
        public float NoiseYSpeed;
        

        /// <summary>
        /// Many parameters are adjacent floats or Vector3 values, so swapping two of them still
        /// compiles; the hightTint argument is stored in HighTint.
        /// </summary>
        public ConeData(string noiseType, BlendType blend, float initialFrequency, float initialAmplitude, float amplitude, float octaves, float lacunarity, float gain, float thresholdPower, Vector4 hightTint, Vector4 lowTint, Vector3 noiseScale, Vector3 noiseOffset, float initNoiseRadiusMultiplier, float noiseShiftSpeed, float noiseYSpeed)
        {
            this.NoiseType = noiseType;
            this.BlendType = blend;

            this.InitialFrequency = initialFrequency;
            this.InitialAmplitude = initialAmplitude;

            this.Amplitude = amplitude;
            this.Octaves = octaves;
            this.Lacunarity = lacunarity;
            this.Gain = gain;
            this.ThresholdPower = thresholdPower;
            this.HighTint = hightTint;
            this.LowTint = lowTint;

            this.NoiseScale = noiseScale;
            this.NoiseOffset = noiseOffset;
            this.InitNoiseRadiusMultiplier = initNoiseRadiusMultiplier;
            this.NoiseShiftSpeed = noiseShiftSpeed;
            this.NoiseYSpeed = noiseYSpeed;

        }
    }
}
