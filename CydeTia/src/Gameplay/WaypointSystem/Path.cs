/*
 * Holds a route as an ordered array of waypoint slots, each slot being an array of alternative
 * waypoints. Both constructors fill the slots and stamp each waypoint's Index and SubIndex with
 * its slot and alternative position. They then compute each waypoint's unit direction toward the
 * next slot and the path Length. Later queries choose waypoints for AI ships: the next slot by
 * nearest distance with line-of-sight penalties and random weight jitter, a corrected slot when
 * the ship has moved past or lost sight of its target, per-ship weights for picking a path, and
 * plain nearest-point lookups. Slot indices wrap with modulo in several places, whatever Loop
 * says.
 */
using System;
using System.Linq;
using CydeTia.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CydeTia.Util;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Obstacles;

namespace CydeTia.Gameplay.WaypointSystem
{
    public class Path
    {
        public float Priority;
        public float Hostility;

        /// <summary>
        /// Outer index is the slot in path order; inner index is the alternative within that slot.
        /// </summary>
        public Waypoint[][] Waypoints;

        public bool Loop;
        /// <summary>
        /// Factions[0] is used for line-of-sight checks while directions are computed, so the array
        /// must be non-empty when any slot has more than one alternative.
        /// </summary>
        public FactionType[] Factions;

        public string Name;

        public float Length;

        public bool IsDynamic;

        public Path(FactionType[] factions, float priority, float hostility, bool loop, float radius, params Vector2[] positions)
        {
            this.Factions = factions;
            Priority = priority;
            Hostility = hostility;
            this.Loop = loop;
            Waypoints = new Waypoint[positions.Length][];
            for (Int16 i = 0; i < positions.Length; i++)
            {
                // One waypoint per slot, all sharing the given radius, each stamped with its slot
                // index.
                Waypoints[i] = new Waypoint[] { new Waypoint(positions[i], radius, i, 0) };
            }
            InitializeWaypointDirectionsAndPathLength();
        }

        public Path(FactionType[] factions, float priority, float hostility, bool loop, params Waypoint[][] waypoints)
        {
            this.Factions = factions;
            Priority = priority;
            Hostility = hostility;
            this.Loop = loop;
            this.Waypoints = waypoints;
            for (Int16 i = 0; i < Waypoints.Length; i++)
            {
                for (byte j = 0; j < Waypoints[i].Length; j++)
                {
                    // Any Index or SubIndex already set on the passed waypoints is overwritten
                    // with its real position in the array.
                    Waypoints[i][j].Index = i;
                    Waypoints[i][j].SubIndex = j;
                }
            }
            InitializeWaypointDirectionsAndPathLength();
        }

        /// <summary>
        /// Each waypoint points at the next slot, and the last slot wraps to the first even when
        /// Loop is false, so Length includes that closing hop. For example, single waypoints at
        /// (0,0), (3,4) and (3,0) give hops of 5, 4 and 3, so Length = 12.
        /// </summary>
        protected void InitializeWaypointDirectionsAndPathLength()
        {
            Length = 0;
            float shortest, dist;
            int nextIndex;
            Waypoint nextWaypoint, wp;
            bool losFound;
            Vector2 dirTemp = new Vector2();
            for (int i = 0; i < Waypoints.Length; i++)
            {
                shortest = float.MaxValue;
                for (int j = 0; j < Waypoints[i].Length; j++)
                {
                    wp = Waypoints[i][j];
                    nextIndex = i + 1;
                    nextIndex %= Waypoints.Length;
                    if (Waypoints[nextIndex].Length > 1)
                    {
                        // When the next slot has alternatives, the nearest one (with line of sight
                        // weighed in) is used with radius 0 and pather 0, so the result depends on
                        // the world's state at construction time.
                        nextWaypoint = GetNearestWaypointOfIndex(Factions[0], wp.Position, 0, nextIndex, out losFound, 0);
                    }
                    else
                    {
                        nextWaypoint = Waypoints[nextIndex][0];
                    }
                    dirTemp.X = nextWaypoint.Position.X - wp.Position.X;
                    dirTemp.Y = nextWaypoint.Position.Y - wp.Position.Y;
                    dist = (float)Math.Sqrt(dirTemp.X * dirTemp.X + dirTemp.Y * dirTemp.Y);
                    shortest = Math.Min(dist, shortest);
                    if (dist == 0)
                    {
                        // Coincident waypoints get UnitX instead of a division by zero.
                        Waypoints[i][j].Direction = Vector2.UnitX;
                    }
                    else
                    {
                        Waypoints[i][j].Direction.X = dirTemp.X / dist;
                        Waypoints[i][j].Direction.Y = dirTemp.Y / dist;
                    }
                }
                // Only the shortest hop out of each slot counts toward Length.
                Length += shortest;
            }
        }

