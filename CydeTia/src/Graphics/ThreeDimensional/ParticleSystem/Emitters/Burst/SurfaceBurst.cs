/*
 * Spawns a burst of particles from points on an IAnimated's surface. Burst first writes colour
 * ranges scaled by colorMultiplier into ParticleCreator's static colour fields before any particle
 * is created. It then picks a random particle count and, for each particle, a surface ray whose
 * start becomes the particle's position. The burst distribution decides how the velocity is
 * formed: from the ray direction, or from that point's offset from the surface centre scaled in
 * one of three ways. Position and VelocityDirection are static scratch fields reused for every
 * particle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeTia.Audio;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.SmartParams;
namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    public static class SurfaceBurst
    {
        private static Random Rand = new Random();
        private static Vector3 Position;
        private static Vector3 VelocityDirection;
        public static void Burst(IAnimated surface, ref Vector3 inertia, BurstData burstData, float speedMultiplier, Color colorMultiplier, float scaleMultiplier, float amountMultiplier, float lifetimeMultiplier, int rotateToVelocityDirection)
        {
            ParticleCreator.InitColorMin = DrawUtil.MultiplyColors(burstData.InitColorMin, colorMultiplier);
            ParticleCreator.InitColorMax = DrawUtil.MultiplyColors(burstData.InitColorMax, colorMultiplier);
            ParticleCreator.FinalColorMin = DrawUtil.MultiplyColors(burstData.FinalColorMin, colorMultiplier);
            ParticleCreator.FinalColorMax = DrawUtil.MultiplyColors(burstData.FinalColorMax, colorMultiplier);

            // Random.Next excludes the upper bound and the cast truncates, e.g. AmountMin 10,
            // AmountMax 20 and multiplier 0.5 give 5 to 9 particles.
            int amt = (int)(Rand.Next(burstData.AmountMin, burstData.AmountMax) * amountMultiplier);
            Ray ray;
            Vector3 surfaceCenter = surface.GetPosition();
            // The radius is floored at Epsilon so a zero-radius surface does not cause a division
            // by zero.
            float invRadius = 1 / Math.Max(MathUtil.Epsilon, surface.GetRadius());
            switch (burstData.BurstDistribution)
            {
                case BurstDistribution.Random:
                    for (int i = 0; i < amt; i++)
                    {
                        ray = surface.GetSurfaceRay();
                        Position = ray.Position;
                        // Speed follows the ray direction times speedMultiplier, without
                        // normalising the direction.
                        VelocityDirection.X = ray.Direction.X * speedMultiplier;
                        VelocityDirection.Y = ray.Direction.Y * speedMultiplier;
                        VelocityDirection.Z = ray.Direction.Z * speedMultiplier;
                        ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                    }
                    break;
                case BurstDistribution.EqualThicknessInterval:
                    for (int i = 0; i < amt; i++)
                    {
                        ray = surface.GetSurfaceRay();
                        Position = ray.Position;
                        VelocityDirection.X = Position.X - surfaceCenter.X; VelocityDirection.Y = Position.Y - surfaceCenter.Y; VelocityDirection.Z = Position.Z - surfaceCenter.Z;
                        // Epsilon keeps the divisor above zero when the point sits at the centre,
                        // where the offset, and so the velocity, is zero.
                        float length = (float)(Math.Sqrt((VelocityDirection.X * VelocityDirection.X) + (VelocityDirection.Y * VelocityDirection.Y) + (VelocityDirection.Z * VelocityDirection.Z))) + MathUtil.Epsilon;
                        float recipLength = speedMultiplier / length;
                        //Mult dir by recipLength*length*invRadius
                        recipLength *= length * invRadius;
                        VelocityDirection.X *= recipLength; VelocityDirection.Y *= recipLength; VelocityDirection.Z *= recipLength;
                        ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                    }
                    break;
                case BurstDistribution.EqualAngleInterval:
                    for (int i = 0; i < amt; i++)
                    {
                        ray = surface.GetSurfaceRay();
                        Position = ray.Position;
                        VelocityDirection.X = Position.X - surfaceCenter.X; VelocityDirection.Y = Position.Y - surfaceCenter.Y; VelocityDirection.Z = Position.Z - surfaceCenter.Z;
                        float length = (float)(Math.Sqrt((VelocityDirection.X * VelocityDirection.X) + (VelocityDirection.Y * VelocityDirection.Y) + (VelocityDirection.Z * VelocityDirection.Z))) + MathUtil.Epsilon;
                        float recipLength = speedMultiplier / length;
                        //Mult dir by recipLength*(1-length*invRadius)
                        recipLength *= (1 - (length * invRadius));
                        VelocityDirection.X *= recipLength; VelocityDirection.Y *= recipLength; VelocityDirection.Z *= recipLength;
                        ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                    }
                    break;
                case BurstDistribution.EqualInterval:
                    for (int i = 0; i < amt; i++)
                    {
                        ray = surface.GetSurfaceRay();
                        Position = ray.Position;
                        VelocityDirection.X = Position.X - surfaceCenter.X; VelocityDirection.Y = Position.Y - surfaceCenter.Y; VelocityDirection.Z = Position.Z - surfaceCenter.Z;
                        float length = (float)(Math.Sqrt((VelocityDirection.X * VelocityDirection.X) + (VelocityDirection.Y * VelocityDirection.Y) + (VelocityDirection.Z * VelocityDirection.Z))) + MathUtil.Epsilon;
                        float recipLength = speedMultiplier / length;
                        // Every particle moves outward from the centre at speedMultiplier,
                        // whatever its distance.
                        VelocityDirection.X *= recipLength; VelocityDirection.Y *= recipLength; VelocityDirection.Z *= recipLength;
                        ParticleCreator.CreateParticle(ref Position, ref VelocityDirection, ref inertia, burstData, scaleMultiplier, lifetimeMultiplier, rotateToVelocityDirection);
                    }
                    break;
            }
        }
    }
}
