/*
 * Models a cone-shaped region attached to an animated target: the apex is at Position, the axis
 * follows the target's facing, the reach is Length and the half-angle is ConeAngle. Its
 * collision-response members return neutral values, so it acts only through steering and sensing.
 * CourseCorrect checks whether the straight path to a desired waypoint crosses one of the cone's
 * two edges or its far arc, and returns a detour waypoint for the nearest such crossing.
 * CheckBallCollision tests a sphere against the cone in the XZ plane. Setting ConeAngle fills the
 * cached trigonometry that both of these use.
 */
using System;
using Microsoft.Xna.Framework;
using CydeTia.Util;
using CydeTia.Interfaces;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.WaypointSystem
{
    public class O_Cone : Obstacle
    {
        public Vector2 Direction;
        public float Length;

        private float _ConeAngle;
        public float ConeAngle
        {
            get
            {
                return _ConeAngle;
            }
            set
            {
                // Sin stores sin(-angle). Passing Sin gives one edge and passing -Sin gives the
                // mirror edge about Direction.
                _ConeAngle = value;
                Cos = (float)Math.Cos(value);
                Sin = (float)Math.Sin(-value);
                Tan = (float)Math.Tan(value);
            }
        }

        private float Cos, Sin, Tan;

        public O_Cone(IAnimated target, float length, float coneAngle, ObstacleMaterialType material = ObstacleMaterialType.Metal)
            : base(target, material)
        {
            // The apex is taken from the target once here; InnerUpdate refreshes only Direction.
            Position = target.GetPosition2D();
            Length = length;
            // Assigned through the property so the cached Cos, Sin and Tan are filled before first
            // use.
            ConeAngle = coneAngle;
        }

        protected override bool InnerUpdate()
        {
            // Direction keeps its zero default until the first update.
            Direction = Target.GetFaceDirection();
            return base.InnerUpdate();
        }

        public override Waypoint CourseCorrect(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection)
        {
            // Works in the cone's frame by removing the obstacle's own velocity from the ship's.
            currentVelocity.X -= Velocity.X;
            currentVelocity.Y -= Velocity.Y;
            Vector2 diff = new Vector2();
            Vector2 unitVector = new Vector2();
            Vector2 upDir = new Vector2();
            Vector2 downDir = new Vector2();
            Vector2 diffToCircCenter = new Vector2();
            Vector2 newPosChangeNormal = new Vector2();
            Vector2 nPrime = new Vector2();
            #region IntersectionLogic
            diff.X = currentPosition.X - Position.X;
            diff.Y = currentPosition.Y - Position.Y;
            // Epsilon keeps the division finite when the ship sits on the apex. After this, diff
            // is the unit vector from apex to ship and magnitude is their distance.
            float magnitude = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y) + MathUtil.Epsilon;
            diff.X /= magnitude;
            diff.Y /= magnitude;
            float im, ip, orientation;
            // With a unit Direction, this is the cosine of the angle between the axis and the
            // ship. It is compared with Cos to tell whether the ship is inside the cone's angle.
            float angleDot = diff.X * Direction.X + diff.Y * Direction.Y;
            // Correction runs only for a ship outside the cone, beyond its angle or farther than
            // Length. A ship inside gets desiredWaypoint back unchanged.
            if (angleDot < Cos || magnitude > Length)
            {
                unitVector.X = desiredWaypoint.Position.X - currentPosition.X;
                unitVector.Y = desiredWaypoint.Position.Y - currentPosition.Y;
                float desiredMagnitude = (float)Math.Sqrt(unitVector.X * unitVector.X + unitVector.Y * unitVector.Y) + MathUtil.Epsilon;
                unitVector.X /= desiredMagnitude;
                unitVector.Y /= desiredMagnitude;
                RectangleRay ray = new RectangleRay(ref currentPosition, ref unitVector, desiredMagnitude, 1);
                upDir = MathUtil.RotateVector2(Direction, Cos, Sin);
                // Each edge is tested as a zero-width rectangle of length Length; the branch
                // checks below treat a negative time as no hit.
                ip = MathUtil.BallToRectCollisionTime(currentPosition, unitVector, radius, Position, upDir, Length, 0, desiredMagnitude);
                downDir = MathUtil.RotateVector2(Direction, Cos, -Sin);
                im = MathUtil.BallToRectCollisionTime(currentPosition, unitVector, radius, Position, downDir, Length, 0, desiredMagnitude);
                // Distance along the path to the circle of radius Length around the apex, which
                // contains the cone's far arc.
                orientation = MathUtil.RectangleRayCirlceIntersection(ray, Position, Length);
                if (orientation > 0)
                {
                    diffToCircCenter.X = (currentPosition.X + unitVector.X * orientation) - Position.X;
                    diffToCircCenter.Y = (currentPosition.Y + unitVector.Y * orientation) - Position.Y;
                    // The hit point lies on the circle of radius Length, so dividing by Length
                    // gives the cosine of its angle from the axis. Hits outside the cone's angle
                    // are discarded by setting the result to -1.
                    if ((diffToCircCenter.X * Direction.X + diffToCircCenter.Y * Direction.Y) / Length < Cos)
                    {
                        orientation = -1;
                    }
                }
                // Each of the three branches fires only for the smallest positive crossing that
                // also beats the caller's shortestIntersection. That value is then lowered so
                // later obstacles must be nearer still.
                if (orientation < shortestIntersection && orientation > 0 && (orientation < im || im < 0) && (orientation < ip || ip < 0))
                {
                    // Braking distance v²/(2a) for the speed at which the ship closes on the apex;
                    // it pushes the waypoint outward along diff. For example, v = 10 and a = 5
                    // give 10.
                    float subtraction = Math.Max(-(diff.X * currentVelocity.X + diff.Y * currentVelocity.Y), 0);
                    float td = subtraction * subtraction / (2 * maxAcceleration);
                    Vector2 missingTimeVelocity = diff * td;
                    shortestIntersection = orientation;
                    newPosChangeNormal.X = angleDot * Direction.X;
                    newPosChangeNormal.Y = angleDot * Direction.Y;
                    // nPrime is the part of diff perpendicular to the axis, normalised. It points
                    // toward the side of the axis the ship is on.
                    nPrime.X = diff.X - newPosChangeNormal.X;
                    nPrime.Y = diff.Y - newPosChangeNormal.Y;
                    float nPrimeMagnitude = (float)Math.Sqrt(nPrime.X * nPrime.X + nPrime.Y * nPrime.Y) + MathUtil.Epsilon;
                    nPrime.X /= nPrimeMagnitude;
                    nPrime.Y /= nPrimeMagnitude;
                    diffToCircCenter.X += Position.X;
                    diffToCircCenter.Y += Position.Y;
                    float dist = Length * angleDot;
                    // The arc hit point is shifted sideways by Length times the ship's axis
                    // cosine, plus the braking offset.
                    return new Waypoint(new Vector2(diffToCircCenter.X + nPrime.X * (dist) + missingTimeVelocity.X, diffToCircCenter.Y + nPrime.Y * (dist) + missingTimeVelocity.Y));
                }
                if (im < shortestIntersection && im > 0 && (im < orientation || orientation < 0) && (im < ip || ip < 0))
                {
                    Vector2 perpVector = new Vector2(-Direction.Y, Direction.X);
                    // Speed against perpVector, turned into a braking distance that pushes the
                    // waypoint along perpVector.
                    float temp = Math.Max(0, currentVelocity.X * -perpVector.X + currentVelocity.Y * -perpVector.Y);
                    float td = temp * temp / (2 * maxAcceleration);
                    Vector2 missingTimeVelocity = perpVector * td;
                    shortestIntersection = im;
                    // If the path runs along the edge's direction, the detour aims at the edge's
                    // far end. Otherwise it aims at the apex, again plus the braking offset.
                    if ((unitVector.X * downDir.X + unitVector.Y * downDir.Y) > 0)
                    {
                        return new Waypoint(Position + downDir * Length + missingTimeVelocity, desiredWaypoint.Radius, desiredWaypoint.Index, 0);
                    }
                    else
                    {
                        return new Waypoint(Position + missingTimeVelocity, desiredWaypoint.Radius, desiredWaypoint.Index, 0);
                    }
                }
                if (ip < shortestIntersection && ip > 0 && (ip < im || im < 0) && (ip < orientation || orientation < 0))
                {
                    Vector2 perpVector = new Vector2(Direction.Y, -Direction.X);
                    float temp = Math.Max(0, currentVelocity.X * -perpVector.X + currentVelocity.Y * -perpVector.Y);
                    float td = temp * temp / (2 * maxAcceleration);
                    Vector2 missingTimeVelocity = perpVector * td;
                    shortestIntersection = ip;
                    if ((unitVector.X * upDir.X + unitVector.Y * upDir.Y) > 0)
                    {
                        return new Waypoint(Position + upDir * Length + missingTimeVelocity, desiredWaypoint.Radius, desiredWaypoint.Index, 0);
                    }
                    else
                    {
                        return new Waypoint(Position + missingTimeVelocity, desiredWaypoint.Radius, desiredWaypoint.Index, 0);
                    }
                }
            }
            #endregion IntersectionLogic

            // No crossing beat shortestIntersection, so the desired waypoint stands.
            return desiredWaypoint;
        }

        public override float GetTimeToCollision(Vector2 position, Vector2 velocity, float radius, float timeRemaining)
        {
            // This and the other collision members return neutral values: no time, unchanged
            // velocity and position, no ray hit.
            return -1;
        }

        public override Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse)
        {
            collisionPoint = new Vector2();
            impulse = 0;
            return velocity;
        }

        public override Vector2 CorrectCollisionOverlap(Vector2 position, float radius)
        {
            return position;
        }

        public override bool CheckBallCollision(ref BoundingSphere sphere)
        {
            // The sphere's X and Z become the 2D point, matching the plane in which the cone is
            // tested.
            return MathUtil.CircleConeCollision(new Vector2(sphere.Center.X, sphere.Center.Z), sphere.Radius, Position, Direction, Length, Cos, Sin);
        }

        public override float GetDistanceOfRayRectCollision(Vector2 position, Vector2 direction, float length, float width)
        {
            return -1;
        }

        /// <summary>
        /// This adds the obstacle to the appropriate partition for less collision testing for every ship. Can be a massive performance gain later on.
        /// </summary>
        public override void AddToPartitions()
        {
            // Every point of the cone lies within Length of the apex, so that radius covers the
            // whole shape.
            ClientManager.AddObstacleToPartitions(this, Position, Length);
        }
    }
}
