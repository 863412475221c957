/*
 * Decides whether a particle burst should be spawned by testing a bounding sphere against the
 * creator's view frustum. CheckValid sizes that sphere from the burst's outer extent plus its
 * lifetime times the sum of its average particle speed and the camera's approach speed. Initialize
 * copies the staged BO_ and SBO_ values from ParticleCreator into an order, so those statics must
 * be set before it is called. SurfaceBurstOrder takes its extent and speed factor from an animated
 * surface and stages the surface position before the base copy. The static Sphere is shared and
 * overwritten by every CheckValid call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Gameplay;
using CydeTia.Util;
using CydeTia.Gameplay.Managers;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst
{
    public class BurstOrder
    {
        public BurstOrder() { }
        public static bool CheckValid(BurstOrder order)
        {
            if (order.ForceValid)
                return true;
            Sphere.Center = order.Position;
            // Example: outer bounds 2, LifetimeMax 3, LifetimeMultiplier 1, average speed 4 and
            // camera component 0 give a radius of 2 + 3 × 4 = 14.
            Sphere.Radius = order.GetOuterBounds() + order.BurstData.LifetimeMax * order.LifetimeMultiplier * (order.GetAverageSpeed() + order.GetCameraVelocityComponent());
            // Keeps the radius at least 1 when the bounds and speeds are tiny or negative.
            Sphere.Radius = Math.Max(1, Sphere.Radius);
            // Compares enum order, so this applies to every type declared after
            // NebularShift_Opaque.
            if (order.BurstData.Type > BurstType.NebularShift_Opaque)
            {
                // Grows the radius by half the horizontal inertia length and moves the centre half
                // of the inertia along X and Z, so the sphere covers drift in that direction.
                Sphere.Radius += (float)Math.Sqrt(order.Inertia.X * order.Inertia.X + order.Inertia.Z * order.Inertia.Z) * 0.5f;
                Sphere.Center.X += order.Inertia.X * 0.50f;
                Sphere.Center.Z += order.Inertia.Z * 0.50f;
            }
            return ParticleCreator.Frustrum.Contains(Sphere) != ContainmentType.Disjoint;
        }
        protected virtual float GetOuterBounds() { return BurstData.OuterRadiusMax * ScaleMultiplier; }
        /// <summary>
        /// Mean of the start and end speeds, e.g. SpeedMax 10 and EndVelocityRatio 0.2 give (10 +
        /// 2) / 2 = 6, before the multipliers are applied and the sign is dropped.
        /// </summary>
        protected float GetAverageSpeed() { return Math.Abs((BurstData.SpeedMax + BurstData.SpeedMax * BurstData.EndVelocityRatio) * 0.5f * GetSpeedMultiplier() * ScaleMultiplier); }
        protected virtual float GetSpeedMultiplier() { return 1.0f; }
        protected float GetCameraVelocityComponent()
        {
            Vector2 dir = new Vector2();
            dir.X = Position.X - CameraManager.ActiveCamera.Position.X;
            dir.Y = Position.Z - CameraManager.ActiveCamera.Position.Z;
            // The epsilon keeps the division finite when the camera sits at the burst's XZ
            // position.
            float length = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) + MathUtil.Epsilon;
            dir.X = dir.X / length;
            dir.Y = dir.Y / length;
            // Only camera motion toward the burst enlarges the sphere; motion away clamps to 0.
            return Math.Max(0, CameraManager.ActiveCamera.Velocity.X * dir.X + CameraManager.ActiveCamera.Velocity.Z * dir.Y) * 60.0f;
        }
        public static void Initialize(BurstOrder order)
        {
            order.Position = ParticleCreator.BO_Position;
            order.Inertia = ParticleCreator.BO_Inertia;
            order.BurstData = ParticleCreator.BO_BurstData;
            order.ColorMultiplier = ParticleCreator.BO_ColorMultiplier;
            order.ScaleMultiplier = ParticleCreator.BO_ScaleMultiplier;
            order.AmountMultiplier = ParticleCreator.BO_AmountMultiplier;
            order.LifetimeMultiplier = ParticleCreator.BO_LifetimeMultiplier;
            order.RotateToVelocityDirection = ParticleCreator.BO_RotateToVelocityDirection;
            order.ForceValid = ParticleCreator.BO_ForceValid;
        }

        public Vector3 Position;
        public Vector3 Inertia;
        public BurstData BurstData;
        public Color ColorMultiplier;
        public float ScaleMultiplier, AmountMultiplier, LifetimeMultiplier;
        public int RotateToVelocityDirection;
        public bool ForceValid;
        public static BoundingSphere Sphere = new BoundingSphere();
    }
    public class SurfaceBurstOrder : BurstOrder
    {
        public SurfaceBurstOrder() { }
        protected override float GetOuterBounds() { return Surface.GetRadius(); }
        protected override float GetSpeedMultiplier() { return SpeedMultiplier; }
        public static void Initialize(SurfaceBurstOrder order)
        {
            order.Surface = ParticleCreator.SBO_Surface;
            order.SpeedMultiplier = ParticleCreator.SBO_SpeedMultiplier;
            // Must run before the base Initialize, because that copies BO_Position into the order.
            ParticleCreator.BO_Position = order.Surface.GetPosition();
            BurstOrder.Initialize(order);
        }

        public Interfaces.IAnimated Surface;
        public float SpeedMultiplier;
    }
}
