/*
 * Models a circular obstacle whose solid part is a ring of half-width EdgeThickness around the
 * circumference, not a filled disc. The constructor copies the target's position and velocity, and
 * every query below reads these copies. Pathing, collision timing, bounce, overlap push-out and
 * ray hits are passed to MathUtil helpers, each given the circle's centre and radius plus the edge
 * thickness. Partition registration and bounding-point generation size the circle from the same
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Obstacles;
using CydeTia.Interfaces;
using CydeTia.Util;

namespace CydeTia.Gameplay.WaypointSystem
{
	public class O_Circle : Obstacle
	{
		/// <summary>
		/// Also the cutoff in GetBoundingPoints: an edge no thicker than this is outlined by one
		/// ring of points, a thicker one by two.
		/// </summary>
		protected const float DefaultEdgeThickness = 10;
		public float Radius;
		public float EdgeThickness;

		public O_Circle(IAnimated target, float radius, ObstacleMaterialType material = ObstacleMaterialType.Metal, float edgeThickness = DefaultEdgeThickness)
			: base(target, material)
		{
			this.Position = target.GetPosition2D();
			// This velocity is used by course correction, collision timing and bounce, and it
			// widens the partition radius.
			this.Velocity = target.GetVelocity2D();
			this.Radius = radius;
			this.EdgeThickness = edgeThickness;
		}

		override public Waypoint CourseCorrect(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection)
		{
			// The mover's radius is widened by EdgeThickness so the corrected course keeps clear
			// of the edge as well as the circle line.
			return MathUtil.CourseCorrectCircle(currentPosition, currentVelocity, maxAcceleration, radius + EdgeThickness, ref desiredWaypoint, ref shortestIntersection, this.Position, this.Velocity, this.Radius);
		}
		override public float CheckOcclusionAmount(Vector2 viewPosition, Vector2 viewVelocity, float viewRadius, float maxAccelartion, Vector2 targetPosition, Vector2 targetVelocity)
		{
			Vector2 diff = new Vector2();

			diff.X = targetPosition.X - this.Position.X;
			diff.Y = targetPosition.Y - this.Position.Y;

			float centerDist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
			// Reports how deep the target sits inside the circle, clamped at 0: with Radius 100, a
			// target 30 from the centre gives 70 and one outside gives 0.
			return Math.Max(0, this.Radius - centerDist);

		}
		override public float GetTimeToCollision(Vector2 position, Vector2 velocity, float radius, float timeRemaining)
		{

			return MathUtil.BallToCircleCollisionTime(position, velocity, radius, this.Position, this.Velocity, this.Radius, EdgeThickness, timeRemaining);
		}
		override public Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse)
		{
			// The mover's velocity is made relative to the circle's before the bounce is worked
			// out.
			return MathUtil.ResolveBallCircleCollision(position, new Vector2(velocity.X - this.Velocity.X, velocity.Y - this.Velocity.Y), this.Position, this.Radius, EdgeThickness, this.Material.Elasticity, this.Material.Friction, out collisionPoint, out impulse);
		}
		override public Vector2 CorrectCollisionOverlap(Vector2 position, float radius)
		{
			return MathUtil.BallCircleCollisionCorrection(position, radius, this.Position, this.Radius, EdgeThickness);
		}
		override public bool CheckBallCollision(ref BoundingSphere sphere)
		{
			Vector2 diff = new Vector2();

			diff.X = sphere.Center.X - this.Position.X;
			// The 3D sphere's Z maps to the obstacle's 2D Y, since the play plane is X/Z.
			diff.Y = sphere.Center.Z - this.Position.Y;

			float centerDist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
			// A ring test, not a disc test: with Radius 100, sphere radius 5 and edge 10, a centre
			// 90 out gives |−10| ≤ 15, a hit, but a centre at 0 gives 100 > 15, so a sphere
			// sitting deep inside does not collide.
			return Math.Abs(centerDist - this.Radius) <= sphere.Radius + EdgeThickness;

		}
		override public float GetDistanceOfRayRectCollision(Vector2 position, Vector2 direction, float length, float width)
		{
			return MathUtil.RectangleRayCirlceIntersection(new RectangleRay(position, direction, length, width + EdgeThickness), new BoundingSphere(new Vector3(this.Position.X, 0, this.Position.Y), this.Radius));
		}

		#region Partitioning
		override public void AddToPartitions()
		{
			// The partition radius grows by speed times TimeSmoothMultiplier, so the circle is
			// also registered where it may reach while moving.
			ClientManager.AddObstacleToPartitions(this, this.Position, this.Radius + EdgeThickness + (float)Math.Sqrt(this.Velocity.X * this.Velocity.X + this.Velocity.Y * this.Velocity.Y) * ClientManager.TimeSmoothMultiplier);
		}
		#endregion

		public override void GetBoundingPoints(List<Vector2> output)
		{
			// One point per roughly 16.7 units of radius with at least 8: Radius 500 gives 30
			// points, and any radius up to about 133 gives 8.
			int pointCount = (int)MathUtil.RoundToNearestMultipleOf(Math.Max(8f, 60f * this.Radius * 0.001f), 1);
			float radAngle = 0;
			float radStepAmount = (float)(Math.PI * 2 / pointCount);
			int i;

			//Just generate points along a circle.
			if (EdgeThickness <= DefaultEdgeThickness)
			{
				for (i = 0; i < pointCount; i++)
				{
					output.Add(new Vector2(Position.X + Radius * (float)Math.Cos(radAngle), Position.Y + Radius * (float)Math.Sin(radAngle)));
					radAngle += radStepAmount;
				}
			}

			//But if the circle is thick we have to create two circles.
			else
			{
				float r = Radius - EdgeThickness;
				// Using <= adds a final point at a full turn, repeating the first point so the
				// ring is closed.
				for (i = 0; i <= pointCount; i++)
				{
					output.Add(new Vector2(Position.X + r * (float)Math.Cos(radAngle), Position.Y + r * (float)Math.Sin(radAngle)));
					radAngle += radStepAmount;
				}

				// The angle is reset so the outer ring starts at the same angle as the inner one.
				radAngle = 0;
				r = Radius + EdgeThickness;
				for (i = 0; i <= pointCount; i++)
				{
					output.Add(new Vector2(Position.X + r * (float)Math.Cos(radAngle), Position.Y + r * (float)Math.Sin(radAngle)));
					radAngle += radStepAmount;
				}
			}
		}
	}
}
