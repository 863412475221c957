/*
 * Emits particles along the edges of a regular polygon in the XZ plane around the given position,
 * each pushed outward from the centre by a distance within the band between the inner and outer
 * radius. Colors are staged in ParticleCreator's static fields before any particle is made. The
 * static Position and VelocityDirection fields serve as ref scratch for every CreateParticle call.
 * BurstDistribution picks how edge spots and outward distances are chosen, and a NumSidesMin of
 * zero hands the burst to CircleBurst.
 */
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    public static class PolygonBurst
    {
        private static System.Random Rand = new System.Random();

        private static Vector3 Position;
        private static Vector3 VelocityDirection;

        public static void Burst(
            ref Vector3 position,
            ref Vector3 inertia,
            BurstData burstData,
            Color colorMultiplier,
            float scaleMultiplier,
            float amountMultiplier,
            float lifetimeMultiplier,
            int rotateToVelocityDirection)
        {
            if (burstData.NumSidesMin == 0)
            {
                CircleBurst.Burst(ref position, ref inertia, burstData, colorMultiplier, scaleMultiplier, amountMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                return;
            }

            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            // The radius is kept above zero because it is the divisor that turns each edge point
            // into its outward direction.
            float innerRadius = System.Math.Max(MathUtil.Epsilon, MathHelper.Lerp(burstData.InnerRadiusMin, burstData.InnerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier);
            float outerRadius = MathHelper.Lerp(burstData.OuterRadiusMin, burstData.OuterRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            // Rand.Next excludes its upper bound, so NumSidesMax is only returned when it equals
            // NumSidesMin; the floor of 1 keeps the modulo and division below off zero.
            int numSides = System.Math.Max(1, Rand.Next(burstData.NumSidesMin, burstData.NumSidesMax));
            float burstRotation = MathHelper.Lerp(burstData.BurstRotationMin, burstData.BurstRotationMax, (float)Rand.NextDouble());
            // The floor of 2 keeps equalThicknessLerpFactor from being zero.
            int numThicknessLerps = System.Math.Max(2, Rand.Next(burstData.NumThicknessLerpsMin, burstData.NumThicknessLerpsMax));
            float lerpPower = MathHelper.Lerp(burstData.LerpPowerMin, burstData.LerpPowerMax, (float)Rand.NextDouble());
            int numAmount = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);

            if (numAmount <= 0)
            {
                return;
            }

            // This rounds up to a whole count per side: 10 particles on 3 sides becomes 12, four
            // per side.
            if (numAmount % numSides != 0)
            {
                numAmount += (numSides - numAmount % numSides);
            }

            float angleIncr = MathHelper.TwoPi / numSides;
            float cosAngle = (float)System.Math.Cos(angleIncr);
            float sinAngle = (float)System.Math.Sin(angleIncr);
            float thickness = outerRadius - innerRadius;
            int numThisSide = numAmount / numSides;

            // The first vertex sits at burstRotation on a circle of innerRadius, with Z negated; Y
            // stays 0 throughout.
            Vector3 baseVec = new Vector3((float)System.Math.Cos(burstRotation), 0, (float)-System.Math.Sin(burstRotation));
            baseVec *= innerRadius;
            Vector3 nextVec = new Vector3();

            // Each side's count is also rounded up to a multiple of the thickness steps, so the
            // total can exceed numAmount: 4 per side with 3 steps becomes 6.
            if (burstData.BurstDistribution == BurstDistribution.EqualThicknessInterval && numThisSide % numThicknessLerps != 0)
            {
                numThisSide += (numThicknessLerps - (numThisSide % numThicknessLerps));
            }

            int numPerThicknessLerp = System.Math.Max(1, numThisSide / numThicknessLerps);
            float equalThicknessLerpFactor = numThicknessLerps - 1;
            for (int burstSide = 0; burstSide < numSides; burstSide++)
            {
                // Rotating baseVec by one side's angle about Y gives the edge's far vertex; with
                // one side that is a full turn, so both ends coincide.
                nextVec.X = baseVec.X * cosAngle + baseVec.Z * -sinAngle;
                nextVec.Z = baseVec.X * sinAngle + baseVec.Z * cosAngle;

                switch (burstData.BurstDistribution)
                {
                    case BurstDistribution.Random:
                        for (int sideAmount = 0; sideAmount < numThisSide; sideAmount++)
                        {
                            Position = Vector3.Lerp(baseVec, nextVec, (float)Rand.NextDouble());
                            // This has length 1 only at the vertices; points along an edge lie
                            // nearer the centre, so mid-edge on a square the length is about 0.71.
                            VelocityDirection = Position / innerRadius;
                            Position += position + (VelocityDirection * ((float)Rand.NextDouble() * thickness));
                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        }
                        break;
                    case BurstDistribution.EqualAngleInterval:
                        // Edge spots follow (k / count)^lerpPower, so 4 per side at power 1 gives
                        // 0, 0.25, 0.5 and 0.75; the far vertex is covered by the next side's
                        // first spot.
                        float angleBase = 1.0f / numThisSide;
                        for (int sideAmount = 0; sideAmount < numThisSide; sideAmount++)
                        {
                            Position = Vector3.Lerp(baseVec, nextVec, (float)System.Math.Pow(angleBase * sideAmount, lerpPower));
                            VelocityDirection = Position / innerRadius;
                            Position += position + (VelocityDirection * ((float)Rand.NextDouble() * thickness));
                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        }
                        break;
                    case BurstDistribution.EqualThicknessInterval:
                        for (int sideAmount = 0; sideAmount < numThisSide; sideAmount++)
                        {
                            // Integer division gives the step index, and dividing by steps minus
                            // one maps it to 0..1: with 6 per side and 3 steps, particles 0-1, 2-3
                            // and 4-5 get 0, 0.5 and 1 before the power.
                            float thicknessLerp = (float)System.Math.Pow(sideAmount / numPerThicknessLerp / equalThicknessLerpFactor, lerpPower);
                            Position = Vector3.Lerp(baseVec, nextVec, (float)Rand.NextDouble());
                            VelocityDirection = Position / innerRadius;
                            Position += position + (VelocityDirection * MathHelper.Lerp(0, thickness, thicknessLerp));
                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        }
                        break;
                    case BurstDistribution.EqualInterval:
                        float lerpBase = 1.0f / numThisSide;
                        for (int sideAmount = 0; sideAmount < numThisSide; sideAmount++)
                        {
                            float thicknessLerp = (float)System.Math.Pow(lerpBase * sideAmount, lerpPower);
                            // One value drives both the edge spot and the outward distance, so t =
                            // 0.5 lands mid-edge at half the thickness out.
                            Position = Vector3.Lerp(baseVec, nextVec, thicknessLerp);
                            VelocityDirection = Position / innerRadius;
                            Position += position + (VelocityDirection * (thicknessLerp * thickness));
                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        }
                        break;
                }

                // The far vertex becomes the next side's start, chaining the sides around the
                // polygon.
                baseVec.X = nextVec.X;
                baseVec.Z = nextVec.Z;
            }
        }
    }
}
