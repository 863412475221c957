/*
 * A capsule obstacle: a rect described by Position, Direction, Length and Width, plus circles of
 * radius Width centred on Position and ECapPos. The shape is copied from an IAnimated target or
 * given explicitly. When the obstacle is dynamic, InnerUpdate re-reads the target's shape on every
 * update. Steering, occlusion, time-of-impact, response, overlap correction, ray tests and
 * partition registration each combine MathUtil's rect and circle helpers. GetTimeToCollision
 * records which part was struck in CollisionType and ResolveCollision reads it, so they must run
 * in that order.
 */
#region using

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Gameplay.Obstacles;

#endregion

namespace CydeTia.Gameplay.WaypointSystem
{
    public class O_Capsule : Obstacle
    {
        #region Variables

        /// <summary>
        /// ECapPos lies Direction * Length from Position, so the distance between the cap centres
        /// equals Length only when Direction has unit length.
        /// </summary>
        public Vector2 Direction;
        public float Length;
        /// <summary>
        /// Width is used as the radius of both cap circles and as the rect width in every check
        /// below.
        /// </summary>
        public float Width;

        /// <summary>
        /// The centre of the end cap. It is recomputed from Position, Direction and Length in both
        /// constructors and in InnerUpdate.
        /// </summary>
        public Vector2 ECapPos;

        /// <summary>
        /// The part struck by the last collision that GetTimeToCollision found. A negative result
        /// there leaves the previous value in place.
        /// </summary>
        private CapsuleCollisionType CollisionType;

        #endregion

        #region Initialization

        public O_Capsule(IAnimated target, ObstacleMaterialType material = ObstacleMaterialType.Metal)
            : base(target, material)
        {
            // With a null target the base is still built, but the shape fields keep their default
            // zero values.
            if (target == null)
                return;

            Position = target.GetPosition2D();
            Direction = target.GetFaceDirection();
            // Length is taken from the target's radius and Width from its approximate volume.
            Length = target.GetRadius();
            Width = target.GetApproximateVolume();

            ECapPos = Position + Direction * Length;
        }

        /// <summary>
        /// The base receives no target. Target is assigned afterwards, so InnerUpdate can follow it
        /// if the obstacle is dynamic.
        /// </summary>
        public O_Capsule(Vector2 position, Vector2 direction, float length, float width, ObstacleMaterialType material = ObstacleMaterialType.Metal, IAnimated target = null)
            : base(null, material)
        {
            Position = position;
            Direction = direction;
            Length = length;
            Width = width;

            ECapPos = Position + Direction * Length;

            Target = target;
        }

        #endregion

        #region Logic

        protected override bool InnerUpdate()
        {
            bool result = base.InnerUpdate();

            // Only a dynamic obstacle with a target follows that target. Position is not read from
            // the target here, and ECapPos is rebuilt from the current Position.
            if (Target != null && IsDynamic)
            {
                Direction = Target.GetFaceDirection();
                Length = Target.GetRadius();
                Width = Target.GetApproximateVolume();

                // ECapPos is updated one component at a time, in place.
                ECapPos.X = Position.X + Direction.X * Length;
                ECapPos.Y = Position.Y + Direction.Y * Length;
            }

            return result;
        }

        /// <summary>
        /// The rect is tested first. The caps are tested only if the rect test left
        /// shortestIntersection unchanged. The returned waypoint is desiredWaypoint after any
        /// changes the helpers made through the ref.
        /// </summary>
        public override Waypoint CourseCorrect(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection)
        {
            // A copy of the incoming distance, compared after the rect test to see whether that
            // test changed it.
            float shortestCheck = shortestIntersection;

            //Check the general area.
            MathUtil.CourseCorrectRect(
                currentPosition,
                currentVelocity,
                maxAcceleration,
                radius,
                ref desiredWaypoint,
                ref shortestIntersection,
                Position,
                Direction,
                Velocity,
                Length,
                Width);

            //Check the caps.
            if (shortestCheck == shortestIntersection)
            {
                // Both caps use the capsule's Velocity and the radius Width.
                MathUtil.CourseCorrectBall(currentPosition, currentVelocity, maxAcceleration, radius, ref desiredWaypoint, ref shortestIntersection, Position, Velocity, Width);
                MathUtil.CourseCorrectBall(currentPosition, currentVelocity, maxAcceleration, radius, ref desiredWaypoint, ref shortestIntersection, ECapPos, Velocity, Width);
            }

            return desiredWaypoint;
        }