        public virtual bool Update()
        {
            return false;
        }

        public Waypoint GetNextWaypoint(AIShip ai, Int16 index, UInt16 patherUID)
        {
            index++;
            if (index == Waypoints.Length)
            {
                if (Loop)
                {
                    index = 0;
                }
                else
                {
                    // Sentinel for the end of a non-looping path: zero position and radius, with
                    // Index set to Int16.MinValue.
                    return new Waypoint(Vector2.Zero, 0, Int16.MinValue, 0);
                }
            }
            bool zerp;
            // Uses the ship's radius for line of sight and turns on weight jitter, so ships can
            // spread across alternatives.
            return GetNearestWaypointOfIndex(ai.Faction.Type, ai.Position2D, ai.BoundingSphere.Radius, index, out zerp, patherUID, true);
        }

        /// <summary>
        /// Given the current character position and next waypoint, determine if the next waypoint is the best waypoint. If not, return an intermediate or higher than next one.
        /// </summary>
        public virtual Waypoint CorrectWaypointIfNecessary(FactionType faction, Vector2 pos, float radius, Waypoint currentWaypoint, bool doLOSLogic, out bool pathCorrected, UInt16 patherUID)
        {
            pathCorrected = false;
            // Paths with fewer than three slots are never corrected.
            if (Waypoints.Length < 3)
            {
                return currentWaypoint;
            }
            int prevIndex = currentWaypoint.Index - 1;
            if (prevIndex < 0)
            {
                prevIndex = Waypoints.Length - 1;
            }
            int nextIndex = currentWaypoint.Index + 1;
            nextIndex %= Waypoints.Length;
            Waypoint[] prevWaypoints = Waypoints[prevIndex];
            Waypoint[] nextWaypoints = Waypoints[nextIndex];
            bool isBetween;
            // If the ship is already inside the trapezoid spanned by the current waypoint and a
            // next-slot alternative, and can see that alternative, it skips ahead to it.
            Waypoint temp = CheckBetweenWaypointAndWaypointSet(pos, radius, currentWaypoint, nextWaypoints, out isBetween);
            if (isBetween && ClientManager.CheckLineOfSight(faction, pos, 0, temp.Position, ObstructType.Movement, patherUID))
            {
                pathCorrected = true;
                return temp;
            }
            if (doLOSLogic)
            {
                // Shrinks the ship's radius slightly for the backward checks below.
                radius -= 0.1f;
                // farNextIndex is two slots before the current one, wrapping.
                int farNextIndex = prevIndex - 1;
                if (farNextIndex < 0)
                {
                    farNextIndex = Waypoints.Length - 1;
                }
                Waypoint[] farNextWaypoints = Waypoints[farNextIndex];
                bool zerp;
                Waypoint wp = GetNearestWaypointOfIndex(faction, pos, radius, prevIndex, out zerp, patherUID);
                bool zorp;
                CheckBetweenWaypointAndWaypointSet(pos, 0, wp, farNextWaypoints, out zorp);
                // The search backwards runs only when the ship is not between the previous slot
                // and the one before it, and cannot see the current waypoint with its shrunken
                // radius.
                if (!zorp && !ClientManager.CheckLineOfSight(faction, pos, radius, currentWaypoint.Position, ObstructType.Movement, patherUID))
                {
                    // Walks slots backwards from prevIndex and returns the first that has a
                    // visible alternative. This relies on each waypoint's Index matching its slot,
                    // as the constructors stamp it. The walk ends once it has fetched the current
                    // slot itself, and then falls through to currentWaypoint.
                    while (wp.Index != currentWaypoint.Index)
                    {
                        wp = GetNearestWaypointOfIndex(faction, pos, 0, prevIndex, out zerp, patherUID);
                        if (zerp)
                        {
                            pathCorrected = true;
                            return wp;
                        }
                        prevIndex--;
                        if (prevIndex < 0)
                        {
                            prevIndex = Waypoints.Length - 1;
                        }
                    }
                }
            }
            return currentWaypoint;
        }

