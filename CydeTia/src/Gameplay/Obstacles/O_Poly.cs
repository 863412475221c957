/*
 * Turns a closed polygon of attach nodes into an obstacle for steering, occlusion and overlap
 * correction rather than physical bouncing. The constructor copies the node positions into Points
 * and splits the obstruct types two ways: the polygon keeps every type except Laser and Teleport,
 * while its edge capsules keep every type except Pathfinding. It then builds a bounding circle or
 * rectangle from the convex hull, registers one thin capsule per edge with ClientManager and
 * builds PathNodes. CourseCorrect and CheckOcclusionAmount detect crossings with a ray test and
 * then route around the polygon with FindPath over PathNodes; AddToPartitions places the polygon
 * using the bounding shape's extents.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Microsoft.Xna.Framework;

using CydeTia.Gameplay.Factions;
using CydeTia.Interfaces;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.LineSystem;


#endregion

namespace CydeTia.Gameplay.Obstacles
{
    /// <summary>
    /// Implements a complex collision method with collision resolution by the path of probabilities
    /// instead of a physically correct method.
    /// </summary>
    public class O_Poly : Obstacle
    {
        /// <summary>
        /// Flag to cut out the lines if need be
        /// </summary>
        private const bool Debug = false;
        private static Color ConvexHullTint = new Color(0, 0, 255, 200);
        private static Color ActualHullTint = new Color(0, 255, 0, 255);

        private static Color ActiveBoundingTint = new Color(0, 255, 0, 30);
        private static float DebugWidth = 2;

        /// <summary>
        /// Vertex positions in input order; each consecutive pair, plus the last-to-first pair,
        /// forms one edge.
        /// </summary>
        public Vector2[] Points;

        /// <summary>
        /// Assigned once during construction to either an O_Ball or an O_Rect; AddToPartitions
        /// reads its extents.
        /// </summary>
        public Obstacle BoundingObstacle = null;

        /// <summary>
        /// Corner nodes built from Points after the capsules are created, searched by FindPath when
        /// steering or measuring occlusion.
        /// </summary>
        public List<PathNode> PathNodes;

        public O_Poly(List<EntityAttachNode> points, ObstacleMaterialType material, FactionType[] factions, ObstructType[] obstructs)
            : base(null, material)
        {
            Target = points.First();
            Points = new Vector2[points.Count];
            for (int i = 0; i < Points.Length; ++i)
            {
                Points[i] = points[i].GetPosition2D();
            }
            // Two separate copies so each list can be filtered on its own; for example [Laser,
            // Pathfinding] leaves [Pathfinding] for the polygon and [Laser] for the capsules.
            List<ObstructType> boundingObstructTypes = obstructs.ToList();
            List<ObstructType> obstaclesObstructTypes = obstructs.ToList();
            // Walks backwards so RemoveAt does not shift an unvisited element into the index just
            // checked.
            for (int i = boundingObstructTypes.Count - 1; i >= 0; --i)
            {
                if (boundingObstructTypes[i] == ObstructType.Laser ||
                    boundingObstructTypes[i] == ObstructType.Teleport)
                {
                    boundingObstructTypes.RemoveAt(i);
                }
            }
            for (int i = obstaclesObstructTypes.Count - 1; i >= 0; --i)
            {
                if (obstaclesObstructTypes[i] == ObstructType.Pathfinding)
                {
                    obstaclesObstructTypes.RemoveAt(i);
                }
            }

            this.Factions = factions;
            this.ObstructTypes = boundingObstructTypes.ToArray();
            // Must run after Points is filled, because the hull, capsules and path nodes are all
            // computed from Points.
            this.InitializeBoundingObstacleAndCapsules(material, obstaclesObstructTypes.ToArray(), points);
        }

        private void InitializeBoundingObstacleAndCapsules(ObstacleMaterialType material, ObstructType[] obstructs, List<EntityAttachNode> points)
        {
            List<Vector2> convexHullPoints = MathUtil.GetConvexHullPoints(Points);
            RectangleRay potentialBBOx = MathUtil.GetMinAreaRectOfConvexHull(convexHullPoints);
            // Two candidate circles, one fitted with the help of the rectangle and one from the
            // hull alone; Circle.Min keeps the smaller.
            Circle potentialBall = MathUtil.GetMinAreaCircle(potentialBBOx, convexHullPoints);
            Circle potentialBall2 = MathUtil.GetMinAreaCircle(convexHullPoints);
            potentialBall = Circle.Min(potentialBall, potentialBall2);

            // Whichever shape covers less area becomes the bounding obstacle; on equal area the
            // rectangle is used.
            if (potentialBall.Area < potentialBBOx.Area)
            {
                //use Ball
                BoundingObstacle = new O_Ball(ClientManager.AddIANode(potentialBall.Position, Vector2.Zero, Vector2.Zero, potentialBall.Radius, float.MaxValue),
                    potentialBall.Radius, material);
            }
            else
            {
                bool debugDraw = false;
                //use BBox
                BoundingObstacle = new O_Rect(LineBatch.AddDirLine(potentialBBOx.Position, potentialBBOx.Direction,
                    potentialBBOx.Length, potentialBBOx.Width, float.MaxValue, Color.Red, LineDataManager.SolidAlpha, 1, 1, 1, debugDraw),
                    material, true, true);

            }
            this.ShowBoundingObstacles(BoundingObstacle);

            // Starting from the last vertex makes the first edge the closing one; with three
            // points the edges are (2,0), (0,1), (1,2).
            int prevPointIndex = Points.Length - 1;
            Vector2 lineTemp = new Vector2();
            Vector2 lineVec = new Vector2();
            for (int i = 0; i < Points.Length; ++i)
            {
                lineTemp = Points[prevPointIndex];
                lineVec.X = Points[i].X - lineTemp.X;
                lineVec.Y = Points[i].Y - lineTemp.Y;
                float capsuleLength = (float)Math.Sqrt(lineVec.X * lineVec.X + lineVec.Y * lineVec.Y);
                lineVec.X = lineVec.X / capsuleLength;
                lineVec.Y = lineVec.Y / capsuleLength;
                // Each capsule starts at the earlier vertex, points along the unit edge direction
                // and has radius Epsilon, so it behaves as a line segment; it is attached to the
                // earlier vertex's node.
                O_Capsule c = new O_Capsule(lineTemp, lineVec, capsuleLength, MathUtil.Epsilon, material, points[prevPointIndex]);
                // Registered with the polygon's factions but with the capsule obstruct list, which
                // has Pathfinding removed.
                ClientManager.AddObstacle(c, this.Factions, false, obstructs);

                ShowCapsule(c);

                prevPointIndex = i;
            }

            PathNodes = MathUtil.CreatePolyPathNodes(Points);
        }

        [Conditional("DEBUG")]
        private void ShowCapsule(O_Capsule c)
        {
        }

        [Conditional("DEBUG")]
        private void ShowBoundingObstacles(Obstacle o)
        {
        }

        [Conditional("DEBUG")]
        private void ShowConvexHull(List<Vector2> hull)
        {
        }

        public override Waypoint CourseCorrect(Vector2 currentPosition, Vector2 currentVelocity,
            float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection)
        {
            bool intersects;
            // Tests the straight segment from the current position to the desired waypoint against
            // the polygon.
            Vector2 intersect = MathUtil.RayPolyIntersection(currentPosition, desiredWaypoint.Position, out intersects, Points);

            if (intersects)
            {
                float thisIntersection = (intersect - currentPosition).Length();

                // shortestIntersection is shared by reference across obstacles, so only the
                // nearest blocking obstacle rewrites the waypoint.
                if (thisIntersection < shortestIntersection)
                {
                    shortestIntersection = thisIntersection;
                    List<PathNode> path = MathUtil.FindPath(currentPosition, desiredWaypoint.Position, PathNodes, Points);

                    // Needs the start node, the next corner and the corner after it; shorter paths
                    // leave the waypoint untouched.
                    if (path.Count > 2)
                    {
                        PathNode currentNode = path[0];
                        PathNode nextNode = path[1];
                        PathNode nextCornerNode = path[2];

                        // Offsets the target outward along the corner's normal by the agent radius
                        // so its body clears the corner.
                        desiredWaypoint.Position = nextNode.Position + nextNode.Normal * radius;

                        //apply velocity weight change
                        float mitigation = 1.0f / (maxAcceleration * 1.5f);

                        Vector2 cornerToCornerVector = nextCornerNode.Position - desiredWaypoint.Position;
                        float cornerToCornerVectorLength = (float)Math.Sqrt(cornerToCornerVector.X * cornerToCornerVector.X +
                            cornerToCornerVector.Y * cornerToCornerVector.Y) + MathUtil.Epsilon;
                        cornerToCornerVector.X = cornerToCornerVector.X / cornerToCornerVectorLength;
                        cornerToCornerVector.Y = cornerToCornerVector.Y / cornerToCornerVectorLength;

                        Vector2 cornerToDestVector = desiredWaypoint.Position - currentNode.Position;
                        float cornerToDestVectorLength = (float)Math.Sqrt(cornerToDestVector.X * cornerToDestVector.X +
                            cornerToDestVector.Y * cornerToDestVector.Y) + MathUtil.Epsilon;
                        cornerToDestVector.X = cornerToDestVector.X / cornerToDestVectorLength;
                        cornerToDestVector.Y = cornerToDestVector.Y / cornerToDestVectorLength;

                        // One minus the cosine between the two directions, capped at 1, so the
                        // value lies in 0..1 and is 0 when the next leg continues straight on.
                        float cornerDot = Math.Min(1 - (cornerToCornerVector.X * cornerToDestVector.X +
                            cornerToCornerVector.Y * cornerToDestVector.Y), 1);

                        //add bias for moving it to the edge of the poly
                        float destfComp = cornerToDestVector.X * currentVelocity.X + cornerToDestVector.Y * currentVelocity.Y;

                        // Sign times square keeps the direction of the velocity component but
                        // grows with its magnitude; component 3, mitigation 1/3 and cornerDot 0.5
                        // give 1.5, pulling the waypoint 1.5 back toward the start node.
                        float destfCorrection = Math.Sign(destfComp) * destfComp * destfComp * mitigation * cornerDot;
                        desiredWaypoint.Position -= cornerToDestVector * destfCorrection;


                        //sneak around the corner to avoid going straight into it
                        Vector2 fakeDest = SVector2.Normalize(nextNode.Normal - cornerToCornerVector);

                        destfComp = -fakeDest.X * currentVelocity.X + -fakeDest.Y * currentVelocity.Y;


                        // Same signed square, doubled, using the velocity component opposite
                        // fakeDest, so the push outward grows with speed.
                        float fakeDestfCorrection = Math.Sign(destfComp) * destfComp * destfComp * mitigation;
                        fakeDestfCorrection *= 2;
                        desiredWaypoint.Position += fakeDest * fakeDestfCorrection;

                        DrawPathAdjust(currentPosition, desiredWaypoint.Position);
                    }
                }
            }

            return desiredWaypoint;
        }

        public override float CheckOcclusionAmount(Vector2 viewPosition, Vector2 viewVelocity,
            float viewRadius, float maxAccelartion, Vector2 targetPosition, Vector2 targetVelocity)
        {
            if (MathUtil.RayPolyIntersects(viewPosition, targetPosition, Points))
            {
                List<PathNode> path = MathUtil.FindPath(viewPosition, targetPosition, this.PathNodes, this.Points);
                // Extra distance caused by going around: for a straight distance of 10 and a final
                // node G of 14 the result is 4.
                return path[path.Count - 1].G - (targetPosition - viewPosition).Length();
            }
            else
            {
                return 0;
            }
        }

        [Conditional("DEBUG")]
        private void DrawPath(List<PathNode> path, float width, Color tint, float duration)
        {
        }

        [Conditional("DEBUG")]
        private void DrawPathAdjust(Vector2 node, Vector2 dest)
        {
        }

        /// <summary>
        /// This obstacle does not predict impact times; it always returns float.MinValue.
        /// </summary>
        public override float GetTimeToCollision(Vector2 position, Vector2 velocity, float radius, float timeRemaining)
        {
            return float.MinValue;
        }

        public override Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse)
        {
            // No physical response: position is returned unchanged with zero impulse.
            collisionPoint = position;
            impulse = 0;
            return position;
        }

        public override Vector2 CorrectCollisionOverlap(Vector2 position, float radius)
        {
            return MathUtil.BallCenterInPolyCollisionCorrection(position, radius, Points);
        }

        public override bool CheckBallCollision(ref BoundingSphere sphere)
        {
            // The sphere's X and Z become the 2D point and its radius is ignored, so only a center
            // inside the polygon counts as a hit.
            return MathUtil.PointInPoly(new Vector2(sphere.Center.X, sphere.Center.Z), Points);
        }

        public override float GetDistanceOfRayRectCollision(Vector2 position, Vector2 direction, float length, float width)
        {
            return float.MinValue;
        }

        /// <summary>
        /// Registers this polygon, not the bounding obstacle, using the bounding shape's position
        /// and size.
        /// </summary>
        public override void AddToPartitions()
        {
            if (BoundingObstacle is O_Rect)
            {
                O_Rect r = BoundingObstacle as O_Rect;
                ClientManager.AddObstacleToPartitions(this, r.Position, r.Direction, r.Length, r.Width);
            }
            else
            {
                O_Ball b = BoundingObstacle as O_Ball;
                ClientManager.AddObstacleToPartitions(this, b.Position, b.Radius);
            }

        }
    }
}
