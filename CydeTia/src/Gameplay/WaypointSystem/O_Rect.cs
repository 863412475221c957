/*
 * Models a rectangular obstacle for steering, occlusion and collision. The rectangle is defined by
 * a base Position, a Direction, a Length along that direction and a Width measured out to each
 * side. Two optional O_Capsule caps with no target of their own run across the base and far edges.
 * UpdateCaps lays the caps out from the rect after construction and after every InnerUpdate, so
 * they move only when the rect does. Each query runs the matching MathUtil rectangle routine and
 * then consults the caps, and GetTimeToCollision records in CollidedObstacle which shape was hit
 * first so that a following ResolveCollision call can send the response to it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.WaypointSystem
{
    public class O_Rect : Obstacle
    {
        // instance
        public Vector2 Direction;
        public float Length;
        /// <summary>
        /// Half of the extent across Direction: UpdateCaps places the base edge from Position +
        /// normal * Width to Position - normal * Width, a total span of 2 * Width.
        /// </summary>
        public float Width;

        // caps
        public O_Capsule BaseCap;
        /// <summary>
        /// Targetless capsules covering the base and far edges; each is null when its constructor
        /// flag is false, and every method checks for that before use.
        /// </summary>
        public O_Capsule EndCap;

        // helper
        Obstacle CollidedObstacle;

        // constructors
        public O_Rect(IAnimated target,
            ObstacleMaterialType material = ObstacleMaterialType.Metal, 
            bool baseCap = true, bool endCap = true)
            : base(target, material)
        {
            // Geometry is read from the target: Length from its radius and Width from its
            // approximate volume, the same mapping InnerUpdate repeats on each update.
            Position = target.GetPosition2D();
            Direction = target.GetFaceDirection();
            Length = target.GetRadius();
            Width = target.GetApproximateVolume();

            if (baseCap)
                BaseCap = new O_Capsule(null, material);
            if (endCap)
                EndCap = new O_Capsule(null, material);

            // Caps must be laid out only after all four geometry fields are set, because their
            // positions depend on each of them.
            UpdateCaps();
        }
        /// <summary>
        /// Builds a rect from explicit geometry with no target, so InnerUpdate returns early and
        /// never changes it.
        /// </summary>
        public O_Rect(Vector2 position, Vector2 direction, float length, float width, 
            ObstacleMaterialType material = ObstacleMaterialType.Metal, bool baseCap = true, bool endCap = true)
            : base(null, material)
        {
            Position = position;
            Direction = direction;
            Length = length;
            Width = width;

            if (baseCap)
                BaseCap = new O_Capsule(null, material);
            if (endCap)
                EndCap = new O_Capsule(null, material);

            UpdateCaps();
        }

        // IAnimated
        // update
        protected override bool InnerUpdate()
        {
            // Without a target there is nothing to follow, so the base update and the cap layout
            // are both skipped.
            if (Target == null)
                return false;

            // Shape fields are refreshed before the base update, which may clear Target when it is
            // no longer live and, for dynamic obstacles, copies Position and Velocity.
            Direction = Target.GetFaceDirection();
            Length = Target.GetRadius();
            Width = Target.GetApproximateVolume();

            bool baseresult = base.InnerUpdate();

            // Runs even when the base reports that the target is gone, so the caps always match
            // the latest Position.
            UpdateCaps();

            return baseresult;
        }

        private void UpdateCaps()
        {
            // normal is Direction turned a quarter turn, (x, y) -> (-y, x). Example: Position
            // (0,0), Direction (1,0), Width 5 and Length 20 give normal (0,1), pos (0,5), len 10
            // and dif (0,-10), so BaseCap spans (0,5) to (0,-5) and EndCap spans (20,5) to
            // (20,-5).
            Vector2 normal;
            normal = new Vector2();
            normal.X = -Direction.Y;
            normal.Y = Direction.X;

            Vector2 pos;
            pos = new Vector2();
            pos.X = Position.X + normal.X * Width;
            pos.Y = Position.Y + normal.Y * Width;

            // Flipping the normal makes each cap run from the +Width side to the -Width side.
            normal.X = normal.X * -1;
            normal.Y = normal.Y * -1;
            float len = Width + Width; ;
            Vector2 dif;
            dif = new Vector2();
            dif.X = normal.X * len;
            dif.Y = normal.Y * len;

            if (BaseCap != null)
            {
                BaseCap.Position = pos;
                // Caps copy the rect's velocity, which GetTimeToCollision and ResolveCollision
                // rely on when they pass the caps the unadjusted velocity.
                BaseCap.Velocity = Velocity;
                BaseCap.Direction = normal;
                BaseCap.Length = len;

                BaseCap.ECapPos.X = BaseCap.Position.X + dif.X;
                BaseCap.ECapPos.Y = BaseCap.Position.Y + dif.Y;
                BaseCap.Width = 0f;
            }
            if (EndCap != null)
            {
                // The end cap is the base cap shifted Length along Direction.
                EndCap.Position.X = pos.X + Direction.X * Length;
                EndCap.Position.Y = pos.Y + Direction.Y * Length;
                EndCap.Velocity = Velocity;
                EndCap.Direction = normal;
                EndCap.Length = len;

                EndCap.ECapPos.X = EndCap.Position.X + dif.X;
                EndCap.ECapPos.Y = EndCap.Position.Y + dif.Y;
                EndCap.Width = 0f;
            }
        }

        // AI
        public override Waypoint CourseCorrect(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection)
        {
            // The MathUtil routine signals a closer hit by changing shortestIntersection, so an
            // unchanged value means the rect body set no new waypoint and the caps get their turn.
            float previousDist = shortestIntersection;

            MathUtil.CourseCorrectRect(currentPosition, currentVelocity, maxAcceleration, radius, ref desiredWaypoint, ref shortestIntersection,
                Position , Direction , Velocity , Length , Width);

            if (previousDist == shortestIntersection)
            {
                // try caps
                if (BaseCap != null)
                    BaseCap.CourseCorrect(currentPosition, currentVelocity, maxAcceleration, radius, ref desiredWaypoint, ref shortestIntersection);
                if (EndCap != null)
                    EndCap.CourseCorrect(currentPosition, currentVelocity, maxAcceleration, radius, ref desiredWaypoint, ref shortestIntersection);
            }

            return desiredWaypoint;
        }
        public override float CheckOcclusionAmount(Vector2 viewPosition, Vector2 viewVelocity, float viewRadius, float maxAccelartion, Vector2 targetPosition, Vector2 targetVelocity)
        {
            // Caps are tried only when the body shows no occlusion and Width exceeds 50; the end
            // cap is skipped once the base cap reports any occlusion.
            float occlusion = MathUtil.RectOcclusion(viewPosition, viewVelocity, viewRadius, maxAccelartion, targetPosition, targetVelocity,
                 Position, Direction, Length, Width);

            if (occlusion == 0 && Width > 50f)
            {
                // try caps
                if (BaseCap != null)
                    occlusion = BaseCap.CheckOcclusionAmount(viewPosition, viewVelocity, viewRadius, maxAccelartion, targetPosition, targetVelocity);
                if (EndCap != null && occlusion == 0)
                    occlusion = EndCap.CheckOcclusionAmount(viewPosition, viewVelocity, viewRadius, maxAccelartion, targetPosition, targetVelocity);
            }

            return occlusion;
        }

        // COLLISION
        public override float GetTimeToCollision(Vector2 position, Vector2 velocity, float radius, float timeRemaining)
        {
            // transform velocity by obstacle velocity
            velocity.X = velocity.X - Velocity.X;
            velocity.Y = velocity.Y - Velocity.Y;

            float time = MathUtil.BallToRectCollisionTime(position, velocity, radius, Position, Direction, Length, Width, timeRemaining);
            CollidedObstacle = this;

            if (BaseCap != null)
            {
                // Caps get the original velocity; their own Velocity is copied from this rect, so
                // they subtract the obstacle motion themselves.
                float baseTime = BaseCap.GetTimeToCollision(position, velocity + Velocity, radius, timeRemaining);
                // Times are compared by absolute value and ties go to the cap, with the end cap
                // winning a three-way tie over the base cap.
                if (Math.Abs(baseTime) <= Math.Abs(time))
                {
                    CollidedObstacle = BaseCap;
                    time = baseTime;
                }
            }
            if (EndCap != null)
            {
                float endTime = EndCap.GetTimeToCollision(position, velocity + Velocity, radius, timeRemaining);
                if (Math.Abs(endTime) <= Math.Abs(time))
                {
                    CollidedObstacle = EndCap;
                    time = endTime;
                }
            }

            return time;
        }
        public override Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse)
        {
            // transform velocity by obstacle velocity
            velocity.X = velocity.X - Velocity.X;
            velocity.Y = velocity.Y - Velocity.Y;

            // A cap gets the original velocity restored, matching how GetTimeToCollision queried
            // it; only the rect body uses the relative velocity.
            if (CollidedObstacle != this)
            {
                return CollidedObstacle.ResolveCollision(position, velocity + Velocity, mass, out collisionPoint, out impulse);
            }

            // The body response uses Position, Direction, Width and the material's elasticity and
            // friction; Length is not passed.
            return MathUtil.ResolveBallRectCollision(position, velocity, Position, Direction, Width, Material.Elasticity, Material.Friction, out collisionPoint, out impulse);
        }

        public override Vector2 CorrectCollisionOverlap(Vector2 position, float radius)
        {
            // Overlap is corrected against each cap first and the rect last, with each stage
            // taking the position returned by the one before.
            if (BaseCap != null)
                position = BaseCap.CorrectCollisionOverlap(position, radius);
            if (EndCap != null)
                position = EndCap.CorrectCollisionOverlap(position, radius);
            return MathUtil.RectBallCollisionCorrection(position, radius, Position, Direction, Length, Width);
        }
        public override bool CheckBallCollision(ref BoundingSphere sphere)
        {
            // A positive intersection result counts as a hit; zero or negative does not.
            RectangleRay rect = new RectangleRay(ref Position, ref Direction, Length, Width);
            return MathUtil.RectangleRayBallIntersection(rect, ref sphere) > 0;
        }
        public override float GetDistanceOfRayRectCollision(Vector2 position, Vector2 direction, float length, float width)
        {
            // Missing caps contribute float.MinValue. The body test reuses BallToRectCollisionTime
            // with direction as the velocity, width as the ball radius and length as the time
            // limit, and all three results are combined through GetMinumumPositiveDistance.
            float baseDist = float.MinValue;
            float endDist = float.MinValue;
            float mainDist = MathUtil.BallToRectCollisionTime(position, direction, width, Position, Direction, Length, Width, length);
            
            if (BaseCap != null)
                baseDist = BaseCap.GetDistanceOfRayRectCollision(position, direction,length,width);
            if (EndCap != null)
                endDist = EndCap.GetDistanceOfRayRectCollision(position, direction,length,width);

            return MathUtil.GetMinumumPositiveDistance(mainDist, MathUtil.GetMinumumPositiveDistance(baseDist, endDist));
        }
        public override void AddToPartitions()
        {
            // Only the rect body is registered; the caps are not added to partitions separately.
            ClientManager.AddObstacleToPartitions(this, Position, Direction, Length, Width);
        }

        // destruction
        public override void GetBoundingPoints(List<Vector2> output)
        {
            // Adds four points: two offset from Position by Width along normals derived from
            // Direction through MathUtil.RotateVector2, and two offset the same way from the far
            // end at Position + Direction * Length.
            Vector2 normal = MathUtil.RotateVector2(Direction, 0f, 1f);
            output.Add(new Vector2(Position.X + Width * normal.X, Position.Y + Width * normal.Y));
            normal = MathUtil.RotateVector2(normal, -1f, 0f);
            output.Add(new Vector2(Position.X + Width * normal.X, Position.Y + Width * normal.Y));
            output.Add(new Vector2(Position.X + Direction.X * Length + Width * normal.X, Position.Y + Direction.Y * Length + Width * normal.Y));
            normal = MathUtil.RotateVector2(normal, -1f, 0f);
            output.Add(new Vector2(Position.X + Direction.X * Length + Width * normal.X, Position.Y + Direction.Y * Length + Width * normal.Y));
        }
    }
}
