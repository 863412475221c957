using System;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    /// <summary>
    /// Places particles along an epicycloid on the XZ plane: the path of a point on a circle
    /// rolling around a fixed circle of the inner radius, so the curve runs from the inner radius
    /// out to the outer radius. Each particle moves outward from the burst centre.
    /// </summary>
    public static class CycloidBurst
    {
        /// <summary>
        /// Shared static scratch fields, so Burst is not reentrant or thread-safe.
        /// </summary>
        private static Random Rand = new Random();
        private static Vector3 Position;
        private static Vector3 VelocityDirection;

        public static void Burst(ref Vector3 position, ref Vector3 inertia, BurstData burstData,
            Color colorMultiplier, float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier,
            int rotateToVelocityDirection)
        {
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            float innerRadius = MathHelper.Lerp(burstData.InnerRadiusMin, burstData.InnerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float outerRadius = MathHelper.Lerp(burstData.OuterRadiusMin, burstData.OuterRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float burstRotation = MathHelper.Lerp(burstData.BurstRotationMin, burstData.BurstRotationMax, (float)Rand.NextDouble());
            int amount = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);

            if (amount <= 0) return;

            // The rolling circle's diameter spans the band between the two radii. Guarded above
            // zero because the rolling ratio divides by it.
            float rollingRadius = Math.Max(MathUtil.Epsilon, (outerRadius - innerRadius) * 0.5f);
            float rollRatio = (innerRadius + rollingRadius) / rollingRadius;

            for (int i = 0; i < amount; i++)
            {
                // Random places each particle anywhere on the curve; every other distribution
                // spaces them evenly from burstRotation.
                float angle = burstData.BurstDistribution == BurstDistribution.Random
                    ? MathHelper.TwoPi * (float)Rand.NextDouble()
                    : burstRotation + MathHelper.TwoPi * i / amount;

                float x = (innerRadius + rollingRadius) * (float)Math.Cos(angle) - rollingRadius * (float)Math.Cos(rollRatio * angle);
                float z = (innerRadius + rollingRadius) * (float)Math.Sin(angle) - rollingRadius * (float)Math.Sin(rollRatio * angle);

                Position.X = position.X + x;
                Position.Y = position.Y;
                Position.Z = position.Z + z;

                float length = (float)Math.Sqrt(x * x + z * z);
                VelocityDirection.X = length > 0 ? x / length : 0;
                VelocityDirection.Z = length > 0 ? z / length : 0;

                ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData,
                    scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
            }
        }
    }
}
