/*
 * Implements a circular obstacle with a Position, a Radius and the inherited Velocity. It answers
 * each obstacle query (steering correction, occlusion, collision time and response, overlap
 * correction, sphere and ray tests, partitioning, outline points) mostly by passing these values
 * to MathUtil ball helpers. Position is either read once from a target or given directly.
 */
using System;
using System.Collections.Generic;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Util;
using CydeTia.Interfaces;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Graphics.ThreeDimensional;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.WaypointSystem
{
    public class O_Ball : Obstacle
    {
        /// <summary>
        /// Radius of the circle in the same 2D space as Position.
        /// </summary>
        public float Radius;

        public O_Ball(IAnimated target, float radius, ObstacleMaterialType material = ObstacleMaterialType.Metal)
            : base(target, material)
        {
            // The target's position is copied once here and is not updated by this class
            // afterwards.
            Position = target.GetPosition2D();
            Radius = radius;
        }

        public O_Ball(Vector2 position, float radius, ObstacleMaterialType material = ObstacleMaterialType.Metal)
            : base(null, material)
        {
            Position = position;
            Radius = radius;
        }

        public override Waypoint CourseCorrect(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection)
        {
            return MathUtil.CourseCorrectBall(currentPosition, currentVelocity, maxAcceleration, radius, ref desiredWaypoint, ref shortestIntersection, Position, Velocity, Radius);
        }

        public override float CheckOcclusionAmount(Vector2 viewPosition, Vector2 viewVelocity, float viewRadius, float maxAccelartion, Vector2 targetPosition, Vector2 targetVelocity)
        {
            Vector2 diff = new Vector2();
            diff.X = targetPosition.X - Position.X;
            diff.Y = targetPosition.Y - Position.Y;
            float centerDistance = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
            // Occlusion depends only on how deep the target point lies inside the ball. With
            // Radius 100 and a target 30 from the centre the result is 70; outside the ball it is
            // 0.
            return Math.Max(0, Radius - centerDistance);
        }

        public override float GetTimeToCollision(Vector2 position, Vector2 velocity, float radius, float timeRemaining)
        {
            // Subtracting the ball's velocity and passing Vector2.Zero for it turns the test into
            // motion relative to a stationary ball.
            return MathUtil.BallToBallCollisionTime(position, new Vector2(velocity.X - Velocity.X, velocity.Y - Velocity.Y), radius, Position, Vector2.Zero, Radius, timeRemaining);
        }

        public override Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse)
        {
            // The response also uses relative velocity, and takes elasticity and friction from the
            // obstacle's material.
            return MathUtil.ResolveBallBallCollision(position, new Vector2(velocity.X - Velocity.X, velocity.Y - Velocity.Y), Position, Radius, Material.Elasticity, Material.Friction, out collisionPoint, out impulse);
        }

        public override Vector2 CorrectCollisionOverlap(Vector2 position, float radius)
        {
            return MathUtil.BallBallCollisionCorrection(position, radius, Position, Radius);
        }

        public override bool CheckBallCollision(ref BoundingSphere sphere)
        {
            // The sphere's X and Z coordinates map to the 2D X and Y of Position.
            return MathUtil.CircleCircleIntersection(new Vector2(sphere.Center.X, sphere.Center.Z), sphere.Radius, Position, Radius);
        }

        public override float GetDistanceOfRayRectCollision(Vector2 position, Vector2 direction, float length, float width)
        {
            return MathUtil.RectangleRayBallIntersection(new RectangleRay(position, direction, length, width), new BoundingSphere(new Vector3(Position.X, 0, Position.Y), Radius));
        }

        public override void AddToPartitions()
        {
            // The partition radius grows by the ball's speed times TimeSmoothMultiplier to cover
            // its movement.
            ClientManager.AddObstacleToPartitions(this, Position, Radius + (float)Math.Sqrt(Velocity.X * Velocity.X + Velocity.Y * Velocity.Y) * ClientManager.TimeSmoothMultiplier);
        }

        public override void GetBoundingPoints(List<Vector2> output)
        {
            // The segment count is 0.06 * Radius rounded, but never below 8; Radius 100 gives 8
            // and Radius 500 gives 30.
            int segments = (int)MathUtil.RoundToNearestMultipleOf(Math.Max(8, 60 * Radius * 0.001f), 1);

            float currentAngle = 0;
            // Equal angular steps put the points evenly around the circle, starting at angle 0.
            float angleWidth = (float)(2 * Math.PI) / segments;

            for(int i = 0; i < segments; i++)
            {
                output.Add(new Vector2(Position.X + Radius * (float)Math.Cos(currentAngle), Position.Y + Radius * (float)Math.Sin(currentAngle)));
                currentAngle += angleWidth;
            }
        }
    }
}
