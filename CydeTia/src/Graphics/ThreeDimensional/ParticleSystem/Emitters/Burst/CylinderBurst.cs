/*
 * Spawns a burst of particles arranged around a cylinder whose axis runs from position to position
 * + inertia, handing each particle to ParticleCreator. Burst first writes colour ranges into
 * ParticleCreator's static fields. It then picks a particle count and inner and outer radii, and
 * builds two axes perpendicular to inertia that span the circular cross-section. Each distribution
 * case places particles around that cross-section at points along the axis, with a radial velocity
 * direction. One Random and the scratch vectors are kept in static fields that every call reuses.
 */
namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    using System;
    using Microsoft.Xna.Framework;
    using CydeTia.Util;

    public static class CylinderBurst
    {
        /// <summary>
        /// Shared by all calls; the scratch vectors below are passed by ref into CreateParticle and
        /// overwritten for every particle.
        /// </summary>
        private static Random Rand = new Random();
        private static Vector3 Position;
        private static Vector3 VelocityDirection;
        private static Vector3 Inertia = Vector3.Zero;

        /// <summary>
        /// Only to be called directly after Initialize in ParticleEmitter base class.
        /// </summary>
        public static void Burst(ref Vector3 position, ref Vector3 inertia, BurstData burstData, Color colorMultiplier, float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier, int rotateToVelocityDirection)
        {
            // These colour ranges are static state on ParticleCreator, so they must be set before
            // any CreateParticle call; they stay set even when no particles are made.
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            // Random.Next excludes its upper bound, so AmountMax itself is never drawn; for
            // example 10..20 with multiplier 1.5 gives 15 to 28 after truncation. A count of zero
            // or less returns here.
            int amountOfParticles = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);
            if (amountOfParticles <= 0) return;

            float innerScale = MathHelper.Lerp(burstData.InnerRadiusMin, burstData.InnerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float outerScale = MathHelper.Lerp(burstData.OuterRadiusMin, burstData.OuterRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            Vector3 initDirection = SVector3.Normalize(inertia);
            Vector3 xAxis = MathUtil.GenerateOrthonormalVectorFromDirection(initDirection);
            // yAxis is the cross product of the inertia direction and xAxis, so it is
            // perpendicular to both and, with xAxis, spans the circle around the axis.
            Vector3 yAxis = Vector3.Cross(initDirection, xAxis);

            float dist = 0;
            float scale = 0;
            double theta = 0;

            // Every particle gets this same inertia, divided by the amount multiplier: inertia
            // (0,0,10) with multiplier 2 becomes (0,0,5).
            Inertia = inertia * (1 / Math.Max(MathUtil.Epsilon, amountMultiplier));

            switch (burstData.BurstDistribution)
            {
                case BurstDistribution.Random:
                    {
                        for (int i = 0; i < amountOfParticles; i++)
                        {
                            // dist in [0,1) picks a point along the axis segment and scale picks a
                            // radius between inner and outer, spreading a filled ring over the
                            // cylinder's length.
                            dist = (float)Rand.NextDouble();
                            scale = MathHelper.Lerp(innerScale, outerScale, (float)Rand.NextDouble());
                            theta = (float)Rand.NextDouble() * MathHelper.TwoPi;

                            // Position every particle on the trail axis
                            Position.X = position.X + inertia.X * dist;
                            Position.Y = position.Y + inertia.Y * dist;
                            Position.Z = position.Z + inertia.Z * dist;

                            VelocityDirection = Vector3.Zero;

                            VelocityDirection += (float)Math.Cos(theta) * xAxis;
                            VelocityDirection += (float)Math.Sin(theta) * yAxis;

                            Position += VelocityDirection * scale;

                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref Inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        }

                        break;
                    }

                case BurstDistribution.EqualThicknessInterval:
                    {
                        // Example: 40 particles and 4 sides give 10 particles per ring, spaced
                        // 2π/10 apart.
                        int numSides = Math.Max((int)(Rand.Next(burstData.NumSidesMin, burstData.NumSidesMax) * amountMultiplier), 1);
                        int numParticlesPerSide = Math.Max(1, amountOfParticles / numSides);
                        float particleDistInterval = MathHelper.TwoPi / numParticlesPerSide;
                        float distInterval = 1f / (float)numSides;
                        float thetaInterval = Rand.Next(burstData.NumThicknessLerpsMin, burstData.NumThicknessLerpsMax) * MathHelper.TwoPi / numSides;
                        float currentTheta = 0;

                        // The bound is inclusive, so numSides + 1 rings are made at dist 0,
                        // 1/numSides, up to 1, covering both ends; with the numbers above that is
                        // 50 particles, more than amountOfParticles.
                        for (int j = 0; j <= numSides; j++) // Sides of Cylinder
                        {
                            theta = 0;
                            // Ring radius follows a cosine: with one thickness lerp and 4 sides,
                            // currentTheta steps by π/2, giving weights 1, 0.5, 0, 0.5, 1, which
                            // is outer, middle, inner, middle, outer radius.
                            scale = MathHelper.Lerp(innerScale, outerScale, (float)(Math.Cos(currentTheta) + 1) * 0.5f);

                            Vector3 currentPositionOnCylinderAxis = new Vector3(position.X + inertia.X * dist, position.Y + inertia.Y * dist, position.Z + inertia.Z * dist);

                            for (int i = 0; i < numParticlesPerSide; i++) // Cylinder sides
                            {
                                // theta is advanced before use, so the first particle sits one
                                // step in and the last at 2π, closing the ring without a
                                // duplicate.
                                theta += particleDistInterval;
                                VelocityDirection = Vector3.Zero;

                                VelocityDirection += (float)Math.Cos(theta) * xAxis;
                                VelocityDirection += (float)Math.Sin(theta) * yAxis;

                                Position = currentPositionOnCylinderAxis + VelocityDirection * scale;

                                ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref Inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                            }

                            dist += distInterval;
                            currentTheta += thetaInterval;
                        } // End Sides of Cylinder                        

                        break;
                    }

                case BurstDistribution.EqualAngleInterval:
                    break;

                case BurstDistribution.EqualInterval:
                    {
                        // Even Distribution

                        float numSides = Math.Max(1, amountOfParticles);
                        // One particle per step along the axis: distInterval and increaseInertia
                        // are each 1/amount of the trail.
                        float distInterval = 1f / numSides;
                        // Across all particles theta makes about NumSides × amountMultiplier full
                        // turns, forming a spiral; thetaGrowthInterval likewise sets how many
                        // inner-to-outer radius cycles occur.
                        float thetaInterval = Rand.Next(burstData.NumSidesMin, burstData.NumSidesMax) * MathHelper.TwoPi * amountMultiplier / numSides;
                        float thetaGrowthInterval = Rand.Next(burstData.NumThicknessLerpsMin, burstData.NumThicknessLerpsMax) * MathHelper.TwoPi * amountMultiplier / numSides;
                        // Starting at π gives weight 0, so the first particle sits at the inner
                        // radius.
                        float currentTheta = MathHelper.Pi;
                        float lerpScale;
                        float invOuterScale = 1f / Math.Max(MathUtil.Epsilon, outerScale);
                        Vector3 increaseInertia = new Vector3(inertia.X * distInterval, inertia.Y * distInterval, inertia.Z * distInterval);

                        for (int i = 0; i < amountOfParticles; i++)
                        {
                            VelocityDirection = Vector3.Zero;

                            VelocityDirection += (float)Math.Cos(theta) * xAxis;
                            VelocityDirection += (float)Math.Sin(theta) * yAxis;

                            lerpScale = MathHelper.Lerp(innerScale, outerScale, (float)(Math.Cos(currentTheta) + 1) * 0.5f);

                            Position.X = position.X + VelocityDirection.X * lerpScale;
                            Position.Y = position.Y + VelocityDirection.Y * lerpScale;
                            Position.Z = position.Z + VelocityDirection.Z * lerpScale;

                            // Velocity length becomes the radius relative to the outer radius:
                            // inner 2 and outer 4 give 0.5 at the inner radius and 1 at the outer.
                            lerpScale *= invOuterScale;
                            VelocityDirection.X *= lerpScale;
                            VelocityDirection.Y *= lerpScale;
                            VelocityDirection.Z *= lerpScale;

                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref Inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);

                            dist += distInterval;
                            theta += thetaInterval;
                            currentTheta += thetaGrowthInterval;

                            // position is a ref parameter, so these steps move the caller's
                            // vector; after all particles it has advanced by inertia.
                            position.X = position.X + increaseInertia.X;
                            position.Y = position.Y + increaseInertia.Y;
                            position.Z = position.Z + increaseInertia.Z;
                        }

                        break;
                    }
            } // End switch for BurstDistribtion
        } // End Burst
    } // End class CylinderBurst
}