        /// <summary>
        /// Returns the first alternative whose trapezoid with waypoint contains the ball, or
        /// waypoint itself with isBetween false.
        /// </summary>
        public Waypoint CheckBetweenWaypointAndWaypointSet(Vector2 pos, float radius, Waypoint waypoint, Waypoint[] waypointSet, out bool isBetween)
        {
            isBetween = false;
            for (int i = 0; i < waypointSet.Length; i++)
            {
                if (MathUtil.TrapezoidBallIntersects(pos, radius, waypoint.Position, waypoint.Radius, waypointSet[i].Position, waypointSet[i].Radius))
                {
                    isBetween = true;
                    return waypointSet[i];
                }
            }
            return waypoint;
        }

        /// <summary>
        /// Same test over every pair. It returns the matching member of B, or waypointsA[0] when no
        /// pair matches.
        /// </summary>
        public Waypoint CheckBetweenWaypointSetAndWaypointSet(Vector2 pos, float radius, Waypoint[] waypointsA, Waypoint[] waypointsB, out bool isBetween)
        {
            isBetween = false;
            for (int i = 0; i < waypointsA.Length; i++)
            {
                for (int j = 0; j < waypointsB.Length; j++)
                {
                    if (MathUtil.TrapezoidBallIntersects(pos, radius, waypointsA[i].Position, waypointsA[i].Radius, waypointsB[j].Position, waypointsB[j].Radius))
                    {
                        isBetween = true;
                        return waypointsB[j];
                    }
                }
            }
            return waypointsA[0];
        }

        /// <summary>
        /// An empty path returns float.MinValue with a default Waypoint. The first waypoint wins on
        /// ties.
        /// </summary>
        public float GetHighestWaypointWeight(AIShip ai, out Waypoint waypoint)
        {
            float highestWeight = float.MinValue;
            waypoint = new Waypoint();
            float weight;
            Waypoint temp;
            for (int i = 0; i < Waypoints.Length; i++)
            {
                for (int j = 0; j < Waypoints[i].Length; j++)
                {
                    temp = Waypoints[i][j];
                    weight = GetWaypointWeight(ai, ref temp);
                    if (weight > highestWeight)
                    {
                        waypoint = temp;
                        highestWeight = weight;
                    }
                }
            }
            return highestWeight;
        }

        public float GetWaypointWeight(AIShip ai, ref Waypoint waypoint)
        {
            Vector2 dir = new Vector2();
            dir.X = waypoint.Position.X - ai.Position2D.X;
            dir.Y = waypoint.Position.Y - ai.Position2D.Y;
            float distance = (float)Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y);
            // Distance is clamped to the assist range, so adjusted falls from 3.5 at distance 0 to
            // 0.1 at or beyond it. At half the range, distMult is 0.5 and adjusted is 1.8.
            float distMult = Math.Min(1, distance * AIShip.MaxAssistDistanceReciprocal);
            float adjusted = 3.5f - 3.4f * distMult;
            float occlusion = 1;
            // Occlusion is evaluated only when the unsquared distance is below 2500. It can cut
            // the weight to as little as a quarter.
            if (distance < 50 * 50)
            {
                occlusion = 1 - (Math.Min(1, ClientManager.GetTotalOcclusionToTarget(ai, waypoint.Position, Vector2.Zero) * AIShip.MaxOcclusionAmountReciprocal) * 0.75f);
            }
            // The hostility factor is 1 minus the gap between the path's and the ship's hostility.
            // The waypoint's Weight is jittered uniformly within ±WDelta, so repeated calls can
            // rank waypoints differently.
            return Priority * adjusted * (1 - Math.Abs(Hostility - ai.Hostility)) * occlusion * (waypoint.Weight + (2 * waypoint.WDelta * (float)ClientManager.Rand.NextDouble() - waypoint.WDelta));
        }

