using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    /// <summary>
    /// Contains data to be used to spawn a Burst Emitter
    /// </summary>
    public class BurstData
    {
        #region Fields

        // Burst Params
        public BurstType Type;
        /// <summary>
        /// Each Min/Max pair is a range for a value that is picked per burst or per particle;
        /// InsureValidValues repairs some of the inverted pairs.
        /// </summary>
        public int AmountMin;
        public int AmountMax;
        public float InnerRadiusMin;
        public float InnerRadiusMax;
        /// <summary>
        /// The outer radius is used as the upper bound for both inner radius values.
        /// </summary>
        public float OuterRadiusMin; // for Cylinder, Circle, and Cone
        public float OuterRadiusMax;
        public float SpeedMin;
        public float SpeedMax;
        public float YSpeedMin;
        public float YSpeedMax;
        public float InertiaMultiplier;
        public float BurstRotationMin;
        public float BurstRotationMax;
        public int NumSidesMin;
        public int NumSidesMax;
        public BurstDistribution BurstDistribution;
        public int NumThicknessLerpsMin;
        public int NumThicknessLerpsMax;
        public float LerpPowerMin;
        public float LerpPowerMax;

        // Individual Particle Params
        public AnimationData2D Animation;
        public BlendType BlendType;
        public float EndVelocityRatio;
        public float RotationDelta;
        public float RotationVelocityMin;
        public float RotationVelocityMax;
        public float EndRotationVelocityRatio;
        public float LifetimeMin;
        public float LifetimeMax;
        public float InitScaleMin;
        public float InitScaleMax;
        public float FinalScaleMin;
        public float FinalScaleMax;
        public Color InitColorMin;
        public Color InitColorMax;
        public Color FinalColorMin;
        public Color FinalColorMax;
        public float FadeInPowerMin;
        public float FadeInPowerMax;
        /// <summary>
        /// Set from BurstDataManager.BurstID at construction, so IDs follow creation order and a
        /// ushort wraps after 65536 definitions.
        /// </summary>
        public ushort ID;

        #endregion

        /// <summary>
        /// A container for parameters of an emitter
        /// </summary>
        /// <param name="amountMin">The minimum number of particles that are invoked by an emitter. Must be greater than 0</param>
        /// <param name="amountMax">The maximum number of particles that are invoked by an emitter. Resulting amount is determined by distribution</param>
        /// <param name="innerRadiusMin">The minimum radius of arc for the burst</param>
        /// <param name="innerRadiusMax">The maximum radius of arc for the burst</param>
        /// <param name="outerRadiusMin">The minimum radius of arc for the burst, for hollow bursts</param>
        /// <param name="outerRadiusMax">The maximum radius of arc for the burst, for hollow bursts</param>
        /// <param name="lifetimeMin">The minimum lifetime of a particle in seconds</param>
        /// <param name="lifetimeMax">The maximum lifetime of a particle in seconds</param>
        /// <param name="speedMin">The minimum speed of a particle. Distribution is uniform</param>
        /// <param name="speedMax">The maximum speed of a particle. Distribution is uniform</param>
        /// <param name="endSpeedRatio">The ratio of the endspeed to the start speed</param>
        /// <param name="inertiaMultiplier">The ratio of emitter's velocity to apply to the spawned particles</param>
        /// <param name="initScaleMin">The minimum value of the Initial Scale, which will linearly blend between the two</param>
        /// <param name="initScaleMax">The maximum value of the Initial Scale, which will linearly blend between the two</param>
        /// <param name="finalScaleMin">The minimum value of the ending scale, which will linearly blend between the two</param>
        /// <param name="finalScaleMax">The maximum value of the ending scale, which will linearly blend between the two</param>
        /// <param name="rotationDelta">The angle to rotate the burst about it's origin, in radians. </param>
        /// <param name="rotationVelocityMin">The minimum angle rotation speed, in radians per second</param>
        /// <param name="rotationVelocityMax">The maximum angle rotation speed, in radians per second. Rotation speed is uniformly distributed between the minimum and maximum values</param>
        /// <param name="endRotationVelocityRatio">The ratio of the ending rotation velocity to the start rotation velocity</param>
        /// <param name="burstRotationMin">The minimum starting rotation of the burst icosahedron. </param>
        /// <param name="burstRotationMax">The maximum starting rotation of the burst icosahedron. </param>
        /// <param name="numSidesMin">The number of sides in a polygonal shape</param>
        /// <param name="numThicknessLerpsMin">The number of vertices on the ends of a beam or cylinder. Two divisions means a hollow beam (four points defining the intersection), three divisions means a triangular tube, etc</param>
        /// <param name="numThicknessLerpsMax">The max number of vertices on the ends of a beam or cylinder</param>
        /// <param name="lerpPowerMin">The ratio of thickness lerping in an intersection shape. A ratio less than 1 means particles are more concentrated where lines or arcs connect</param>
        /// <param name="lerpPowerMax">The ratio of thickness lerping in an intersection shape. A ratio less than 1 means particles are more concentrated where lines or arcs connect</param>
        /// <param name="ySpeedMin">The Y component of every particle's velocity</param>
        /// <param name="ySpeedMax">The Y component of every particle's velocity</param>
        /// <param name="fadeInPowerMin">Controls the rate at which a particle fades at the start of its lifetime. Tweaking the bending ratio allows you to change when the rate of change occurs during the fade</param>
        /// <param name="fadeInPowerMax">Controls the rate at which a particle fades at the start of its lifetime. Tweaking the bending ratio allows you to change when the rate of change occurs during the fade</param>
        /// <param name="iCMinR">The red component of the initial color</param>
        /// <param name="iCMinG">The green component of the initial color</param>
        /// <param name="iCMinB">The blue component of the initial color</param>
        /// <param name="iCMinA">The alpha component of the initial color. If alpha is different from the final color's alpha, the particle will fade. The particle's alpha is only modifed by this fading and not its initial color</param>
        /// <param name="iCMaxR">The red component of the initial color</param>
        /// <param name="iCMaxG">The green component of the initial color</param>
        /// <param name="iCMaxB">The blue component of the initial color</param>
        /// <param name="iCMaxA">The alpha component of the initial color. If alpha is different from the final color's alpha, the particle will fade. The particle's alpha is only modifed by this fading and not its initial color</param>
        /// <param name="fCMinR">The red component of the final color</param>
        /// <param name="fCMinG">The green component of the final color</param>
        /// <param name="fCMinB">The blue component of the final color</param>
        /// <param name="fCMinA">The alpha component of the final color. If alpha is different from the starting color's alpha, the particle will fade. Only the particle's alpha is modified by this fading, not its color</param>
        /// <param name="fCMaxR">The red component of the final color</param>
        /// <param name="fCMaxG">The green component of the final color</param>
        /// <param name="fCMaxB">The blue component of the final color</param>
        /// <param name="fCMaxA">The alpha component of the final color. If alpha is different from the starting color's alpha, the particle will fade. Only the particle's alpha is modified by this fading, not its color</param>
        public BurstData(BurstType type,
            AnimationData2D animation, BlendType blendType, BurstDistribution distribution,
            int amountMin, int amountMax,
            float innerRadiusMin = 0f, float innerRadiusMax = 0f, float outerRadiusMin = 1f, float outerRadiusMax = 1f,
            float lifetimeMin = 1f, float lifetimeMax = 1.25f,
            float speedMin = 0f, float speedMax = 1f, float endSpeedRatio = 1f, float inertiaMultiplier = 1f,
            float initScaleMin = .25f, float initScaleMax = .375f, float finalScaleMin = .35f, float finalScaleMax = .55f,
            float rotationDelta = (float)MathHelper.Pi, float rotationVelocityMin = -3f, float rotationVelocityMax = 3f, float endRotationVelocityRatio = .25f, float burstRotationMin = 0f, float burstRotationMax = 0f,
            int numSidesMin = 3, int numSidesMax = 3, int numThicknessLerpsMin = 3, int numThicknessLerpsMax = 3, float lerpPowerMin = 1f, float lerpPowerMax = 1f, float ySpeedMin = 0f, float ySpeedMax = 0f,
            float fadeInPowerMin = .1f, float fadeInPowerMax = .2f,
            byte iCMinR = 255, byte iCMinG = 255, byte iCMinB = 255, byte iCMinA = 200, byte iCMaxR = 255, byte iCMaxG = 255, byte iCMaxB = 255, byte iCMaxA = 255,
            byte fCMinR = 255, byte fCMinG = 255, byte fCMinB = 255, byte fCMinA = 0, byte fCMaxR = 255, byte fCMaxG = 255, byte fCMaxB = 255, byte fCMaxA = 0)
        {
            // Setup fields

            Type = type;

            // Amounts are not checked here, so an AmountMax below AmountMin is stored as it is.
            AmountMin = amountMin;
            AmountMax = amountMax;

            InnerRadiusMin = innerRadiusMin;
            InnerRadiusMax = innerRadiusMax;
            OuterRadiusMin = outerRadiusMin;
            OuterRadiusMax = outerRadiusMax;

            SpeedMin = speedMin;
            SpeedMax = speedMax;
            YSpeedMin = ySpeedMin;
            YSpeedMax = ySpeedMax;
            InertiaMultiplier = inertiaMultiplier;

            BurstRotationMin = burstRotationMin;
            BurstRotationMax = burstRotationMax;

            NumSidesMin = numSidesMin;
            NumSidesMax = numSidesMax;

            BurstDistribution = distribution;

            NumThicknessLerpsMin = numThicknessLerpsMin;
            NumThicknessLerpsMax = numThicknessLerpsMax;
            LerpPowerMin = lerpPowerMin;
            LerpPowerMax = lerpPowerMax;

            Animation = animation;
            BlendType = blendType;

            EndVelocityRatio = endSpeedRatio;

            RotationDelta = rotationDelta;

            RotationVelocityMin = rotationVelocityMin;
            RotationVelocityMax = rotationVelocityMax;
            EndRotationVelocityRatio = endRotationVelocityRatio;

            LifetimeMin = lifetimeMin;
            LifetimeMax = lifetimeMax;

            InitScaleMin = initScaleMin;
            InitScaleMax = initScaleMax;
            FinalScaleMin = finalScaleMin;
            FinalScaleMax = finalScaleMax;

            // Each Min/Max color pair is built from its own byte components. By default the
            // initial alpha ranges from 200 to 255 and the final alpha is 0, so particles fade out
            // while staying white.
            InitColorMin = new Color(iCMinR, iCMinG, iCMinB, iCMinA);
            InitColorMax = new Color(iCMaxR, iCMaxG, iCMaxB, iCMaxA);
            FinalColorMin = new Color(fCMinR, fCMinG, fCMinB, fCMinA);
            FinalColorMax = new Color(fCMaxR, fCMaxG, fCMaxB, fCMaxA);

            FadeInPowerMin = fadeInPowerMin;
            FadeInPowerMax = fadeInPowerMax;

            // Debug insurance if Max < Min somehow
            InsureValidValues();

            // Set Unique ID
            ID = BurstDataManager.BurstID;

            // Add data to bursts list
            BurstDataManager.Bursts.Add(this);

            // The ID is assigned and the burst registered before the counter goes up, so the ID of
            // each new burst equals its position in Bursts, provided nothing else changes the
            // counter or the list.
            BurstDataManager.BurstID++;
        }

        /// <summary>
        /// A number of checks to insure the definition of the burst is valid.
        /// </summary>
        private void InsureValidValues()
        {
            // Values cannot overlap due to how minimums and maximums are defined
            if (InnerRadiusMax < InnerRadiusMin) InnerRadiusMax = InnerRadiusMin;
            // The order matters: each max is raised to its min first, and then the inner values
            // are capped at OuterRadiusMin. With inner 0 to 2 and outer 1 to 3, the inner range
            // becomes 0 to 1.
            if (OuterRadiusMax < OuterRadiusMin) OuterRadiusMax = OuterRadiusMin;
            if (InnerRadiusMax > OuterRadiusMin) InnerRadiusMax = OuterRadiusMin;
            // This runs after InnerRadiusMax is capped, so both inner values end up at or below
            // OuterRadiusMin.
            if (InnerRadiusMin > OuterRadiusMin) InnerRadiusMin = OuterRadiusMin;

            // Insure a valid number of sides for polygonal bursts
            if (NumSidesMin < 0) NumSidesMin = 0;
            // A negative side count becomes 0 first, and then the max is raised to the min.
            if (NumSidesMax < NumSidesMin) NumSidesMax = NumSidesMin;

            // Insure valid number of thickness lerps for 3DShapedBeam
            if (Type != BurstType.Line && Type != BurstType.Cylinder)
            {
                // The minimum of 2 applies to every type except Line and Cylinder; those two keep
                // the thickness lerp counts exactly as they were given.
                if (NumThicknessLerpsMin < 2) NumThicknessLerpsMin = 2;
                if (NumThicknessLerpsMax < NumThicknessLerpsMin) NumThicknessLerpsMax = NumThicknessLerpsMin;
            }
        }
    }
}
