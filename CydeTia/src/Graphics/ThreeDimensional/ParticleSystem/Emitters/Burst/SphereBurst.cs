/*
 * Emits one burst of particles on or inside a spherical shell around a point, with the count,
 * radii and colours drawn at random from a BurstData's ranges. Colours are first pushed into
 * ParticleCreator's shared colour ranges. One of four distributions then picks a unit direction
 * and a radius for each particle, and CreateParticle receives centre plus radius times direction,
 * that direction and the inertia. Random scatters directions freely, EqualAngleInterval winds a
 * spiral downward from the top, EqualThicknessInterval fills concentric shells, and EqualInterval
 * lays out rows of latitude. All scratch state lives in static fields shared by every call.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    public static class SphereBurst
    {
        static readonly float PhiStart = 4.9741883f;
        /// <summary>
        /// The total elevation span covered by EqualInterval's rows.
        /// </summary>
        static readonly float FivePiOverSix = MathHelper.Pi * 5.0f / 6.0f;
        private static Random Rand = new Random();
        /// <summary>
        /// Scratch vectors rewritten for each particle and passed by ref to CreateParticle.
        /// </summary>
        private static Vector3 Position, VelocityDirection;
        private static Matrix Rotation;
        public static void Burst(ref Vector3 position, ref Vector3 inertia, BurstData burstData,
            Color colorMultiplier, float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier,
            int rotateToVelocityDirection)
        {
            // The colours are set before the amount check, so even a burst that emits nothing
            // leaves them changed.
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            // Random.Next excludes its upper bound, so the count lies in AmountMin to AmountMax-1
            // and is then scaled and truncated, e.g. 10 with a multiplier of 0.25 gives 2; zero or
            // less emits nothing.
            int amount = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);
            if (amount <= 0)
                return;
            // The inner and outer radii are each picked within their own range and scaled by
            // scaleMultiplier.
            float minRadius = MathHelper.Lerp(burstData.InnerRadiusMin, burstData.InnerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier,
                maxRadius = MathHelper.Lerp(burstData.OuterRadiusMin, burstData.OuterRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            switch (burstData.BurstDistribution)
            {
                case BurstDistribution.Random:
                    {
                        for (int i = 0; i < amount; i++)
                        {
                            // Two independent angles give a unit vector: cos of angle2 scales the
                            // XY circle and sin of angle2 gives Z.
                            double angle1 = Rand.NextDouble() * 2 * Math.PI;
                            double angle2 = Rand.NextDouble() * 2 * Math.PI;

                            double zFactor = Math.Cos(angle2);
                            VelocityDirection.X = (float)(Math.Cos(angle1) * zFactor);
                            VelocityDirection.Y = (float)(Math.Sin(angle1) * zFactor);
                            VelocityDirection.Z = (float)(Math.Sin(angle2));

                            // Each particle gets its own radius between the inner and outer
                            // values, which fills the shell's volume.
                            float radius = MathHelper.Lerp(minRadius, maxRadius, (float)Rand.NextDouble());
                            Position.X = (radius * VelocityDirection.X) + position.X;
                            Position.Y = (radius * VelocityDirection.Y) + position.Y;
                            Position.Z = (radius * VelocityDirection.Z) + position.Z;
                            ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData,
            scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        }
                        break;
                    }
                case BurstDistribution.EqualAngleInterval:
                    {
                        float rotation = MathHelper.Lerp(burstData.BurstRotationMin, burstData.BurstRotationMax, (float)Rand.NextDouble());

                        int sides = Rand.Next(burstData.NumSidesMin, burstData.NumSidesMax);
                        // The azimuth step makes the spiral wind 'sides' full turns while
                        // elevation steps by π/amount from π/2 (Z = 1) toward 3π/2 (Z near -1);
                        // e.g. amount 8 with sides 2 gives steps of π/2 and π/8.
                        double xzAngleBetweenPoints = (Math.PI * 2f * sides) / amount;
                        double yAngleBetweenPoints = MathHelper.Pi / amount;
                        double xzAngle = 0;
                        double yAngle = Math.PI / 2;

                        // One radius is used for every particle, so they all lie on a single
                        // shell.
                        float radius = MathHelper.Lerp(minRadius, maxRadius, (float)Rand.NextDouble());
                        // A rotation of 0 would give the identity matrix, so the else branch
                        // yields the same directions without transforming them.
                        if (rotation != 0f)
                        {
                            // The same angle is used for yaw, pitch and roll.
                            Rotation = Matrix.CreateFromYawPitchRoll(rotation, rotation, rotation);
                            for (int i = 0; i < amount; i++)
                            {
                                double zFactor = Math.Cos(yAngle);
                                VelocityDirection.X = (float)(Math.Cos(xzAngle) * zFactor);
                                VelocityDirection.Y = (float)(Math.Sin(xzAngle) * zFactor);
                                VelocityDirection.Z = (float)(Math.Sin(yAngle));
                                Vector3.Transform(ref VelocityDirection, ref Rotation, out VelocityDirection);

                                Position.X = (radius * VelocityDirection.X) + position.X;
                                Position.Y = (radius * VelocityDirection.Y) + position.Y;
                                Position.Z = (radius * VelocityDirection.Z) + position.Z;
                                ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData,
            scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                                xzAngle += xzAngleBetweenPoints;
                                yAngle += yAngleBetweenPoints;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < amount; i++)
                            {
                                double zFactor = Math.Cos(yAngle);
                                VelocityDirection.X = (float)(Math.Cos(xzAngle) * zFactor);
                                VelocityDirection.Y = (float)(Math.Sin(xzAngle) * zFactor);
                                VelocityDirection.Z = (float)(Math.Sin(yAngle));

                                Position.X = (radius * VelocityDirection.X) + position.X;
                                Position.Y = (radius * VelocityDirection.Y) + position.Y;
                                Position.Z = (radius * VelocityDirection.Z) + position.Z;
                                ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData,
                                    scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                                xzAngle += xzAngleBetweenPoints;
                                yAngle += yAngleBetweenPoints;
                            }
                        }
                        break;
                    }
                case BurstDistribution.EqualThicknessInterval:
                    {
                        // At least two shells, so numThicknesses - 1 is never zero in the radius
                        // step.
                        int numThicknesses = Math.Max(2, Rand.Next(burstData.NumThicknessLerpsMin, burstData.NumThicknessLerpsMax));
                        float lerpPower = MathHelper.Lerp(burstData.LerpPowerMin, burstData.LerpPowerMax, (float)Rand.NextDouble());
                        // Rounds amount up to a multiple of the shell count: 10 particles over 3
                        // shells becomes 12, with 4 per shell.
                        if (amount % numThicknesses != 0)
                            amount += numThicknesses - (amount % numThicknesses);
                        int particlesPerThickness = amount / numThicknesses;
                        float oneMinusNumThicknesses = numThicknesses - 1f;
                        for (int i = 0; i < numThicknesses; i++)
                        {
                            // Shell i uses (i/(n-1))^lerpPower, so shell 0 sits at minRadius and
                            // the last shell at maxRadius; a power above 1 packs the inner shells
                            // toward minRadius.
                            float radius = MathHelper.Lerp(minRadius, maxRadius, (float)Math.Pow(i / (oneMinusNumThicknesses), lerpPower));
                            for (int k = 0; k < particlesPerThickness; k++)
                            {
                                double angle1 = Rand.NextDouble() * 2 * Math.PI;
                                double angle2 = Rand.NextDouble() * 2 * Math.PI;

                                double zFactor = Math.Cos(angle2);
                                VelocityDirection.X = (float)(Math.Cos(angle1) * zFactor);
                                VelocityDirection.Y = (float)(Math.Sin(angle1) * zFactor);
                                VelocityDirection.Z = (float)(Math.Sin(angle2));

                                Position.X = (radius * VelocityDirection.X) + position.X;
                                Position.Y = (radius * VelocityDirection.Y) + position.Y;
                                Position.Z = (radius * VelocityDirection.Z) + position.Z;
                                ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia,burstData,
                                    scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                            }
                        }
                        break;
                    }
                case BurstDistribution.EqualInterval:
                    {
                        float rotation = MathHelper.Lerp(burstData.BurstRotationMin, burstData.BurstRotationMax, (float)Rand.NextDouble());
                        Rotation = Matrix.CreateFromYawPitchRoll(rotation, rotation, rotation);

                        // At least two rows, so sides - 1 is never zero in the elevation step.
                        int sides = Math.Max(2, Rand.Next(burstData.NumSidesMin, burstData.NumSidesMax));
                        // E.g. amount 10 with 4 sides becomes 12, giving 3 points per row.
                        amount += sides - (amount % sides);
                        int thicknesses = Math.Max(1, amount / sides);

                        // Each row spaces its points evenly around a full circle, and the rows
                        // step in elevation from PhiStart so that the first and last rows are 5π/6
                        // apart.
                        float xzAngleBetweenPoints = MathHelper.TwoPi / thicknesses;
                        float yAngleBetweenPoints = FivePiOverSix / (sides - 1);

                        float xzAngle;
                        float yAngle = PhiStart;
                        float radius = MathHelper.Lerp(minRadius, maxRadius, (float)Rand.NextDouble());

                        if (rotation != 0f)
                        {
                            for (int i = 0; i < sides; i++)
                            {
                                xzAngle = 0;
                                double zFactor = Math.Cos(yAngle);
                                float sinYAngle = (float)Math.Sin(yAngle);
                                for (int k = 0; k < thicknesses; k++)
                                {
                                    VelocityDirection.X = (float)(Math.Cos(xzAngle) * zFactor);
                                    VelocityDirection.Y = (float)(Math.Sin(xzAngle) * zFactor);
                                    VelocityDirection.Z = sinYAngle;
                                    Vector3.Transform(ref VelocityDirection, ref Rotation, out VelocityDirection);

                                    Position.X = (radius * VelocityDirection.X) + position.X;
                                    Position.Y = (radius * VelocityDirection.Y) + position.Y;
                                    Position.Z = (radius * VelocityDirection.Z) + position.Z;
                                    ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData,
                                        scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                                    xzAngle += xzAngleBetweenPoints;
                                }
                                yAngle += yAngleBetweenPoints;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < sides; i++)
                            {
                                xzAngle = 0;
                                double zFactor = Math.Cos(yAngle);
                                // Without rotation, Z depends only on the row, so it is computed
                                // once per row.
                                VelocityDirection.Z = (float)(Math.Sin(yAngle));
                                Position.Z = (radius * VelocityDirection.Z) + position.Z;
                                for (int k = 0; k < thicknesses; k++)
                                {
                                    VelocityDirection.X = (float)(Math.Cos(xzAngle) * zFactor);
                                    VelocityDirection.Y = (float)(Math.Sin(xzAngle) * zFactor);

                                    Position.X = (radius * VelocityDirection.X) + position.X;
                                    Position.Y = (radius * VelocityDirection.Y) + position.Y;
                                    ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData,
                                        scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                                    xzAngle += xzAngleBetweenPoints;
                                }
                                yAngle += yAngleBetweenPoints;
                            }
                        }
                        break;
                    }
            }
        }
    }
}
