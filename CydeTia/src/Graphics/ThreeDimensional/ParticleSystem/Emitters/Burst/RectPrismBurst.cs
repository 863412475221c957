/*
 * Emits a burst of particles inside an axis-aligned box centred on the given position, sized on
 * each axis by the incoming inertia vector. Burst first writes the color ranges, multiplied by
 * colorMultiplier, into ParticleCreator's shared fields, even when no particle follows. It then
 * picks a count and clears the caller's inertia. For the Random distribution it places particles
 * at evenly stepped heights with random X and Z, handing each to ParticleCreator.CreateParticle;
 * other distributions emit nothing.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    // Creates particles with unifom sampling based on the center of the emitter and the distance from it.
    public static class RectPrismBurst
    {
        private static Random Rand = new Random();
        /// <summary>
        /// Reused for every particle and passed by reference; only its Y is written here, so X and
        /// Z stay at their default of zero.
        /// </summary>
        private static Vector3 Position;
        private static Vector3 VelocityDirection;
        public static void Burst(ref Vector3 position, ref Vector3 inertia, BurstData burstData, Color colorMultiplier, float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier, int rotateToVelocityDirection)
        {
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            // Random.Next excludes its upper bound, so with AmountMin 10, AmountMax 20 and a
            // multiplier of 0.5 the count is 5 to 9 after truncation.
            int amount = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);
            if (amount <= 0) return;

            Vector3 halfInertia = inertia * .5f;
            // Cleared through the ref, so the caller's vector becomes zero and each particle is
            // created with no inertia; the box extents were already taken from it.
            inertia = Vector3.Zero;

            float minX = position.X - halfInertia.X;
            float maxX = position.X + halfInertia.X;
            float minZ = position.Z - halfInertia.Z;
            float maxZ = position.Z + halfInertia.Z;
            float minY = position.Y - halfInertia.Y;
            float maxY = position.Y + halfInertia.Y;
            float Y = minY;
            // Heights start at minY and step by diff, so maxY itself is never reached: a height of
            // 2 with 4 particles gives offsets -1, -0.5, 0 and 0.5.
            float diff = (maxY - minY) / amount;


            switch (burstData.BurstDistribution)
            {
                case BurstDistribution.Random: // This one is random uniform sampling
                    {
                        for (int i = 0; i < amount; i++)
                        {
                            Position.X = MathHelper.Lerp(minX, maxX, (float)Rand.NextDouble());
                            Position.Y = Y;
                            Position.Z = MathHelper.Lerp(minZ, maxZ, (float)Rand.NextDouble());

                            // Points away from the centre height: -1 below it, 1 above it, 0
                            // exactly on it.
                            VelocityDirection.Y = Math.Sign(Position.Y - position.Y);

                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);

                            Y += diff;
                        }
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