        /// <summary>
        /// Compares squared distances over every alternative; the first waypoint wins on ties.
        /// </summary>
        public Waypoint GetNearestWaypointToPoint(Vector2 position)
        {
            float shortest = float.MaxValue;
            float dist;
            int wi = 0, si = 0;
            Vector2 diff = new Vector2();
            for (int i = 0; i < Waypoints.Length; i++)
            {
                for (int j = 0; j < Waypoints[i].Length; j++)
                {
                    diff.X = Waypoints[i][j].Position.X - position.X;
                    diff.Y = Waypoints[i][j].Position.Y - position.Y;
                    dist = diff.X * diff.X + diff.Y * diff.Y;
                    if (dist < shortest)
                    {
                        shortest = dist;
                        wi = i;
                        si = j;
                    }
                }
            }
            return Waypoints[wi][si];
        }

        /// <summary>
        /// Returns a squared distance, or float.MaxValue when there are no waypoints.
        /// </summary>
        public float GetDistanceSquaredToNearestWaypointFromPoint(Vector2 position)
        {
            float shortest = float.MaxValue;
            float dist;
            Vector2 diff = new Vector2();
            for (int i = 0; i < Waypoints.Length; i++)
            {
                for (int j = 0; j < Waypoints[i].Length; j++)
                {
                    diff.X = Waypoints[i][j].Position.X - position.X;
                    diff.Y = Waypoints[i][j].Position.Y - position.Y;
                    dist = diff.X * diff.X + diff.Y * diff.Y;
                    if (dist < shortest)
                    {
                        shortest = dist;
                    }
                }
            }
            return shortest;
        }

        /// <summary>
        /// Uses the same jittered weights as GetWaypointWeight, so the pick can vary between calls.
        /// </summary>
        public Waypoint GetHighestPriorityWaypointOfIndex(AIShip ai, Int16 index)
        {
            int best = 0;
            float bestW = float.MinValue;
            float w;
            Waypoint temp;
            for (int i = 0; i < Waypoints[index].Length; i++)
            {
                temp = Waypoints[index][i];
                w = GetWaypointWeight(ai, ref temp);
                if (w > bestW)
                {
                    best = i;
                    bestW = w;
                }
            }
            return Waypoints[index][best];
        }

        public Waypoint GetNearestWaypointOfIndex(FactionType faction, Vector2 pos, float radius, int index, out bool LOSFound, UInt16 patherUID, bool doWeightLogic = false)
        {
            float shortest = float.MaxValue;
            float dist;
            int best = 0;
            LOSFound = false;
            Vector2 dir = new Vector2();
            for (int i = 0; i < Waypoints[index].Length; i++)
            {
                dir.X = Waypoints[index][i].Position.X - pos.X;
                dir.Y = Waypoints[index][i].Position.Y - pos.Y;
                dist = dir.X * dir.X + dir.Y * dir.Y;
                // A blocked alternative has its squared distance multiplied by 100, which is ten
                // times its real distance. A visible alternative therefore wins unless a blocked
                // one is more than ten times closer.
                if (!ClientManager.CheckLineOfSight(faction, pos, radius, Waypoints[index][i].Position, ObstructType.Movement, patherUID))
                {
                    dist *= 100;
                }
                else
                {
                    // LOSFound reports that some alternative is visible, not necessarily the one
                    // returned.
                    LOSFound = true;
                }
                if (doWeightLogic && Waypoints[index].Length > 1)
                {
                    // Higher jittered weight shrinks the effective distance. Epsilon stops zero or
                    // negative weights from dividing by zero or flipping the sign.
                    dist /= Math.Max(MathUtil.Epsilon, Waypoints[index][i].Weight + (2f * Waypoints[index][i].WDelta * (float)ClientManager.Rand.NextDouble() - Waypoints[index][i].WDelta));
                }
                if (dist < shortest)
                {
                    shortest = dist;
                    best = i;
                }
            }
            return Waypoints[index][best];
        }

        /// <summary>
        /// True if the circle overlaps any alternative in the given slot.
        /// </summary>
        public bool CheckCircleCollision(Vector2 pos, float radius, int index)
        {
            for (int i = 0; i < Waypoints[index].Length; i++)
            {
                if(MathUtil.CircleCircleIntersection(pos, radius, Waypoints[index][i].Position, Waypoints[index][i].Radius))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