        public override float CheckOcclusionAmount(Vector2 viewPosition, Vector2 viewVelocity, float viewRadius, float maxAccelartion, Vector2 targetPosition, Vector2 targetVelocity)
        {
            // Occlusion is computed from the rect alone, and the end circles are not counted.
            return MathUtil.RectOcclusion(viewPosition, viewVelocity, viewRadius, maxAccelartion, targetPosition, targetVelocity, Position, Direction, Length, Width);
        }

        public override float GetTimeToCollision(Vector2 position, Vector2 velocity, float radius, float timeRemaining)
        {
            //Get the relative velocity.
            velocity.X -= Velocity.X;
            velocity.Y -= Velocity.Y;

            //Check the base cap.
            float col1 = MathUtil.BallToBallCollisionTime(position, velocity, radius, Position, Vector2.Zero, Width, timeRemaining);
            //Check the end cap.
            float col2 = MathUtil.BallToBallCollisionTime(position, velocity, radius, ECapPos, Vector2.Zero, Width, timeRemaining);
            //Check the rect.
            float col3 = MathUtil.BallToRectCollisionTime(position, velocity, radius, Position, Direction, Length, Width, timeRemaining);

            //Get the time remaining.
            float result = MathUtil.GetMinumumPositiveDistance(MathUtil.GetMinumumPositiveDistance(col1, col2), col3);

            //Set the colliduin type if there was a collision.
            if (result >= 0f)
            {
                // Comparing in this order sends ties to Base first, then End, then Rect.
                if (result == col1)
                    CollisionType = CapsuleCollisionType.Base;
                else if (result == col2)
                    CollisionType = CapsuleCollisionType.End;
                else
                    CollisionType = CapsuleCollisionType.Rect;
            }

            //Return the result.
            return result;
        }

        public override Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse)
        {
            // The caller's velocity is made relative to the obstacle before resolving, as in
            // GetTimeToCollision.
            velocity.X -= Velocity.X;
            velocity.Y -= Velocity.Y;

            // Both outputs are zeroed so the default branch, which returns the relative velocity
            // unchanged, still assigns every out parameter.
            collisionPoint = new Vector2();
            impulse = 0f;

            switch (CollisionType)
            {
                case CapsuleCollisionType.Rect:
                    return MathUtil.ResolveBallRectCollision(position, velocity, Position, Direction, Width, Material.Elasticity, Material.Friction, out collisionPoint, out impulse);
                case CapsuleCollisionType.Base:
                    return MathUtil.ResolveBallBallCollision(position, velocity, Position, Width, Material.Elasticity, Material.Friction, out collisionPoint, out impulse);
                case CapsuleCollisionType.End:
                    return MathUtil.ResolveBallBallCollision(position, velocity, ECapPos, Width, Material.Elasticity, Material.Friction, out collisionPoint, out impulse);
                default :
                    return velocity;
            }
        }

        /// <summary>
        /// The point is pushed out of the base circle, then the end circle, then the rect, each
        /// step starting from the previous result. A later step can therefore move a point that an
        /// earlier step just corrected.
        /// </summary>
        public override Vector2 CorrectCollisionOverlap(Vector2 position, float radius)
        {
            //Base
            position = MathUtil.BallBallCollisionCorrection(position, radius, Position, Width);

            //End
            position = MathUtil.BallBallCollisionCorrection(position, radius, ECapPos, Width);

            //Rect.
            return MathUtil.RectBallCollisionCorrection(position, radius, Position, Direction, Length, Width);
        }

        #endregion

        #region Collisions

        /// <summary>
        /// The 3D sphere is flattened onto the XZ plane. Its Z maps to the capsule's Y, matching
        /// the Vector3(X, 0, Y) mapping used in GetDistanceOfRayRectCollision.
        /// </summary>
        public override bool CheckBallCollision(ref BoundingSphere sphere)
        {
            //Define the rect.
            RectangleRay rect = new RectangleRay(ref Position, ref Direction, Length, Width);

            //Define the center of the circle.
            Vector2 sPos = new Vector2(sphere.Center.X, sphere.Center.Z);

            return MathUtil.RectangleRayBallIntersection(rect, ref sphere) > 0f ||
                    MathUtil.CircleCircleIntersection(sPos, sphere.Radius, Position, Width) ||
                    MathUtil.CircleCircleIntersection(sPos, sphere.Radius, ECapPos, Width);
        }

