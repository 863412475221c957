/*
 * Defines the base type for obstacles that steer, occlude, collide and sit in spatial partitions,
 * optionally following an IAnimated Target. Update takes a dynamic obstacle that has a target out
 * of its partitions, then runs InnerUpdate to refresh Position and Velocity from the target. It
 * re-adds the obstacle unless the target has died; in that case the target is dropped and true is
 * returned. Static parsers turn sorted attach-node keys into obstacles registered with
 * ClientManager and into waypoint groups. An event subscription tracks the creator entity, so the
 * obstacle can ignore that entity and what it owns until the entity is removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.LineSystem;

namespace CydeTia.Gameplay.WaypointSystem
{
    /// <summary>
    /// Subclasses supply the geometry queries, while the base handles target tracking, partition
    /// bookkeeping and ignoring the creator.
    /// </summary>
    public abstract class Obstacle : IAnimated, IMoveable, ILocation, IQuadTreeObject
    {
        // constants
        public const float CollideImpulseMediaThreshold = 2f;
        public const float RemoveScaleMod = 1.1f;
        public const float CorrectRadiusDelta = 0.1f;
        public const float NumCirclePointsPer1000Radius = 60f;
        public const int MinCirclePoints = 8;

        // static
        public static ObstructType[] ObstructAll;
        public static ObstructType[] ObstructWeapons;
        public static ObstructType[] ObstructAllButPath;
        public static Dictionary<ObstacleMaterialType, ObstacleMaterial> Materials;
        
        // instance
        public IAnimated Target;
        public Vector2 Position;
        public Vector2 Velocity;
        public ObstacleMaterial Material;
        public FactionType[] Factions;
        public ObstructType[] ObstructTypes;
        /// <summary>
        /// When set and a Target exists, Update re-buckets the obstacle in the partitions and
        /// InnerUpdate copies the target's position and velocity on each call.
        /// </summary>
        public bool IsDynamic;
        public float TimeSmoothOfLastAdd;

        // partitions
        public List<Ushort2> PartitionIndices;

        // destruction aggregators
        public ushort CreatorUID;

        // constructors
        public Obstacle(IAnimated target, ObstacleMaterialType material)
        {
            Target = target;
            // A null target gives CreatorUID 0, which skips the event subscription below and
            // disables ShouldIgnore.
            CreatorUID = (target != null) ? target.GetUID() : (ushort)0;
            // Throws if Materials has no entry for the requested type.
            Material = Materials[material];

            Velocity = Vector2.Zero;

            PartitionIndices = new List<Ushort2>();

            // attach delegate
            if (CreatorUID != 0)
                EventManager.OnEntityRemoved += OnCreatorRemove;
        }
        public bool Update()
        {
            // Entries are removed before the update and re-added after it, so a moving obstacle
            // lands in the cells for its new position; when InnerUpdate returns true, the obstacle
            // stays out of all partitions.
            bool needsPartitionUpdate = Target != null && IsDynamic;
            if (needsPartitionUpdate)
                RemoveFromPartitions();

            if (InnerUpdate())
                return true;

            if (needsPartitionUpdate)
                AddToPartitions();

            return false;
        }
        protected virtual bool InnerUpdate()
        {
            if (Target != null)
            {
                // Any result other than 1 detaches the target and returns true, which makes Update
                // skip re-adding the partitions.
                if (Target.IsLive() != 1)
                {
                    Target = null;
                    return true;
                }
                else if (IsDynamic)
                {
                    Position = Target.GetPosition2D();
                    Velocity = Target.GetVelocity2D();
                }
            }

            return false;
        }

        // abstract 
        public abstract Waypoint CourseCorrect(Vector2 currentPosition, Vector2 currentVelocity, float maxAcceleration, float radius, ref Waypoint desiredWaypoint, ref float shortestIntersection);
        /// <summary>
        /// Shapes that do not override this report no occlusion.
        /// </summary>
        public virtual float CheckOcclusionAmount(Vector2 viewPosition, Vector2 viewVelocity, float viewRadius, float maxAccelartion, Vector2 targetPosition, Vector2 targetVelocity) { return 0; }
        public abstract float GetTimeToCollision(Vector2 position, Vector2 velocity, float radius, float timeRemaining);
        public abstract Vector2 ResolveCollision(Vector2 position, Vector2 velocity, float mass, out Vector2 collisionPoint, out float impulse);
        public abstract Vector2 CorrectCollisionOverlap(Vector2 position, float radius);
        public abstract bool CheckBallCollision(ref BoundingSphere sphere);
        public abstract float GetDistanceOfRayRectCollision(Vector2 position, Vector2 direction, float length, float width);
        public abstract void AddToPartitions();

        public virtual void GetBoundingPoints(List<Vector2> output)
        {
            // derivatives may add more points for a more accurate radius
        }

        // IAnimated
        public int IsLive()
        {
            return Target.IsLive();
        }
        public ushort GetUID()
        {
            // cannot be killed and cannot kill
            return 0;
        }
        public Ray GetSurfaceRay()
        {
            return Target.GetSurfaceRay();
        }
        public float Visibility()
        {
            return 1f;
        } 

        // IAnimated & IMoveable
        public Vector3 GetVelocity()
        {
            return Target.GetVelocity();
        }
        public Vector2 GetVelocity2D()
        {
            return Target.GetVelocity2D();
        }
        /// <summary>
        /// Maps the 3D X and Z onto the 2D X and Y and writes this obstacle's own Velocity, whereas
        /// the getters read the target's velocity.
        /// </summary>
        public void SetVelocity(Vector3 velocity)
        {
            Velocity.X = velocity.X;
            Velocity.Y = velocity.Z;
        }

        // IAnimated & IVolume & IQuadTreeObject(GetRadius) 
        public float GetRadius()
        {
            return Target.GetRadius();
        }
        public float GetApproximateVolume()
        {
            return Target.GetApproximateVolume();
        }
        public float GetApproximateSurfaceArea()
        {
            return Target.GetApproximateSurfaceArea();
        }

        // IAnimated & IQuadTreeObject(GetPosition)
        public Vector3 GetPosition()
        {
            return Target.GetPosition();
        }
        public Vector2 GetPosition2D()
        {
            return Target.GetPosition2D();
        }

        // IAnimated & ILocation
        public Vector2 GetFaceDirection()
        {
            return Target.GetFaceDirection();
        }
        public float GetRotation()
        {
            return Target.GetRotation();
        }

        // IQuadTreeObject
        public void AddToPartition(ushort x, ushort y)
        {
            PartitionIndices.Add(new Ushort2(x, y));
        }

        public void RemoveFromPartitions()
        {
            // Walks backwards so RemoveAt never shifts an entry that has not been visited yet; the
            // list ends empty.
            for (int iIndex = PartitionIndices.Count - 1; iIndex >= 0; iIndex--)
            {
                int gridX = PartitionIndices[iIndex].X;
                int gridY = PartitionIndices[iIndex].Y;

                ClientManager.ObstaclesByPartition.Partitions[gridX, gridY].Remove(this);
                PartitionIndices.RemoveAt(iIndex);
            }
        }

        #region static parsings
        /// <summary>
        /// Picks the obstacle kind from the first letter of each key and skips keys whose second
        /// character is not a digit. Rect, capsule and trace nodes are consumed in consecutive
        /// pairs in sortedKeys order, so each of those groups needs an even count. Each shape takes
        /// its material from the first node's OffsetMultiplier.
        /// </summary>
        public static void ParseObstaclesFromAttachNodes(string[] sortedKeys, Dictionary<string, EntityAttachNode> attachNodes, bool obstaclesAreDynamic = false)
        {
            List<EntityAttachNode> rectNodes = new List<EntityAttachNode>();
            List<EntityAttachNode> circleNodes = new List<EntityAttachNode>();
            List<EntityAttachNode> capsuleNodes = new List<EntityAttachNode>();
            List<EntityAttachNode> spiralNodes = new List<EntityAttachNode>();

            List<EntityAttachNode> traceNodes = new List<EntityAttachNode>();
            Dictionary<string, List<EntityAttachNode>> polyNodes = new Dictionary<string, List<EntityAttachNode>>();

            // check for invalid nodes
            CheckForInvalidPolyNodes(polyNodes);

            char[] keyChars;
            char keyStart;
            foreach (string key in sortedKeys)
            {
                keyChars = key.ToCharArray();
                // An empty key would make this index fail.
                keyStart = keyChars[0];

                if (keyChars.Length > 1 && !Char.IsDigit(keyChars[1]))
                    continue;

                switch (keyStart)
                {
                    // Keys starting with these characters produce no obstacle here.
                    case 'q': // queue
                    case 's': // spot
                    case 'm':
                    case '3':
                    case '6':
                    case '9':
                    case 'n':
                    case 'i':
                    case 'j':
                        break;

                    case 'r':
                        rectNodes.Add(attachNodes[key]);
                        break;
                    case 'b':
                        circleNodes.Add(attachNodes[key]);
                        break;
                    case 'c':
                        capsuleNodes.Add(attachNodes[key]);
                        break;
                    case 'd':
                        spiralNodes.Add(attachNodes[key]);
                        break;
                    case 'p': // polyline
                        // Poly nodes are grouped by the text before the first underscore, so p1_0,
                        // p1_1 and p1_2 form one polygon, in key order.
                        string polyKey = key.Split('_')[0];
                        if (!polyNodes.ContainsKey(polyKey))
                            polyNodes.Add(polyKey, new List<EntityAttachNode>());
                        polyNodes[polyKey].Add(attachNodes[key]);                    
                        break;
                    case 't':
                        traceNodes.Add(attachNodes[key]);
                        break;
                }
            }

            for (int i = 0; i < rectNodes.Count; i += 2)
            {
                // The attached line between the two nodes of the pair becomes the rect's target,
                // and the first node's Radius is passed to AddAttachedLine.
                ClientManager.AddObstacle(new O_Rect(
                    LineBatch.AddAttachedLine(rectNodes[i], rectNodes[i + 1], rectNodes[i].Radius, float.MaxValue, 
                        Color.Red, LineDataManager.Solid, 1f, 1f, 1f, false, 0),
                        (ObstacleMaterialType)rectNodes[i].OffsetMultiplier), FactionManager.PlayableFactions, obstaclesAreDynamic, ObstructAll);
            }

            for (int i = 0; i < circleNodes.Count; i ++)
            {
                ClientManager.AddObstacle(new O_Ball(circleNodes[i],
                        circleNodes[i].Radius, (ObstacleMaterialType)circleNodes[i].OffsetMultiplier),
                        FactionManager.PlayableFactions, obstaclesAreDynamic, ObstructAll);
            }

            for (int i = 0; i < capsuleNodes.Count; i += 2)
            {
                ClientManager.AddObstacle(new O_Capsule(
                    LineBatch.AddAttachedLine(capsuleNodes[i], capsuleNodes[i + 1], capsuleNodes[i].Radius, float.MaxValue,
                        Color.Red, LineDataManager.Solid, 1f, 1f, 1f, false, 0),
                        (ObstacleMaterialType)capsuleNodes[i].OffsetMultiplier), FactionManager.PlayableFactions, obstaclesAreDynamic, ObstructAll);
            }

            for (int i = 0; i < spiralNodes.Count; i++)
            {
                ClientManager.AddObstacle(new O_Circle(spiralNodes[i],
                        spiralNodes[i].Radius, (ObstacleMaterialType)spiralNodes[i].OffsetMultiplier, 10f),
                        FactionManager.PlayableFactions, obstaclesAreDynamic, ObstructAll);
            }

            foreach (string key in polyNodes.Keys)
            {
                // Poly obstacles are always registered as non-dynamic, whatever
                // obstaclesAreDynamic is.
                ClientManager.AddObstacle(new O_Poly(polyNodes[key], (ObstacleMaterialType)polyNodes[key][0].OffsetMultiplier, FactionManager.PlayableFactions, ObstructAll), FactionManager.PlayableFactions, 
                    false, ObstructAll);
            }

            for (int i = 0; i < traceNodes.Count; i += 2)
            {
                // The circle takes the mean of the two radii and half their difference as its last
                // argument; radii 10 and 30 give 20 and 10.
                ClientManager.AddObstacle(new O_Circle(
                    traceNodes[i],
                    traceNodes[i].Radius * 0.5f + traceNodes[i + 1].Radius * 0.5f,
                    (ObstacleMaterialType)traceNodes[i].OffsetMultiplier,
                    Math.Abs(traceNodes[i + 1].Radius - traceNodes[i].Radius) * 0.5f),
                    FactionManager.PlayableFactions, obstaclesAreDynamic, ObstructAll);
            }
        }
        /// <summary>
        /// Returns one array per single waypoint or parallel group, in key order. A waypoint key
        /// starts with w or W followed by a digit. A key containing s is grouped with the following
        /// keys that share the same text before their first s.
        /// </summary>
        public static Waypoint[][] ParseWaypointsFromAttachNodes(string[] sortedKeys, Dictionary<string, EntityAttachNode> attachNodes)
        {
            List<Waypoint[]> waypoints = new List<Waypoint[]>();
            List<Waypoint> waypointParallelization = new List<Waypoint>();

            // attempt to parse waypoints
            char[] keyChars;
            string[] keySegments;
            // index advances once per outer iteration, including non-waypoint keys, so the members
            // of a group share one index. Example: keys w1, w2s1, w2s2, x3 give w1 index 0 and
            // both w2 entries index 1.
            short index = 0;
            for (int i = 0; i < sortedKeys.Length; i++)
            {
                string key = sortedKeys[i];
                keyChars = key.ToCharArray();

                // is waypoint
                if (keyChars.Length >= 2 && string.Compare(keyChars[0].ToString(), "w", StringComparison.OrdinalIgnoreCase) == 0 && Char.IsNumber(keyChars[1]))
                {
                    keySegments = key.Split('s');
                    // A key with no s becomes a one-element array, and Weight and WDelta are not
                    // read from its node.
                    if (keySegments.Length == 1)
                    {
                        waypoints.Add(new Waypoint[] { new Waypoint(attachNodes[key].GetPosition2D(), attachNodes[key].Radius, index, 0) });
                    }
                    else
                    {
                        waypointParallelization.Clear();
                        string nameToRead = keySegments[0];

                        bool readEm = true;
                        while (readEm && i < sortedKeys.Length)
                        {
                            key = sortedKeys[i];
                            string observedKeyWord = key.Split('s')[0];

                            // The name comparison ignores case.
                            readEm = string.Compare(observedKeyWord, nameToRead, StringComparison.OrdinalIgnoreCase) == 0;

                            if (readEm)
                            {
                                Waypoint wp = new Waypoint(attachNodes[key].GetPosition2D(), attachNodes[key].Radius, index, 0);
                                wp.Weight = attachNodes[key].OffsetMultiplier;
                                wp.WDelta = attachNodes[key].SpawnRadiusMultiplier;
                                waypointParallelization.Add(wp);
                                i++;
                            }
                            else
                                i--;
                        }

                        waypoints.Add(waypointParallelization.ToArray());
                    }
                }

                index++;
            }

            return waypoints.ToArray();
        }

        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds. Each list is scanned from the
        /// end and throws when two adjacent nodes have a squared distance below MathUtil.Epsilon;
        /// starting from float.MaxValue keeps the first node from matching.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CheckForInvalidPolyNodes(Dictionary<string, List<EntityAttachNode>> nodes)
        {
            Vector3 lastNodePosition;
            List<EntityAttachNode> invalidNodes;

            foreach (string key in nodes.Keys)
            {
                invalidNodes = nodes[key];
                lastNodePosition = new Vector3(float.MaxValue);

                for (int i = invalidNodes.Count - 1; i >= 0; i--)
                {
                    if ((invalidNodes[i].Position - lastNodePosition).LengthSquared() < MathUtil.Epsilon)
                        throw new InvalidOperationException("Invalid Poly Node Found [" + key + "]:" + i);
                    lastNodePosition = invalidNodes[i].Position;
                }
            }
        }
        #endregion

        #region destruction
        // ignores
        private void OnCreatorRemove(ushort uid)
        {
            // Only the creator's removal detaches the handler; removals of other entities are
            // ignored.
            if (uid == CreatorUID)
            {
                CreatorUID = 0;
                EventManager.OnEntityRemoved -= OnCreatorRemove;
            }
        }
        public bool ShouldIgnore(ushort uid)
        {
            // Ignores the creator and any entity that ClientManager.SameOrOwned ties to it, but
            // only while a creator is still recorded.
            if (CreatorUID != 0 && ClientManager.SameOrOwned(uid, CreatorUID))
                return true;

            return false;
        }
        public bool ShouldIgnore(IAnimated checker)
        {
            if (CreatorUID == 0)
                return false;

            // A projectile is judged by its owner's UID, and a UID of 0 is never ignored.
            ushort uid = ((checker is Projectile) ? (checker as Projectile).OwnerUID : checker.GetUID());            
            return uid != 0 && ShouldIgnore(uid);
        }

        // remove
        public void Dispose()
        {
            // Detaches the event handler if a creator is still recorded, so the static event no
            // longer holds this obstacle.
            if (CreatorUID != 0)
                OnCreatorRemove(CreatorUID);
        }
        #endregion
    }
}
