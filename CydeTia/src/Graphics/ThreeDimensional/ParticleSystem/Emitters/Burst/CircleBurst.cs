/*
 * Spawns a ring-shaped burst of particles in the horizontal XZ plane around a point. Burst first
 * copies the burst data's colour ranges, multiplied by colorMultiplier, into ParticleCreator's
 * static colour fields. It then rolls one radius range, rotation, ring count, lerp power and
 * particle count for the whole burst. The chosen BurstDistribution places each particle, reusing
 * the static Position and VelocityDirection vectors and passing them by ref to
 * ParticleCreator.CreateParticle, so the colours must already be set when that loop starts. Rand
 * and both vectors are static, so concurrent calls would share them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst {
    /// <summary>
    /// A burst can create one or many particles in a random pattern in all places in a circle
    /// </summary>
    public static class CircleBurst {
        /// <summary>
        /// One generator shared by every burst for all of the random choices below.
        /// </summary>
        private static Random Rand = new Random();
        /// <summary>
        /// Scratch vectors rewritten for each particle; VelocityDirection.Y is never assigned in
        /// this class, so every velocity direction keeps a Y of zero and stays in the XZ plane.
        /// </summary>
        private static Vector3 Position;
        private static Vector3 VelocityDirection;

        /// <summary>
        /// Only the Y of position is copied unchanged to every particle, and inertia is forwarded
        /// untouched to each CreateParticle call. scaleMultiplier scales both radii and is also
        /// forwarded, amountMultiplier scales the particle count, and the remaining multipliers
        /// only pass through.
        /// </summary>
        public static void Burst(ref Vector3 position, ref Vector3 inertia, BurstData burstData,
            Color colorMultiplier, float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier,
            int rotateToVelocityDirection) {

            // Particle properties from burst data
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            // These colour ranges stay set on ParticleCreator even when the burst goes on to spawn
            // nothing.
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            float innerRadiusMin = burstData.InnerRadiusMin;
            float innerRadiusMax = burstData.InnerRadiusMax;
            float outerRadiusMin = burstData.OuterRadiusMin;
            float outerRadiusMax = burstData.OuterRadiusMax;
            float burstRotationMin = burstData.BurstRotationMin;
            float burstRotationMax = burstData.BurstRotationMax;
            int burstNumThicknessLerpsMin = burstData.NumThicknessLerpsMin;
            int burstNumThicknessLerpsMax = burstData.NumThicknessLerpsMax;
            float burstLerpPowerMin = burstData.LerpPowerMin;
            float burstLerpPowerMax = burstData.LerpPowerMax;
            int burstAmountMin = burstData.AmountMin;
            int burstAmountMax = burstData.AmountMax;

            // Calculated based on top settings
            float innerRadius = MathHelper.Lerp(innerRadiusMin, innerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float outerRadius = MathHelper.Lerp(outerRadiusMin, outerRadiusMax, (float)Rand.NextDouble()) * scaleMultiplier;
            float burstRotation = MathHelper.Lerp(burstRotationMin, burstRotationMax, (float)Rand.NextDouble());
            // Rand.Next excludes its maximum, so NumThicknessLerpsMin 2 and Max 5 yield 2, 3 or 4
            // rings.
            int burstNumThicknessLerps = Rand.Next(burstNumThicknessLerpsMin, burstNumThicknessLerpsMax);
            float burstLerpPower = MathHelper.Lerp(burstLerpPowerMin, burstLerpPowerMax, (float)Rand.NextDouble());
            // The count is rolled with an exclusive maximum and truncated after scaling: AmountMin
            // 10, AmountMax 20 and a multiplier of 0.5 give between 5 and 9 particles.
            int amount = (int)(Rand.Next(burstAmountMin, burstAmountMax) * amountMultiplier);

            // A zero or negative count, for example a small amount times a multiplier below one,
            // ends the burst before any particle is made.
            if (amount <= 0) return;

            switch (burstData.BurstDistribution) {

                // Same probability of getting location anywhere between inner/outer radius
                case BurstDistribution.Random: {
                    for (int i = 0; i < amount; i++) {
                        // The angle is uniform over the whole circle, and the same unit direction
                        // serves as both position offset and velocity direction, so particles fly
                        // straight out from the centre.
                        double angle = MathHelper.TwoPi * Rand.NextDouble();
                        float sin = (float)Math.Cos(angle);
                        float cos = (float)Math.Sin(angle);
                        // The radius is uniform between the two radii, which packs more particles
                        // per unit area near the inner edge than near the outer one.
                        float radius = MathHelper.Lerp(innerRadius, outerRadius, (float)Rand.NextDouble());

                        Position.X = position.X + sin * radius;
                        Position.Y = position.Y;
                        Position.Z = position.Z + cos * radius;

                        VelocityDirection.X = sin;
                        VelocityDirection.Z = cos;

                        ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData,
                            scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                    }
                    break;
                }

                // Equal angular distance between each particle location on the circle
                case BurstDistribution.EqualAngleInterval: {

                    // Angular step between neighbours, e.g. amount 4 gives a quarter turn;
                    // Math.Max guards the division, though amount is already positive here.
                    float deltaAngle = MathHelper.TwoPi / Math.Max(1, amount);
                    float sin = (float)Math.Cos(deltaAngle);
                    float cos = (float)Math.Sin(deltaAngle);

                    // Starting direction from burstRotation; a rotation of 0 gives (1, 0, 0).
                    Vector3 average = new Vector3((float)Math.Cos(burstRotation), 0,
                        (float)-Math.Sin(burstRotation));
                    Vector3 direction = new Vector3();

                    for (int i = 0; i < amount; i++) {
                        // Rotates the previous direction by deltaAngle within the XZ plane, so the
                        // first particle lands one step past the starting direction and, after
                        // amount steps, the last lands back on it.
                        direction.X = (float)(average.X * sin + average.Z * -cos);
                        direction.Z = (float)(average.X * cos + average.Z * sin);

                        float radius = MathHelper.Lerp(innerRadius, outerRadius, (float)Rand.NextDouble());
                        
                        Position.X = position.X + direction.X * radius;
                        Position.Y = position.Y;
                        Position.Z = position.Z + direction.Z * radius;

                        VelocityDirection.X = direction.X;
                        VelocityDirection.Z = direction.Z;

                        ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia,
                            burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        // Carrying the direction forward makes each step rotate from the previous
                        // particle rather than from the start.
                        average.X = direction.X;
                        average.Z = direction.Z;

                    }
                    break;
                }

                // Equal difference between each radius among all the thickenss decreasing circles
                case BurstDistribution.EqualThicknessInterval: {
                        // Rounds the count up to a multiple of the ring count so every ring gets
                        // the same share: amount 10 with 3 rings becomes 12, four per ring.
                        if (amount % burstNumThicknessLerps != 0)
                            amount += burstNumThicknessLerps - (amount % burstNumThicknessLerps);

                        int amountPerRadius = amount / Math.Max(1, burstNumThicknessLerps);
                        // With a single ring this is held at 1, so that ring sits at the inner
                        // radius.
                        float numThicknessLerps1 = (float)Math.Max(1, burstNumThicknessLerps - 1);

                        for (int j = 0; j < burstNumThicknessLerps; j++) {
                            // Ring j sits at fraction (j / (rings - 1)) raised to the power,
                            // between inner and outer; with 3 rings and power 2 the fractions are
                            // 0, 0.25 and 1, so a power above one crowds rings toward the inner
                            // radius.
                            float currentRadius = MathHelper.Lerp(innerRadius, outerRadius, (float)Math.Pow(j / numThicknessLerps1, burstLerpPower));
                            for (int i = 0; i < amountPerRadius; i++) {

                                // Within a ring only the radius is fixed; each angle is still
                                // random.
                                double angle = MathHelper.TwoPi * Rand.NextDouble();
                                float sin = (float)Math.Cos(angle);
                                float cos = (float)Math.Sin(angle);

                                Position.X = position.X + sin * currentRadius;
                                Position.Y = position.Y;
                                Position.Z = position.Z + cos * currentRadius;

                                VelocityDirection.X = sin;
                                VelocityDirection.Z = cos;

                                ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia,
                                    burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                            }
                        }
                        break;
                }

                // combination of Equal Angle and Equal thickness
                case BurstDistribution.EqualInterval: {

                    // Multiplying by the ring count makes the loop circle the centre that many
                    // times: amount 12 with 3 rings gives a quarter-turn step, four particles per
                    // turn over three turns.
                    float deltaAngle = burstNumThicknessLerps * MathHelper.TwoPi / Math.Max(1, amount);
                    float sin = (float)Math.Cos(deltaAngle);
                    float cos = (float)Math.Sin(deltaAngle);

                    Vector3 average = new Vector3((float)Math.Cos(burstRotation), 0,
                        (float)-Math.Sin(burstRotation));
                    Vector3 direction = new Vector3();

                    float radius;

                    for (int i = 0; i < amount; i++) {
                        direction.X = (float)(average.X * sin + average.Z * -cos);
                        direction.Z = (float)(average.X * cos + average.Z * sin);

                        // The radius grows with i / amount raised to burstLerpPower, giving a
                        // spiral that starts at the inner radius and stops short of the outer one
                        // because i never reaches amount; with amount 12 and power 1 the last
                        // fraction is 11/12.
                        radius = MathHelper.Lerp(innerRadius, outerRadius, (float)Math.Pow(i / (float)amount, burstLerpPower));
                        Position.X = position.X + direction.X * radius;
                        Position.Y = position.Y;
                        Position.Z = position.Z + direction.Z * radius;

                        VelocityDirection.X = direction.X;
                        VelocityDirection.Z = direction.Z;

                        ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia,
                            burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                        average.X = direction.X;
                        average.Z = direction.Z;

                    }
                    break;
                }
            }
        }
    }
}