        /// <summary>
        /// Returns the distance along a ray of the given width to the nearest part. Both caps are
        /// tested as spheres at height 0. The body uses the ray width as the moving radius and the
        /// ray length as the time limit.
        /// </summary>
        public override float GetDistanceOfRayRectCollision(Vector2 position, Vector2 direction, float length, float width)
        {
            float base1 = MathUtil.RectangleRayBallIntersection(new RectangleRay(position, direction, length, width), new BoundingSphere(new Vector3(Position.X, 0, Position.Y), Width));
            float base2 = MathUtil.RectangleRayBallIntersection(new RectangleRay(position, direction, length, width), new BoundingSphere(new Vector3(ECapPos.X, 0, ECapPos.Y), Width));
            float col = MathUtil.BallToRectCollisionTime(position, direction, width, Position, Direction, Length, Width, length);

            return MathUtil.GetMinumumPositiveDistance(col, MathUtil.GetMinumumPositiveDistance(base1, base2));
        }

        #endregion

        #region Partition Stuff

        /// <summary>
        /// Each part is registered separately: the two cap circles by centre and radius, and the
        /// rect by its full shape.
        /// </summary>
        public override void AddToPartitions()
        {
            ClientManager.AddObstacleToPartitions(this, Position, Width);
            ClientManager.AddObstacleToPartitions(this, ECapPos, Width);
            ClientManager.AddObstacleToPartitions(this, Position, Direction, Length, Width);
        }

        public override void GetBoundingPoints(System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> output)
        {
            // Capsules with Width of at least 20 get a rounded outline. Narrower ones are reduced
            // to their two cap centres.
            if (Width >= 20f)
            {
                // The point count is 60 * Width / 1000 with a floor of 8, rounded to a multiple of
                // 2 so it splits evenly between the caps. For example, Width 200 gives max(8, 12)
                // = 12 points, 30 degrees apart, and Width 20 gives 8.
                int numPoints = (int)MathUtil.RoundToNearestMultipleOf(Math.Max(8f, 60f * Width * 0.001f), 2);
                float increment = MathHelper.TwoPi / (float)numPoints;

                float incX = (float)Math.Cos(increment);
                float incY = -(float)Math.Sin(increment);

                // The walk starts a quarter turn plus one step away from Direction, on the base
                // cap. The cosine and negated sine above advance it by one increment per
                // RotateVector2 call.
                Vector2 currentPoint = MathUtil.RotateVector2(Direction, MathHelper.PiOver2 + increment);

                //This only gets half the points.
                for (int i = 0; i < numPoints / 2 - 1; i++)
                {
                    // Places numPoints / 2 - 1 points around the base cap, so 12 points give 5
                    // here.
                    output.Add(new Vector2(Position.X + Width * currentPoint.X, Position.Y + Width * currentPoint.Y));
                    currentPoint = MathUtil.RotateVector2(currentPoint, incX, incY);
                }

                //Adds the first half of the enclosing rect.
                output.Add(new Vector2(Position.X + Width * currentPoint.X, Position.Y + Width * currentPoint.Y));
                // Paired with the previous point, the same offset taken at ECapPos forms one
                // straight side of the body.
                output.Add(new Vector2(ECapPos.X + Width * currentPoint.X, ECapPos.Y + Width * currentPoint.Y));

                //This gets the second half of the points.
                currentPoint = MathUtil.RotateVector2(currentPoint, incX, incY);
                for (int i = 0; i < numPoints / 2 - 1; i++)
                {
                    // Continues the turn around the end cap from where that side left off.
                    output.Add(new Vector2(ECapPos.X + Width * currentPoint.X, ECapPos.Y + Width * currentPoint.Y));
                    currentPoint = MathUtil.RotateVector2(currentPoint, incX, incY);
                }

                //Add the final circle point with the final rectangle point to close it off.
                output.Add(new Vector2(ECapPos.X + Width * currentPoint.X, ECapPos.Y + Width * currentPoint.Y));
                // The last end-cap point and its twin at the base close the other side. For 12
                // points the list gains 5 + 2 + 5 + 2 = 14 entries.
                output.Add(new Vector2(Position.X + Width * currentPoint.X, Position.Y + Width * currentPoint.Y));
            }
            else
            {
                output.Add(Position);
                output.Add(ECapPos);
            }
        }

        #endregion
    }
}
