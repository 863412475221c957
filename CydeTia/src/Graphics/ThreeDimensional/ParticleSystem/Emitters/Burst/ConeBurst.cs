/*
 * Spawns a burst of particles spread in the X-Z plane across an angle on both sides of the inertia
 * direction, at distances between an inner and an outer radius from position. Burst first writes
 * the colour ranges onto ParticleCreator's static fields. It then draws the radii, ring count and
 * particle count from BurstData's ranges and lays particles out in one of three patterns, each
 * handing positions and directions to ParticleCreator.CreateParticle. Position and
 * VelocityDirection are static scratch vectors shared by every call, and this class writes only
 * their X and Z.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    public static class ConeBurst
    {
        private static Random Rand = new Random();
        private static Vector3 Position;
        private static Vector3 VelocityDirection;

        public static void Burst(ref Vector3 position, ref Vector3 inertia, BurstData burstData, Color colorMultiplier,
            float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier, int rotateToVelocityDirection)
        {
            // These shared static colour ranges must be in place before any CreateParticle call
            // below.
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            float innerRadius = MathHelper.Lerp(burstData.InnerRadiusMin, burstData.InnerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float outerRadius = MathHelper.Lerp(burstData.OuterRadiusMin, burstData.OuterRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float burstRotation = MathHelper.Lerp(burstData.BurstRotationMin, burstData.BurstRotationMax, (float)Rand.NextDouble());
            // Random.Next excludes its upper bound, so the ring and particle counts fall from Min
            // up to Max minus one.
            int numLerps = Rand.Next(burstData.NumThicknessLerpsMin, burstData.NumThicknessLerpsMax);
            float lerpPower = MathHelper.Lerp(burstData.LerpPowerMin, burstData.LerpPowerMax, (float)Rand.NextDouble());
            // Truncation after the multiplier can give zero, which ends the burst with only the
            // colours set.
            int amount = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);

            if (amount <= 0)
                return;

            // Half-width of the fan in radians; when amountMultiplier equals
            // ParticleBatch.BurstAmountMultiplier, the fan spans -1 to 1 radian.
            float range = amountMultiplier / ParticleBatch.BurstAmountMultiplier;
            switch (burstData.BurstDistribution)
            {
                // Unknown layouts emit nothing.
                default:
                    return;
                case BurstDistribution.Random:
                    {
                        double angle;
                        float cos;
                        float sin;
                        for (int i = 0; i < amount; i++)
                        {
                            // Each particle gets its own angle and radius. The inertia's X and Z
                            // are rotated by that angle, so the direction keeps the inertia's
                            // horizontal length.
                            angle = MathHelper.Lerp(-range, range, (float)Rand.NextDouble());
                            cos = (float)Math.Cos(angle);
                            sin = (float)Math.Sin(angle);
                            VelocityDirection.X = inertia.X * cos - inertia.Z * sin;
                            VelocityDirection.Z = inertia.X * sin + inertia.Z * cos;

                            float scaleTemp = MathHelper.Lerp(innerRadius, outerRadius, (float)Rand.NextDouble());

                            Position.X = position.X + VelocityDirection.X * scaleTemp;
                            Position.Z = position.Z + VelocityDirection.Z * scaleTemp;
                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        }
                    }
                    break;
                case BurstDistribution.EqualThicknessInterval:
                    {
                        double angle;
                        float cos;
                        float sin;
                        // Rings with equal particle counts at evenly stepped radii. The amount
                        // goes through MathUtil.InsureMultipleOf before being split across
                        // numLerps rings, with at least 2 per ring so the angle step can span the
                        // fan.
                        int numParticlesPerLerp = System.Math.Max(2, (MathUtil.InsureMultipleOf(amount, numLerps) / numLerps));
                        // Example: range 1 with 5 particles per ring gives a step of 0.5 rad and
                        // angles -1, -0.5, 0, 0.5 and 1.
                        float lerpInterval = (2 * range) / System.Math.Max(1, numParticlesPerLerp - 1);
                        // Radii step up from innerRadius and stop one step short of outerRadius:
                        // inner 10, outer 20 and 5 rings give 10, 12, 14, 16 and 18.
                        float thicknessInterval = (outerRadius - innerRadius) / System.Math.Max(1, numLerps);
                        float thickness = innerRadius;
                        Vector2 baseVelDir = new Vector2();

                        //instead of calling Cos and Sin every loop just rotate
                        //with an initial offset
                        float cosOffset;
                        float sinOffset;
                        cosOffset = (float)Math.Cos(-range - lerpInterval);
                        sinOffset = (float)Math.Sin(-range - lerpInterval);
                        baseVelDir.X = inertia.X * cosOffset - inertia.Z * sinOffset;
                        baseVelDir.Y = inertia.X * sinOffset + inertia.Z * cosOffset;
                        // The base sits one step before -range, so each ring spans from -range
                        // to range.
                        angle = lerpInterval;
                        cos = (float)Math.Cos(angle); //<- cos and sin on interval
                        sin = (float)Math.Sin(angle);

                        Vector2 velocityTemp;
                        for (int i = 0; i < numLerps; i++)
                        {
                            // Each ring restarts from the same base direction.
                            velocityTemp = baseVelDir;
                            for (int j = 0; j < numParticlesPerLerp; j++)
                            {
                                VelocityDirection.X = velocityTemp.X * cos - velocityTemp.Y * sin;
                                VelocityDirection.Z = velocityTemp.X * sin + velocityTemp.Y * cos;
                                Position.X = position.X + VelocityDirection.X * thickness;
                                Position.Z = position.Z + VelocityDirection.Z * thickness;
                                ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                                // Each particle's direction becomes the input to the next
                                // rotation, so the angle grows by one step per particle.
                                velocityTemp.X = VelocityDirection.X;
                                velocityTemp.Y = VelocityDirection.Z;
                            }
                            thickness += thicknessInterval;
                        }
                    }
                    break;
                case BurstDistribution.EqualInterval:
                    {
                        double angle;
                        float cos;
                        float sin;
                        float invAmount = 1.0f / (System.Math.Max(1, amount));
                        // The radius climbs by an equal step per particle and ends one step short
                        // of outerRadius.
                        float lerpInterval = (outerRadius - innerRadius) * invAmount;
                        // Over the burst, the sine argument covers numLerps half-turns, sweeping
                        // the angle between the fan edges. For numLerps 2 and amount 8, particles
                        // 0, 2 and 6 sit at angle 0, range and -range.
                        float angleInterval = ((float)Math.PI) * numLerps * invAmount;
                        float initScale = innerRadius;
                        float angleLength = 2 * range;

                        for (int i = 0; i < amount; i++)
                        {
                            angle = MathHelper.Lerp(-range, range, 0.5f * (float)System.Math.Sin(i * angleInterval) + 0.5f);   //sinusoidal sweep
                            cos = (float)Math.Cos(angle);
                            sin = (float)Math.Sin(angle);
                            VelocityDirection.X = inertia.X * cos - inertia.Z * sin;
                            VelocityDirection.Z = inertia.X * sin + inertia.Z * cos;

                            Position.X = position.X + VelocityDirection.X * initScale;
                            Position.Z = position.Z + VelocityDirection.Z * initScale;
                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                            initScale += lerpInterval;
                        }
                    }
                    break;
            }
        }
    }
}
