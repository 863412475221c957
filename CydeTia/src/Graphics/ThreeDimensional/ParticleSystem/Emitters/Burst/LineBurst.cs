/*
 * Spawns a burst of particles along the segment from position to position plus inertia, on the XZ
 * plane at Y 0, with each particle pushed sideways along the segment's perpendicular. The burst
 * colour ranges are written to ParticleCreator first and the particle count is drawn at random.
 * Particles are then either scattered randomly or stepped at equal intervals, with offsets shaped
 * by two advancing cosine angles. The scratch vectors are static fields passed by ref to
 * CreateParticle.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    public static class LineBurst
    {
        private static Random Rand = new Random();

        private static Vector3 Position;
        private static Vector3 Inertia = Vector3.Zero;
        private static Vector3 VelocityDirection;

        public static void Burst(ref Vector3 position, ref Vector3 inertia, BurstData burstData, Color colorMultiplier, float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier, int rotateToVelocityDirection)
        {
            // These colours stay set on ParticleCreator even when the burst below turns out empty.
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            // A negative multiplier keeps its size for the count. In EqualInterval mode it flips
            // the offsets to the other side. A zero multiplier yields no particles.
            int direction = Math.Sign(amountMultiplier);
            amountMultiplier *= direction;
            // Rand.Next excludes AmountMax, so the count is drawn from AmountMin up to AmountMax -
            // 1, then scaled.
            int amount = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);

            if (amount <= 0)
                return;

            float thickness = MathHelper.Lerp(burstData.InnerRadiusMin, burstData.InnerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float maxLength = MathHelper.Lerp(burstData.OuterRadiusMin, burstData.OuterRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            Vector2 heading = SVector2.Normalize(new Vector2(inertia.X, inertia.Z));
            // Rotates the heading 90° in the plane. For example, heading (1,0) gives perpendicular
            // (0,1), which is +Z.
            Vector2 perpendicular = new Vector2(-heading.Y, heading.X);

            float t = 0;
            float amt = 0;
            // Each particle gets the burst's inertia divided by the multiplier, floored at
            // Epsilon.
            Inertia = inertia * (1.0f / Math.Max(MathUtil.Epsilon, amountMultiplier));
            if (burstData.BurstDistribution == BurstDistribution.Random)
            {
                // In random mode every particle moves along the perpendicular.
                VelocityDirection.X = perpendicular.X;
                VelocityDirection.Y = 0;
                VelocityDirection.Z = perpendicular.Y;
                for (int i = 0; i < amount; i++)
                {
                    // A random point along the segment plus a random sideways distance between
                    // thickness and maxLength.
                    t = (float)Rand.NextDouble();
                    amt = MathHelper.Lerp(thickness, maxLength, (float)Rand.NextDouble());
                    Position.X = position.X + inertia.X * t;
                    Position.Y = 0;
                    Position.Z = position.Z + inertia.Z * t;
                    Position.X += amt * perpendicular.X;
                    Position.Z += amt * perpendicular.Y;
                    ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref Inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                }
            }
            else if (burstData.BurstDistribution == BurstDistribution.EqualInterval)
            {
                float invCount = 1.0f / Math.Max(1, amount);

                // The angle steps are spread so that, over the whole burst, outAngle turns
                // NumSides × multiplier full circles and horizAngle turns NumThicknessLerps ×
                // multiplier. Example: 2 sides, multiplier 1, 20 particles gives a step of 2π/10.
                float insetTurnsOut = (Rand.Next(burstData.NumSidesMin, burstData.NumSidesMax) * MathHelper.TwoPi * amountMultiplier) / (float)amount;
                float insetNumThicknessLerps = (Rand.Next(burstData.NumThicknessLerpsMin, burstData.NumThicknessLerpsMax) * MathHelper.TwoPi * amountMultiplier) / (float)amount;
                float horizAngle = 0;
                // Starting outAngle at π/2 makes the first cosine 0, so the first particle sits at
                // thickness.
                float outAngle = MathHelper.PiOver2;
                float radiusLerp;
                Vector2 burstPosition = new Vector2(position.X, position.Z);
                Vector2 offset = new Vector2(inertia.X * invCount, inertia.Z * invCount);
                // Taken before the sign flip, so it stays positive and the sign carries into
                // lengthLerpRatio.
                float maxLengthReciprocal = 1.0f / Math.Max(MathUtil.Epsilon, maxLength);
                float lengthLerpRatio = 0;

                maxLength *= direction;
                thickness *= direction;
                for (int i = 0; i < amount; i++)
                {
                    // A cosine product in -1..1 used as the lerp amount. Negative values
                    // extrapolate past thickness, away from maxLength.
                    radiusLerp = MathHelper.Lerp(thickness, maxLength, (float)(Math.Cos(outAngle) * Math.Cos(horizAngle)));
                    Position.X = burstPosition.X + perpendicular.X * radiusLerp;
                    Position.Y = 0;
                    Position.Z = burstPosition.Y + perpendicular.Y * radiusLerp;

                    lengthLerpRatio = radiusLerp * maxLengthReciprocal;
                    // Speed along the perpendicular scales with the offset relative to maxLength.
                    VelocityDirection.X = perpendicular.X * lengthLerpRatio;
                    VelocityDirection.Z = perpendicular.Y * lengthLerpRatio;
                    // Each particle moves one equal step, inertia / amount, further along the
                    // segment.
                    burstPosition.X += offset.X;
                    burstPosition.Y += offset.Y;

                    outAngle += insetTurnsOut;
                    horizAngle += insetNumThicknessLerps;
                    ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref Inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                }
            }
        }
    }
}
