/*
 * Spawns particles into ParticleBatch every frame in one of six patterns chosen by Type: a
 * directed stream, a spray ahead of a horizontally moving emitter, a flat ring, an arc, a sphere
 * shell, or paired traffic sprites. Update dispatches to one private routine per pattern. Each
 * routine (Friction only while Inertia is non-zero) adds the frame's elapsed milliseconds to
 * TimeSinceLastEmission, draws one interval between MsPerEmissionMin and MsPerEmissionMax, emits
 * one particle per whole interval and keeps the remainder for the next call. Every particle is
 * assembled in the shared ParticleCreator.VertexData and passed by reference to
 * ParticleBatch.AddParticle, with all randomness drawn from ParticleCreator.Rand.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump
{
    /// <summary>
    /// Configuration plus per-frame state for one emitter. Min/Max pairs are sampled with
    /// MathHelper.Lerp and a fresh random factor for each particle, and the Multiplier fields scale
    /// the sampled values afterwards.
    /// </summary>
    public class Emitter
    {
        /// <summary>
        /// Selects which private update routine Update runs; a value not handled in the switch
        /// emits nothing.
        /// </summary>
        public EmitterType Type;
        public Vector3 Position;
        /// <summary>
        /// Motion of the emitter per frame; the routines add Inertia times
        /// ClientManager.TimeSmoothMultiplier and ParticleBatch.PredictFrames to spawn positions,
        /// so particles appear where the emitter is predicted to be.
        /// </summary>
        public Vector3 Inertia;
        public Vector3 Direction;
        /// <summary>
        /// Direction from the previous Update; UpdatePipe compares it with Direction to bend
        /// particle velocities when the emitter turns.
        /// </summary>
        public Vector3 LastDirection;
        /// <summary>
        /// Written only by UpdateFriction: first the horizontal unit vector of Inertia, then that
        /// vector scaled by Radius.
        /// </summary>
        public Vector3 InertiaDirection;

        /// <summary>
        /// Half-width in radians of the spread used by UpdateArc and UpdateFriction; an angle in
        /// [-ConeAngle, ConeAngle] rotates spawn points about the Y axis.
        /// </summary>
        public float ConeAngle;
        /// <summary>
        /// In UpdateArc the exponent applied to the random spread factor; in UpdateTraffic a factor
        /// on the vertical offset, so values below 1 flatten the spawn volume.
        /// </summary>
        public float ConePower;
        /// <summary>
        /// Distance along Direction from Position to the spawn centre in the ring, arc and sphere
        /// routines; UpdateTraffic instead uses it as the distance a particle travels.
        /// </summary>
        public float OffsetLength;
        /// <summary>
        /// SizeMin and SizeMax give the ring, sphere or arc radius around the spawn centre,
        /// multiplied by SizeMultiplier.
        /// </summary>
        public float SizeMin;
        public float SizeMax;
        /// <summary>
        /// Used only by UpdateFriction and UpdateTraffic; it sets the spray distance and the spawn
        /// sphere radius respectively.
        /// </summary>
        public float Radius;
        public float SizeMultiplier;

        /// <summary>
        /// Milliseconds between emissions; one value in this range is drawn per frame and shared by
        /// every particle emitted in that frame.
        /// </summary>
        public float MsPerEmissionMin;
        public float MsPerEmissionMax;

        public float VelocityMin;
        public float VelocityMax;
        public float VelocityMultiplier;
        /// <summary>
        /// Passed unchanged to each particle's vertex data; UpdateTraffic overrides it with 1.
        /// </summary>
        public float EndVelocityRatio;

        /// <summary>
        /// Each particle's starting rotation is drawn from [-RotationDelta, RotationDelta];
        /// UpdateTraffic uses RotationDelta itself as a fixed rotation.
        /// </summary>
        public float RotationDelta;
        public float RotationVelocityMin;
        public float RotationVelocityMax;
        public float RotationVelocityMultiplier;
        public float EndRotationVelocityRatio;

        public float LifetimeMin;
        public float LifetimeMax;
        public float LifetimeMultiplier;

        public float InitScaleMin;
        public float InitScaleMax;
        public float FinalScaleMin;
        public float FinalScaleMax;
        public float ScaleMultiplier;

        /// <summary>
        /// A start and end tint are sampled once per frame from these ranges and combined with
        /// ColorMultiplier through DrawUtil.MultiplyColors, so all particles of one frame share
        /// their tints.
        /// </summary>
        public Color InitColorMin;
        public Color InitColorMax;
        public Color FinalColorMin;
        public Color FinalColorMax;
        public Color ColorMultiplier;

        public float FadeInPower;

        /// <summary>
        /// Sprite animation for each particle; UpdateTraffic picks a random frame from it and pairs
        /// it with the same frame index of SecondAnimation.
        /// </summary>
        public AnimationData2D Animation;
        public AnimationData2D SecondAnimation;
        public BlendType BlendType;

        /// <summary>
        /// Milliseconds accumulated and not yet spent on emissions; every emitted particle
        /// subtracts one interval, so a long frame produces a burst and a short one may produce
        /// nothing.
        /// </summary>
        public float TimeSinceLastEmission;

        /// <summary>
        /// Update emits only when this is 1; any other value just records LastDirection. The
        /// constructors leave it at 0, and only CopyToLite sets it to 1 on the target.
        /// </summary>
        public int IsActive;

        /// <summary>
        /// Leaves every field at its default, including every multiplier at 0 and ColorMultiplier
        /// as transparent black, so the fields must be filled before emitting anything useful.
        /// </summary>
        public Emitter() { }

        /// <summary>
        /// Velocity, rotation, lifetime, scale and colour multipliers start at neutral values.
        /// Radius is not set here and stays at 0.
        /// </summary>
        public Emitter(
            float sizeMin,
            float sizeMax,
            float velocityMin,
            float velocityMax,
            float endVelocityRatio,
            float rotationDelta,
            float rotationVelocityMin,
            float rotationVelocityMax,
            float endRotationVelocityRatio,
            float lifetimeMin,
            float lifetimeMax,
            float initScaleMin,
            float initScaleMax,
            float finalScaleMin,
            float finalScaleMax,
            Color initColorMin,
            Color initColorMax,
            Color finalColorMin,
            Color finalColorMax,
            float msPerEmissionMin,
            float msPerEmissionMax,
            EmitterType type,
            float coneAngle,
            float conePower,
            float offsetLength,
            AnimationData2D animation,
            BlendType blendType,
            float fadeInPower)
        {
            Type = type;
            ConeAngle = coneAngle;
            ConePower = conePower;
            OffsetLength = offsetLength;

            SizeMin = sizeMin;
            SizeMax = sizeMax;
            // SizeMultiplier is reset to 1 here as well. IsActive is not set, so the new emitter
            // stays inactive until a caller sets it.
            SizeMultiplier = 1;

            MsPerEmissionMin = msPerEmissionMin;
            MsPerEmissionMax = msPerEmissionMax;

            VelocityMin = velocityMin;
            VelocityMax = velocityMax;
            VelocityMultiplier = 1;
            EndVelocityRatio = endVelocityRatio;
            
            RotationDelta = rotationDelta;
            RotationVelocityMin = rotationVelocityMin;
            RotationVelocityMax = rotationVelocityMax;
            RotationVelocityMultiplier = 1;
            EndRotationVelocityRatio = endRotationVelocityRatio;

            LifetimeMin = lifetimeMin;
            LifetimeMax = lifetimeMax;
            LifetimeMultiplier = 1;

            InitScaleMin = initScaleMin;
            InitScaleMax = initScaleMax;
            FinalScaleMin = finalScaleMin;
            FinalScaleMax = finalScaleMax;
            ScaleMultiplier = 1;

            InitColorMin = initColorMin;
            InitColorMax = initColorMax;
            FinalColorMin = finalColorMin;
            FinalColorMax = finalColorMax;
            ColorMultiplier = Color.White;

            Animation = animation;
            BlendType = blendType;

            FadeInPower = fadeInPower;
            
            // Starting with no accumulated time means the first emission waits for at least one
            // full interval.
            TimeSinceLastEmission = 0;
        }

        /// <summary>
        /// Sets only the pattern, sprite and multipliers; the Min/Max ranges, emission interval and
        /// colours stay at their defaults until set, for example through SetScale, SetLifetime and
        /// SetSpeed. The default coneAngle of TwoPi allows a full turn of spread.
        /// </summary>
        public Emitter(EmitterType type, AnimationData2D animation, BlendType blendType,
            float coneAngle = MathHelper.TwoPi, float conePower = 1, float offsetLength = 0,
            float sizeMultiplier = 1, float velocityMultiplier = 1, float rotationVelocityMultiplier = 1,
            float scaleMultiplier = 1, float lifetimeMultiplier = 1, float fadeInPower = .25f)
        {
            Type = type;
            ConeAngle = coneAngle;
            ConePower = conePower;
            OffsetLength = offsetLength;
            Animation = animation;
            BlendType = blendType;
            SizeMultiplier = sizeMultiplier;
            VelocityMultiplier = velocityMultiplier;
            RotationVelocityMultiplier = rotationVelocityMultiplier;
            ScaleMultiplier = scaleMultiplier;
            LifetimeMultiplier = lifetimeMultiplier;
            ColorMultiplier = Color.White;
            FadeInPower = fadeInPower;
        }

        /// <summary>
        /// Full-field constructor used by Clone so that Radius and every multiplier, which the
        /// public constructors do not all take, are copied as well.
        /// </summary>
        private Emitter(
            float sizeMin,
            float sizeMax,
            float radius,
            float velocityMin,
            float velocityMax,
            float endVelocityRatio,
            float rotationDelta,
            float rotationVelocityMin,
            float rotationVelocityMax,
            float endRotationVelocityRatio,
            float lifetimeMin,
            float lifetimeMax,
            float initScaleMin,
            float initScaleMax,
            float finalScaleMin,
            float finalScaleMax,
            Color initColorMin,
            Color initColorMax,
            Color finalColorMin,
            Color finalColorMax,
            float msPerEmissionMin,
            float msPerEmissionMax,
            EmitterType type,
            float coneAngle,
            float conePower,
            float offsetLength,
            AnimationData2D animation,
            BlendType blendType,
            float sizeMultiplier,
            float velocityMultiplier,
            float rotationVelocityMultiplier,
            float lifetimeMultiplier,
            float scaleMultiplier,
            Color colorMultiplier,
            float fadeInPower)
        {
            Type = type;
            ConeAngle = coneAngle;
            ConePower = conePower;
            OffsetLength = offsetLength;
            
            SizeMin = sizeMin;
            SizeMax = sizeMax;
            Radius = radius;
            SizeMultiplier = sizeMultiplier;

            MsPerEmissionMin = msPerEmissionMin;
            MsPerEmissionMax = msPerEmissionMax;

            VelocityMin = velocityMin;
            VelocityMax = velocityMax;
            VelocityMultiplier = velocityMultiplier;
            EndVelocityRatio = endVelocityRatio;

            RotationDelta = rotationDelta;
            RotationVelocityMin = rotationVelocityMin;
            RotationVelocityMax = rotationVelocityMax;
            RotationVelocityMultiplier = rotationVelocityMultiplier;
            EndRotationVelocityRatio = endRotationVelocityRatio;

            LifetimeMin = lifetimeMin;
            LifetimeMax = lifetimeMax;
            LifetimeMultiplier = lifetimeMultiplier;

            InitScaleMin = initScaleMin;
            InitScaleMax = initScaleMax;
            FinalScaleMin = finalScaleMin;
            FinalScaleMax = finalScaleMax;
            ScaleMultiplier = scaleMultiplier;

            InitColorMin = initColorMin;
            InitColorMax = initColorMax;
            FinalColorMin = finalColorMin;
            FinalColorMax = finalColorMax;
            ColorMultiplier = colorMultiplier;

            Animation = animation;
            BlendType = blendType;

            FadeInPower = fadeInPower;

            TimeSinceLastEmission = 0;
        }

        /// <summary>
        /// Call once per frame. LastDirection is copied after the dispatch, even when inactive, so
        /// the next UpdatePipe call compares against this frame's Direction.
        /// </summary>
        public void Update()
        {
            // Exactly 1 counts as active; other values skip all emission, and the emission timer
            // does not advance while inactive.
            if (IsActive == 1)
            {
                switch (Type)
                {
                    case EmitterType.Pipe:
                        UpdatePipe();
                        break;
                    case EmitterType.Friction:
                        UpdateFriction();
                        break;
                    case EmitterType.Circle:
                        UpdateCircle();
                        break;
                    case EmitterType.Arc:
                        UpdateArc();
                        break;
                    case EmitterType.Sphere:
                        UpdateSphere();
                        break;
                    case EmitterType.Traffic:
                        UpdateTraffic();
                        break;
                }
            }
            LastDirection = Direction;
        }

        /// <summary>
        /// Emits a stream along Direction. Particles from one frame are spread backwards along
        /// Inertia so a fast emitter leaves a continuous trail instead of clumps.
        /// </summary>
        private void UpdatePipe()
        {
            TimeSinceLastEmission += ClientManager.ElapsedGameTimeMilliseconds;
            // The interval is clamped to at least MathUtil.Epsilon because it is used as a divisor
            // on the next line.
            float msPerEmission = Math.Max(
                MathUtil.Epsilon,
                MathHelper.Lerp(
                    MsPerEmissionMin,
                    MsPerEmissionMax,
                    (float)ParticleCreator.Rand.NextDouble()));
            // count is the number of whole intervals accumulated, e.g. 35 ms at 10 ms per emission
            // gives 3, leaving 5 ms after the loop. countHolder counts down while count stays
            // fixed for the spacing maths.
            int count = (int)(TimeSinceLastEmission / msPerEmission), countHolder = count;
            // With count 0 the loop below never runs, so the resulting infinite value is never
            // used.
            float frameDelta = 1f / count;
            Vector3 direction = Vector3.Zero;
            // Dot product of Direction and LastDirection; above 0.5 the two point broadly the same
            // way and their difference is used to bend velocities. A sharper change leaves
            // direction at zero so no bend is applied.
            if (Direction.X * LastDirection.X + Direction.Y * LastDirection.Y + Direction.Z * LastDirection.Z > .5f)
            {
                direction = Direction - LastDirection;
            }
            // Both tints are drawn once, so every particle of this frame shares them.
            ParticleCreator.VertexData.InitTint = DrawUtil.MultiplyColors(
                Color.Lerp(InitColorMin, InitColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
            ParticleCreator.VertexData.FinalTint = DrawUtil.MultiplyColors(
                Color.Lerp(FinalColorMin, FinalColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
            // This moves the stored Position, not a local copy, so the offset is applied again on
            // every call unless the caller resets Position each frame.
            Position += Direction * OffsetLength;
            while (countHolder > 0)
            {
                // Runs from 1 for the first particle down to 1/count for the last; with count 4
                // the values are 1, 0.75, 0.5 and 0.25 before scaling by PredictFrames.
                float sign = 1 - frameDelta * (count - countHolder);
                sign *= ParticleBatch.PredictFrames;
                // Particles with a larger sign are placed further along Inertia, spacing this
                // frame's particles over the distance moved.
                ParticleCreator.VertexData.InitPosition =
                    Position + Inertia * sign * ClientManager.TimeSmoothMultiplier;
                ParticleCreator.VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                // Speed is sampled per particle and aimed along Direction minus a share of the
                // turn, so earlier particles in the batch lean more towards the previous heading.
                ParticleCreator.VertexData.InitVelocity =
                    MathHelper.Lerp(VelocityMin, VelocityMax, (float)ParticleCreator.Rand.NextDouble())
                    * VelocityMultiplier * (Direction - (direction * (sign)));
                ParticleCreator.VertexData.EndVelocityRatio = EndVelocityRatio;
                ParticleCreator.VertexData.InitRotation =
                    MathHelper.Lerp(-RotationDelta, RotationDelta, (float)ParticleCreator.Rand.NextDouble());
                ParticleCreator.VertexData.RotateVelocity =
                    MathHelper.Lerp(RotationVelocityMin, RotationVelocityMax, (float)ParticleCreator.Rand.NextDouble()) *
                    RotationVelocityMultiplier;
                ParticleCreator.VertexData.EndRotationVelocityRatio = EndRotationVelocityRatio;
                ParticleCreator.VertexData.Lifetime =
                    MathHelper.Lerp(LifetimeMin, LifetimeMax, (float)ParticleCreator.Rand.NextDouble())
                    * LifetimeMultiplier;
                ParticleCreator.VertexData.InitScale =
                    MathHelper.Lerp(InitScaleMin, InitScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                ParticleCreator.VertexData.FinalScale =
                    MathHelper.Lerp(FinalScaleMin, FinalScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                ParticleCreator.VertexData.FadeInPower = FadeInPower;
                ParticleBatch.AddParticle(Animation, ref ParticleCreator.VertexData, BlendType);
                countHolder--;
                // Each emitted particle spends one interval; the remainder below one interval
                // stays for the next frame.
                TimeSinceLastEmission -= msPerEmission;
            }
            // Overwritten again by Update straight after this call returns.
            LastDirection = Direction;
        }

        /// <summary>
        /// Emits particles on a horizontal ring around a centre ahead of Position, each moving
        /// outward from that centre.
        /// </summary>
        private void UpdateCircle()
        {
            TimeSinceLastEmission += ClientManager.ElapsedGameTimeMilliseconds;
            float msPerEmission = MathHelper.Lerp(
                    MsPerEmissionMin,
                    MsPerEmissionMax,
                    (float)ParticleCreator.Rand.NextDouble());
            // Skips computing the centre and tints when no emission is due this frame.
            if (TimeSinceLastEmission > msPerEmission)
            {
                // Ring centre: OffsetLength along Direction from Position, plus the predicted
                // movement from Inertia.
                Vector3 centerPosition = Direction * OffsetLength + Position;
                centerPosition += Inertia * ClientManager.TimeSmoothMultiplier * (float)ParticleBatch.PredictFrames;
                ParticleCreator.VertexData.InitTint = DrawUtil.MultiplyColors(
                    Color.Lerp(InitColorMin, InitColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                ParticleCreator.VertexData.FinalTint = DrawUtil.MultiplyColors(
                    Color.Lerp(FinalColorMin, FinalColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                Vector3 tempLocation = new Vector3(), tempVelocity = new Vector3();
                while (TimeSinceLastEmission > msPerEmission)
                {
                    // One random angle sets both the spawn point and the velocity, so every
                    // particle moves radially outward from where it spawned.
                    double angle1 = ParticleCreator.Rand.NextDouble() * MathHelper.TwoPi;
                    float lerp2 = (float)Math.Cos(angle1);
                    float lerp3 = (float)-Math.Sin(angle1);
                    // Ring radius for this particle, between SizeMin and SizeMax times
                    // SizeMultiplier.
                    float lerp1 = 
                        MathHelper.Lerp(SizeMin, SizeMax, (float)ParticleCreator.Rand.NextDouble()) * SizeMultiplier;
                    // Cos and negative sin of the angle give a point in the XZ plane; the Y
                    // component of the velocity is never set and stays 0.
                    tempLocation.X = lerp1 * lerp2;
                    tempLocation.Z = lerp1 * lerp3;
                    tempLocation += centerPosition;
                    float lerp4 =
                        MathHelper.Lerp(VelocityMin, VelocityMax, (float)ParticleCreator.Rand.NextDouble()) * VelocityMultiplier;
                    tempVelocity.X = lerp4 * lerp2;
                    tempVelocity.Z = lerp4 * lerp3;
                    ParticleCreator.VertexData.InitPosition = tempLocation;
                    ParticleCreator.VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                    ParticleCreator.VertexData.InitVelocity = tempVelocity;
                    ParticleCreator.VertexData.EndVelocityRatio = EndVelocityRatio;
                    ParticleCreator.VertexData.InitRotation =
                        MathHelper.Lerp(-RotationDelta, RotationDelta, (float)ParticleCreator.Rand.NextDouble());
                    ParticleCreator.VertexData.RotateVelocity =
                        MathHelper.Lerp(RotationVelocityMin, RotationVelocityMax, (float)ParticleCreator.Rand.NextDouble()) *
                        RotationVelocityMultiplier;
                    ParticleCreator.VertexData.EndRotationVelocityRatio = EndRotationVelocityRatio;
                    ParticleCreator.VertexData.Lifetime =
                        MathHelper.Lerp(LifetimeMin, LifetimeMax, (float)ParticleCreator.Rand.NextDouble())
                        * LifetimeMultiplier;
                    ParticleCreator.VertexData.InitScale =
                        MathHelper.Lerp(InitScaleMin, InitScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                    ParticleCreator.VertexData.FinalScale =
                        MathHelper.Lerp(FinalScaleMin, FinalScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                    ParticleCreator.VertexData.FadeInPower = FadeInPower;
                    ParticleBatch.AddParticle(Animation, ref ParticleCreator.VertexData, BlendType);
                    TimeSinceLastEmission -= msPerEmission;
                }
            }
        }

        /// <summary>
        /// Emits particles on a sphere shell around a centre ahead of Position, each moving outward
        /// from that centre.
        /// </summary>
        private void UpdateSphere()
        {
            TimeSinceLastEmission += ClientManager.ElapsedGameTimeMilliseconds;
            float msPerEmission = MathHelper.Lerp(
                    MsPerEmissionMin,
                    MsPerEmissionMax,
                    (float)ParticleCreator.Rand.NextDouble());
            if (TimeSinceLastEmission > msPerEmission)
            {
                Vector3 centerPosition = Direction * OffsetLength + Position;
                centerPosition += Inertia * ClientManager.TimeSmoothMultiplier * (float)ParticleBatch.PredictFrames;
                ParticleCreator.VertexData.InitTint = DrawUtil.MultiplyColors(
                    Color.Lerp(InitColorMin, InitColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                ParticleCreator.VertexData.FinalTint = DrawUtil.MultiplyColors(
                    Color.Lerp(FinalColorMin, FinalColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                Vector3 tempLocation = new Vector3(), tempVelocity = new Vector3();
                while (TimeSinceLastEmission > msPerEmission)
                {
                    // angle1 is the azimuth in [0, 2π) and angle2 the elevation in [-π/2, π/2).
                    // Drawing both uniformly puts more points per area near the poles than near
                    // the equator.
                    double angle1 = ParticleCreator.Rand.NextDouble() * MathHelper.TwoPi;
                    double angle2 = ParticleCreator.Rand.NextDouble() * MathHelper.Pi - MathHelper.PiOver2;
                    float lerp1, lerp3;
                    float lerp4 = (float)Math.Sin(angle2);
                    float lerp5 = (float)Math.Cos(angle2);
                    // Together with lerp4 this is a unit vector: (cos a1·cos a2, sin a2, −sin
                    // a1·cos a2).
                    lerp1 = (float)Math.Cos(angle1) * lerp5;
                    lerp3 = (float)-Math.Sin(angle1) * lerp5;
                    float lerp6 = 
                        MathHelper.Lerp(SizeMin, SizeMax, (float)ParticleCreator.Rand.NextDouble()) * SizeMultiplier;
                    // All three components are overwritten before the centre is added, so no value
                    // carries over from the previous particle.
                    tempLocation.X = lerp6 * lerp1;
                    tempLocation.Y = lerp6 * lerp4;
                    tempLocation.Z = lerp6 * lerp3;
                    tempLocation += centerPosition;
                    // The velocity uses the same unit vector as the position, so motion is radial.
                    float lerp7 =
                        MathHelper.Lerp(VelocityMin, VelocityMax, (float)ParticleCreator.Rand.NextDouble()) * VelocityMultiplier;
                    tempVelocity.X = lerp7 * lerp1;
                    tempVelocity.Y = lerp7 * lerp4;
                    tempVelocity.Z = lerp7 * lerp3;
                    ParticleCreator.VertexData.InitPosition = tempLocation;
                    ParticleCreator.VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                    ParticleCreator.VertexData.InitVelocity = tempVelocity;
                    ParticleCreator.VertexData.EndVelocityRatio = EndVelocityRatio;
                    ParticleCreator.VertexData.InitRotation =
                        MathHelper.Lerp(-RotationDelta, RotationDelta, (float)ParticleCreator.Rand.NextDouble());
                    ParticleCreator.VertexData.RotateVelocity =
                        MathHelper.Lerp(RotationVelocityMin, RotationVelocityMax, (float)ParticleCreator.Rand.NextDouble()) *
                        RotationVelocityMultiplier;
                    ParticleCreator.VertexData.EndRotationVelocityRatio = EndRotationVelocityRatio;
                    ParticleCreator.VertexData.Lifetime =
                        MathHelper.Lerp(LifetimeMin, LifetimeMax, (float)ParticleCreator.Rand.NextDouble())
                        * LifetimeMultiplier;
                    ParticleCreator.VertexData.InitScale =
                        MathHelper.Lerp(InitScaleMin, InitScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                    ParticleCreator.VertexData.FinalScale =
                        MathHelper.Lerp(FinalScaleMin, FinalScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                    ParticleCreator.VertexData.FadeInPower = FadeInPower;
                    ParticleBatch.AddParticle(Animation, ref ParticleCreator.VertexData, BlendType);
                    TimeSinceLastEmission -= msPerEmission;
                }
            }
        }

        /// <summary>
        /// Emits particles on an arc behind the centre, rotated about the Y axis within ConeAngle,
        /// all moving along Direction.
        /// </summary>
        private void UpdateArc()
        {
            TimeSinceLastEmission += ClientManager.ElapsedGameTimeMilliseconds;
            float msPerEmission = MathHelper.Lerp(
                    MsPerEmissionMin,
                    MsPerEmissionMax,
                    (float)ParticleCreator.Rand.NextDouble());
            if (TimeSinceLastEmission > msPerEmission)
            {
                // The arc radius is drawn once per frame, so every particle of this frame lies on
                // the same arc.
                Vector3 direction = -Direction;
                direction *= MathHelper.Lerp(SizeMin, SizeMax, (float)ParticleCreator.Rand.NextDouble()) * SizeMultiplier;
                Vector3 centerPosition = Direction * OffsetLength + Position;
                centerPosition += Inertia * ClientManager.TimeSmoothMultiplier * (float)ParticleBatch.PredictFrames;
                ParticleCreator.VertexData.InitTint = DrawUtil.MultiplyColors(
                    Color.Lerp(InitColorMin, InitColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                ParticleCreator.VertexData.FinalTint = DrawUtil.MultiplyColors(
                    Color.Lerp(FinalColorMin, FinalColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                Vector3 tempLocation = new Vector3();
                while (TimeSinceLastEmission > msPerEmission)
                {
                    // A uniform value in [-1, 1) raised to ConePower; with ConePower 1 the angle
                    // is uniform across the cone.
                    float rand = (float)Math.Pow(ParticleCreator.Rand.NextDouble() * 2 - 1, ConePower);
                    // Example: ConeAngle π/2 and rand 0.5 give π/4, i.e. 45 degrees to one side of
                    // the backward direction.
                    double angle = ConeAngle * rand;
                    float sin1 = (float)Math.Cos(angle);
                    float sin2 = (float)Math.Sin(angle);
                    // Standard rotation of the horizontal part of direction about the Y axis by
                    // angle; sin1 holds the cosine and sin2 the sine.
                    tempLocation.X = direction.X * sin1 + direction.Z * -sin2;
                    tempLocation.Z = direction.X * sin2 + direction.Z * sin1;
                    tempLocation += centerPosition;
                    ParticleCreator.VertexData.InitPosition = tempLocation;
                    ParticleCreator.VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                    // All arc particles share the same heading, Direction; only their speed
                    // varies.
                    ParticleCreator.VertexData.InitVelocity = MathHelper.Lerp(
                        VelocityMin, VelocityMax, (float)ParticleCreator.Rand.NextDouble()) * VelocityMultiplier * Direction;
                    ParticleCreator.VertexData.EndVelocityRatio = EndVelocityRatio;
                    ParticleCreator.VertexData.InitRotation =
                        MathHelper.Lerp(-RotationDelta, RotationDelta, (float)ParticleCreator.Rand.NextDouble());
                    ParticleCreator.VertexData.RotateVelocity =
                        MathHelper.Lerp(RotationVelocityMin, RotationVelocityMax, (float)ParticleCreator.Rand.NextDouble()) *
                        RotationVelocityMultiplier;
                    ParticleCreator.VertexData.EndRotationVelocityRatio = EndRotationVelocityRatio;
                    ParticleCreator.VertexData.Lifetime =
                        MathHelper.Lerp(LifetimeMin, LifetimeMax, (float)ParticleCreator.Rand.NextDouble())
                        * LifetimeMultiplier;
                    ParticleCreator.VertexData.InitScale =
                        MathHelper.Lerp(InitScaleMin, InitScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                    ParticleCreator.VertexData.FinalScale =
                        MathHelper.Lerp(FinalScaleMin, FinalScaleMax, (float)ParticleCreator.Rand.NextDouble()) * ScaleMultiplier;
                    ParticleCreator.VertexData.FadeInPower = FadeInPower;
                    ParticleBatch.AddParticle(Animation, ref ParticleCreator.VertexData, BlendType);
                    TimeSinceLastEmission -= msPerEmission;
                }
            }
        }

        /// <summary>
        /// Emits only while the emitter moves. Spawns particles ahead of the motion within Radius
        /// and throws them backwards and sideways, scaling rate, speed, lifetime and size by
        /// horizontal speed. It overwrites the public Direction and InertiaDirection fields as a
        /// side effect.
        /// </summary>
        private void UpdateFriction()
        {
            // A stationary emitter does not even accumulate time, so no burst builds up while it
            // is at rest.
            if (Inertia.LengthSquared() != 0)
            {
                TimeSinceLastEmission += ClientManager.ElapsedGameTimeMilliseconds;
                float msPerEmission = MathHelper.Lerp(
                    MsPerEmissionMin,
                    MsPerEmissionMax,
                    (float)ParticleCreator.Rand.NextDouble());
                if (TimeSinceLastEmission > msPerEmission)
                {
                    // Particle scale factor for this routine, replacing ScaleMultiplier and capped
                    // at 1000.
                    float size = Math.Min(1000, ScaleMultiplier * Radius);
                    // Horizontal speed; the epsilon keeps the reciprocal finite when Inertia
                    // points straight up or down.
                    float length = (float)Math.Sqrt(Inertia.X * Inertia.X + Inertia.Z * Inertia.Z) + MathUtil.Epsilon;
                    // Despite its name this holds the reciprocal of the length, used to normalise
                    // Inertia.
                    float lengthSquared = 1f / length;
                    // Horizontal speed mapped into [0.01, 1]: speed 3 gives 0.5, speed 6 or more
                    // gives 1, very slow motion gives 0.01.
                    float intensity = MathHelper.Clamp(length * (1f / 6), .01f, 1);
                    InertiaDirection.X = Inertia.X * lengthSquared;
                    InertiaDirection.Z = Inertia.Z * lengthSquared;
                    Vector3 tempVelocity = new Vector3();
                    // A horizontal vector at right angles to the motion, used below to push
                    // particles sideways.
                    tempVelocity.X = -InertiaDirection.Z;
                    tempVelocity.Z = InertiaDirection.X;
                    // Direction becomes the reverse of the motion with a random vertical tilt in
                    // [-0.25, 0.25), so particles are thrown backwards.
                    Direction.X = -InertiaDirection.X;
                    Direction.Y = (float)(ParticleCreator.Rand.NextDouble() * .5 - .25);
                    Direction.Z = -InertiaDirection.Z;
                    // From here InertiaDirection is the spray offset of length Radius along the
                    // motion, not a unit vector.
                    InertiaDirection.X *= Radius;
                    InertiaDirection.Z *= Radius;
                    ParticleCreator.VertexData.InitTint = DrawUtil.MultiplyColors(
                        Color.Lerp(InitColorMin, InitColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                    // Replaces the sampled alpha with intensity times InitColorMin's alpha, e.g.
                    // intensity 0.5 and alpha 200 give 100, so slow motion gives fainter
                    // particles.
                    ParticleCreator.VertexData.InitTint.A = (byte)(intensity * InitColorMin.A);
                    ParticleCreator.VertexData.FinalTint = DrawUtil.MultiplyColors(
                        Color.Lerp(FinalColorMin, FinalColorMax, (float)ParticleCreator.Rand.NextDouble()), ColorMultiplier);
                    Vector3 tempLoc = new Vector3();
                    // Slower motion spaces emissions further apart: intensity 0.5 doubles the
                    // interval and 0.01 makes it a hundred times longer. The check above used the
                    // unscaled interval, so this block may still emit nothing.
                    msPerEmission /= intensity;
                    while (TimeSinceLastEmission > msPerEmission)
                    {
                        // rand chooses the side: it sets the sign of the spread angle and, further
                        // down, the sign of the sideways velocity, so particles fly out to the
                        // side where they spawned.
                        double rand = ParticleCreator.Rand.NextDouble() * 2 - 1;
                        // Raising the second random factor to 1.135 biases the angle towards zero,
                        // so more particles gather near the line of motion.
                        double angle = rand * (ConeAngle * Math.Pow(ParticleCreator.Rand.NextDouble(), 1.135));
                        float sin1 = (float)Math.Cos(angle);
                        float sin2 = (float)Math.Sin(angle);
                        // Places the particle between 0.55 and 1 times Radius ahead of the emitter
                        // before the spread rotation.
                        float randAdd = (float)(ParticleCreator.Rand.NextDouble() * .45 + .55);
                        float x = InertiaDirection.X * randAdd;
                        float z = InertiaDirection.Z * randAdd;
                        tempLoc.X = x * sin1 + z * -sin2;
                        tempLoc.Z = x * sin2 + z * sin1;
                        // Only X and Z get Position and predicted motion added; Y stays 0, so
                        // particles start on the Y = 0 plane whatever Position.Y is.
                        tempLoc.X += Inertia.X * ClientManager.TimeSmoothMultiplier * ParticleBatch.PredictFrames + Position.X;
                        tempLoc.Z += Inertia.Z * ClientManager.TimeSmoothMultiplier * ParticleBatch.PredictFrames + Position.Z;
                        ParticleCreator.VertexData.InitPosition = tempLoc;
                        ParticleCreator.VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                        // Multiplying the random factor by intensity biases speed towards
                        // VelocityMin when moving slowly. The sideways term adds between 2 and 5
                        // times rand of the perpendicular vector.
                        ParticleCreator.VertexData.InitVelocity =
                            MathHelper.Lerp(VelocityMin, VelocityMax, (float)ParticleCreator.Rand.NextDouble() * intensity) *
                            VelocityMultiplier * (Direction + tempVelocity * (float)(rand * (ParticleCreator.Rand.NextDouble() * 3 + 2)));
                        ParticleCreator.VertexData.EndVelocityRatio = EndVelocityRatio;
                        ParticleCreator.VertexData.InitRotation =
                            MathHelper.Lerp(-RotationDelta, RotationDelta, (float)ParticleCreator.Rand.NextDouble());
                        ParticleCreator.VertexData.RotateVelocity =
                            MathHelper.Lerp(RotationVelocityMin, RotationVelocityMax, (float)ParticleCreator.Rand.NextDouble()) *
                            RotationVelocityMultiplier;
                        ParticleCreator.VertexData.EndRotationVelocityRatio = EndRotationVelocityRatio;
                        ParticleCreator.VertexData.Lifetime =
                            MathHelper.Lerp(LifetimeMin, LifetimeMax, (float)ParticleCreator.Rand.NextDouble() * intensity)
                            * LifetimeMultiplier;
                        ParticleCreator.VertexData.InitScale =
                            MathHelper.Lerp(InitScaleMin, InitScaleMax, (float)ParticleCreator.Rand.NextDouble() * intensity) * size;
                        ParticleCreator.VertexData.FinalScale =
                            MathHelper.Lerp(FinalScaleMin, FinalScaleMax, (float)ParticleCreator.Rand.NextDouble() * intensity) * size;
                        ParticleCreator.VertexData.FadeInPower = FadeInPower;
                        ParticleBatch.AddParticle(Animation, ref ParticleCreator.VertexData, BlendType);
                        TimeSinceLastEmission -= msPerEmission;
                    }
                }
            }
        }

        /// <summary>
        /// Emits pairs of traffic sprites in a flattened sphere around Position, moving along
        /// Direction at a speed drawn from HullManager's traffic range. Ranges, colour multipliers
        /// and the emitter's own BlendType are not used here.
        /// </summary>
        private void UpdateTraffic()
        {
            TimeSinceLastEmission += ClientManager.ElapsedGameTimeMilliseconds;
            float msPerEmission = MathHelper.Lerp(
                    MsPerEmissionMin,
                    MsPerEmissionMax,
                    (float)ParticleCreator.Rand.NextDouble());
            if (TimeSinceLastEmission > msPerEmission)
            {
                Vector3 centerLocation = Position;
                Vector3 tempLocation = new Vector3(), tempVelocity = new Vector3();
                while (TimeSinceLastEmission > msPerEmission)
                {
                    // Speed comes from HullManager's global traffic range, not from VelocityMin
                    // and VelocityMax.
                    float trafficSpeed = 
                        MathHelper.Lerp(HullManager.TrafficSpeedMin, HullManager.TrafficSpeedMax, (float)ParticleCreator.Rand.NextDouble());
                    // Lifetime needed to cover OffsetLength at this speed, e.g. OffsetLength 500
                    // and speed 50 give 10; EndVelocityRatio is fixed at 1 below.
                    float speed = OffsetLength / trafficSpeed;
                    tempVelocity = Direction * trafficSpeed;
                    double angle1 = ParticleCreator.Rand.NextDouble() * MathHelper.TwoPi;
                    double angle2 = ParticleCreator.Rand.NextDouble() * MathHelper.Pi - MathHelper.PiOver2;
                    float lerp1, lerp3;
                    float lerp4 = (float)Math.Sin(angle2);
                    float lerp5 = (float)Math.Cos(angle2);
                    lerp1 = (float)Math.Cos(angle1) * lerp5;
                    lerp3 = (float)-Math.Sin(angle1) * lerp5;
                    // Distance from Position is uniform in [0, Radius), and ConePower then scales
                    // the vertical offset.
                    float lerp6 =
                        (float)ParticleCreator.Rand.NextDouble() * Radius;
                    tempLocation.X = lerp6 * lerp1;
                    tempLocation.Y = lerp6 * lerp4 * ConePower;
                    tempLocation.Z = lerp6 * lerp3;
                    tempLocation += centerLocation;
                    // One frame index is chosen so the base sprite and the emissive sprite below
                    // come from matching frames.
                    int index = ParticleCreator.Rand.Next(Animation.Locations.Length);
                    Color color = HullManager.TrafficColors[ParticleCreator.Rand.Next(HullManager.TrafficColors.Length)];
                    // The base colour is scaled by the current sprite light intensity; the
                    // emissive colour below is not.
                    DrawUtil.MultiplyColorIntensity(ref color, SatelliteManager.SpriteLightIntensityValue);
                    ParticleCreator.VertexData.InitTint = color;
                    ParticleCreator.VertexData.FinalTint = ParticleCreator.VertexData.InitTint;
                    ParticleCreator.VertexData.InitPosition = tempLocation;
                    ParticleCreator.VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                    ParticleCreator.VertexData.InitVelocity = tempVelocity;
                    ParticleCreator.VertexData.EndVelocityRatio = 1;
                    ParticleCreator.VertexData.InitRotation = RotationDelta;
                    ParticleCreator.VertexData.RotateVelocity = 0;
                    ParticleCreator.VertexData.EndRotationVelocityRatio = 0;
                    ParticleCreator.VertexData.Lifetime = speed;
                    ParticleCreator.VertexData.InitScale = ScaleMultiplier;
                    ParticleCreator.VertexData.FinalScale = ScaleMultiplier;
                    ParticleCreator.VertexData.FadeInPower = 0;
                    // Traffic sprites always use alpha blending, whatever BlendType holds.
                    ParticleBatch.AddParticle(Animation.SubAnimation(index), ref ParticleCreator.VertexData, BlendType.Alpha);
                    // The second particle reuses every other field left in VertexData by the first
                    // call and changes only its tint and creation time.
                    color = HullManager.TrafficEmissives[ParticleCreator.Rand.Next(HullManager.TrafficEmissives.Length)];
                    ParticleCreator.VertexData.InitTint = color;
                    ParticleCreator.VertexData.FinalTint = color;
                    ParticleCreator.VertexData.CreationTime = ClientManager.TotalElapsedGameTimeSeconds;
                    ParticleBatch.AddParticle(SecondAnimation.SubAnimation(index), ref ParticleCreator.VertexData, BlendType.Alpha);
                    TimeSinceLastEmission -= msPerEmission;
                }
            }
        }

        /// <summary>
        /// Copies all configuration, including SecondAnimation; position, motion, direction fields
        /// and IsActive are not copied, so the clone starts at the origin, inactive, with no
        /// accumulated time.
        /// </summary>
        public Emitter Clone()
        {
            return new Emitter(
            SizeMin, SizeMax, Radius, VelocityMin, VelocityMax, EndVelocityRatio, RotationDelta,
            RotationVelocityMin, RotationVelocityMax, EndRotationVelocityRatio, LifetimeMin, LifetimeMax,
            InitScaleMin, InitScaleMax, FinalScaleMin, FinalScaleMax, InitColorMin, InitColorMax, FinalColorMin,
            FinalColorMax, MsPerEmissionMin, MsPerEmissionMax, Type, ConeAngle, ConePower, OffsetLength,
            Animation, BlendType, SizeMultiplier, VelocityMultiplier, RotationVelocityMultiplier, LifetimeMultiplier,
            ScaleMultiplier, ColorMultiplier, FadeInPower)
            { SecondAnimation = SecondAnimation };
        }

        /// <summary>
        /// Copies only the pattern, sprites, Radius, shape parameters and multipliers; the target
        /// keeps its own ranges, colours and emission interval. The target is switched on.
        /// </summary>
        public void CopyToLite(Emitter emitter)
        {
            emitter.Type = Type;
            emitter.ConeAngle = ConeAngle;
            emitter.ConePower = ConePower;
            emitter.OffsetLength = OffsetLength;
            emitter.Radius = Radius;
            emitter.Animation = Animation;
            emitter.SecondAnimation = SecondAnimation;
            emitter.BlendType = BlendType;
            emitter.ScaleMultiplier = ScaleMultiplier;
            emitter.RotationVelocityMultiplier = RotationVelocityMultiplier;
            emitter.VelocityMultiplier = VelocityMultiplier;
            emitter.ColorMultiplier = ColorMultiplier;
            emitter.LifetimeMultiplier = LifetimeMultiplier;
            emitter.SizeMultiplier = SizeMultiplier;
            emitter.FadeInPower = FadeInPower;
            emitter.IsActive = 1;
        }

        /// <summary>
        /// Replaces, rather than multiplies, the size, velocity and scale multipliers with one
        /// value; the rotation, lifetime and colour multipliers are left as they are.
        /// </summary>
        public void ScaleEmitter(float scale)
        {
            SizeMultiplier = scale;
            VelocityMultiplier = scale;
            ScaleMultiplier = scale;
        }

        /// <summary>
        /// Makes both start and end scale fixed at this value before ScaleMultiplier is applied, so
        /// particles no longer grow or shrink.
        /// </summary>
        public void SetScale(float scale)
        {
            InitScaleMin = scale;
            InitScaleMax = scale;
            FinalScaleMin = scale;
            FinalScaleMax = scale;
        }

        /// <summary>
        /// Makes every particle's lifetime this value before LifetimeMultiplier is applied.
        /// </summary>
        public void SetLifetime(float lifetime)
        {
            LifetimeMin = lifetime;
            LifetimeMax = lifetime;
        }

        /// <summary>
        /// Makes every particle's starting speed this value before VelocityMultiplier;
        /// UpdateTraffic ignores it.
        /// </summary>
        public void SetSpeed(float speed)
        {
            VelocityMin = speed;
            VelocityMax = speed;
        }
    }
}
