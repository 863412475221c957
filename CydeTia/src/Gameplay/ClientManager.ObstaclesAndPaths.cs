/*
 * Keeps the shared obstacle and path registries that gameplay code queries, and resolves entity
 * and projectile motion against obstacles. Obstacles live in a master list and in a quad tree;
 * every query first calls FilterObstacles, which stores a faction and obstruct type in static
 * fields and fills the shared FilteredObstacles list. Each query then reads that list, so a nested
 * call that filters again replaces what an outer loop is reading. Movement sweeps the time step,
 * advancing to each earliest impact and bending velocity there, with overlap passes before and
 * after. UpdateObstacles flips CorrectCollisionForward each frame, which sets the order of those
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Abilities.LaserAbilities;

namespace CydeTia.Gameplay {
    public static partial class ClientManager {
        
        #region Models
        /// <summary>
        /// Draws the alpha list, then the additive list, each with its own device state. The alpha
        /// pass uses default depth, which reads and writes depth. The additive pass only reads
        /// depth, so additive models are hidden behind nearer geometry but never hide what is drawn
        /// after them. Empty lists skip their state changes.
        /// </summary>
        public static void DrawAttachedModels()
        {



            if (AttachedModelsAlpha.Count > 0)
            {
                Device.BlendState = BlendState.NonPremultiplied;
                Device.RasterizerState = RasterizerState.CullCounterClockwise;
                Device.DepthStencilState = DepthStencilState.Default;

                for (int i = 0; i < AttachedModelsAlpha.Count; i++)
                {
                    AttachedModelsAlpha[i].Draw();
                }
            }

            if (AttachedModelsAdditive.Count > 0)
            {
                Device.BlendState = BlendState.Additive;
                Device.RasterizerState = RasterizerState.CullCounterClockwise;
                Device.DepthStencilState = DepthStencilState.DepthRead;

                for (int i = 0; i < AttachedModelsAdditive.Count; i++)
                {
                    AttachedModelsAdditive[i].Draw();
                }
            }
        }
       


        /// <summary>
        /// Fills depth for the alpha-blended attached models only; additive models never write
        /// depth in DrawAttachedModels and are not drawn here.
        /// </summary>
        public static void DrawAttachedModelsDepth()
        {
            
            if (AttachedModelsAlpha.Count > 0)
            {
                
                for (int i = 0; i < AttachedModelsAlpha.Count; i++)
                {
                    AttachedModelsAlpha[i].DrawDepth();
                }
            }
            
        }

        

        #endregion
        
        #region Partitions
        /// <summary>
        /// Adds an object to the right partitions.
        /// </summary>
        /// <param name="obstacle"></param>
        public static Obstacle AddObstacle(Obstacle obstacle, FactionType[] factions, bool isDynamic, params ObstructType[] obstructs)
        {
            // Faction, obstruct and dynamic flags are set before the obstacle enters the
            // partitions, because the quad tree filter predicate reads Factions and ObstructTypes
            // when queries run. The same instance is returned so callers can chain the call.
            obstacle.ObstructTypes=obstructs;
            obstacle.Factions = factions;
            obstacle.IsDynamic = isDynamic;
            ObstacleMasterList.Add(obstacle);
            obstacle.AddToPartitions();
            if (EventManager.OnObstacleAdd != null) { EventManager.OnObstacleAdd(obstacle); }
            return obstacle;
        }

        public static void RemoveObstacle(Obstacle obstacle)
        {
            // Leaves the partitions first so no later query finds it, raises the event while the
            // obstacle is still in the master list, and disposes it last.
            obstacle.RemoveFromPartitions();
            if (EventManager.OnObstacleRemove != null) {
                EventManager.OnObstacleRemove(obstacle);
            }

            ObstacleMasterList.Remove(obstacle);
            obstacle.Dispose();
        }

        public static void RemoveDeadObstacles()
        {

            // Iterates backwards because RemoveObstacle removes from the list being walked.
            // Obstacles with a null Target are never removed here; only a target whose IsLive() is
            // not 1 counts as dead.
            for (int i=ObstacleMasterList.Count-1;i>=0;i--)
            {
                if (ObstacleMasterList[i].Target != null && ObstacleMasterList[i].Target.IsLive() != 1)
                {
                    RemoveObstacle(ObstacleMasterList[i]);
                }
            }
        }

        public static void UpdateObstacles()
        {
            // Flipped once per call, so the overlap passes in the collision methods switch between
            // forward and backward order every frame.
            CorrectCollisionForward = !CorrectCollisionForward;
            Obstacle obstacle;
            for (int i=ObstacleMasterList.Count-1;i>=0;i--)
            {
                obstacle = ObstacleMasterList[i];
                // Update returning true means the obstacle has expired. Removal copies
                // RemoveObstacle's steps but uses RemoveAt(i), which avoids a second search
                // through the list.
                if (obstacle.Update())
                {
                    obstacle.RemoveFromPartitions();
                    if (EventManager.OnObstacleRemove != null)
                    {
                        EventManager.OnObstacleRemove(obstacle);
                    }
                    ObstacleMasterList.RemoveAt(i);
                    obstacle.Dispose();

                }
            }
        }
        #endregion

        #region Collision Logic
        /// <summary>
        /// Sets entity's state to handle ALL collisions this turn.
        /// Set Entity's Pre-State to its Post-State.
        /// Iterates obstacles until dt is consumed or max corrections is hit,
        /// and resolving collisions using every obstacle at the time of the collision.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="timeSmooth"></param>
        public static void FindAndResolveEntitysCollisions(Entity entity, ref EntityState state, float timeSmooth)
        {
            // The entity is simulated in 2D: state X and Z map to vector X and Y, and state Y is
            // left as it is.
            float radius = entity.BoundingSphere.Radius;
            // First overlap pass uses this frame's order; the pass after the sweep uses the
            // opposite order.
            Vector2 position = CorrectBallCollisions(entity, entity.Faction.Type, ObstructType.Movement, new Vector2(state.Position.X, state.Position.Z), radius, CorrectCollisionForward);
            Vector2 velocity = new Vector2(state.Velocity.X, state.Velocity.Z);

            Vector2 collision = default(Vector2);
            float collisionImpulse = 0;
            float time = timeSmooth;
            int collisionsFoundThisFrame = 0;
            float thisTime;
            float newTime;
            Obstacle thisCollider = null;
            int i;
            // Each loop moves to the earliest impact within the remaining time. With time 1 and a
            // hit at 0.3, the entity moves 0.3, bounces, and 0.7 remains. When nothing is hit,
            // thisTime stays equal to time, so time reaches 0 and the loop ends.
            // MaxCollisionsPerFrame caps how often it can bounce in one step.
            while (time > 0 && collisionsFoundThisFrame < MaxCollisionsPerFrame)
            {
                thisTime = time;
                thisCollider = null;
                // The search circle grows by the distance the current speed covers, scaled by
                // TimeSmoothMultiplier, plus one unit. This lets obstacles the entity could reach
                // during the step pass the filter. The filter runs again after every bounce
                // because the velocity changes.
                FilterObstacles(entity.Faction.Type, 0, position, radius + ((float)Math.Sqrt((velocity.X * velocity.X) + (velocity.Y * velocity.Y)) * TimeSmoothMultiplier) + 1);
                
                for (i = 0; i < FilteredObstacles.Count; i++)
                {
                    if (FilteredObstacles[i].ShouldIgnore(entity.UID))
                    {

                        continue;
                    }

                    newTime = FilteredObstacles[i].GetTimeToCollision(position,velocity, radius,thisTime);
                    // Only impacts inside the remaining window replace the current best; negative
                    // times mean no hit.
                    if (newTime >= 0 && newTime < thisTime)
                    {
                        thisTime = newTime;
                        thisCollider = FilteredObstacles[i];
                    }
                }
                //perform
                position.X += velocity.X * thisTime;
                position.Y += velocity.Y * thisTime;
                
                
                //resolve last one
                if (thisCollider != null)
                {

                    //find normal
                    velocity = thisCollider.ResolveCollision(position, velocity, entity.Statistics.Mass.Max,out collision, out collisionImpulse);
                    // Prediction updates still bounce but record nothing, so no damage or media
                    // comes from predicted motion.
                    if (!IsPredictionUpdate)
                    {
                        CollisionData.Add(new CollisionData(position, velocity, collision, collisionImpulse, thisCollider));
                    }
                    collisionsFoundThisFrame++;
                    
                    
                    if (thisCollider.IsDynamic)
                    {
                        // Dynamic colliders also notify the entity right away, unlike damage,
                        // which waits until the sweep has finished.
                        entity.RemoteEffectUpdateSkip(1);

                        entity.OnDynamicCollision(thisCollider);
                    }
                }
                

                time -= thisTime;
            }
            //4. finish off
            position = CorrectBallCollisions(entity,entity.Faction.Type, ObstructType.Movement, position, radius, !CorrectCollisionForward);
            
            //5.set
            state.Position.X = position.X;
            state.Position.Z = position.Y;
            state.Velocity.X = velocity.X;
            state.Velocity.Z = velocity.Y;

            // Damage and media run only after the final state is written back, using position and
            // velocity from each impact. The shared CollisionData list is then cleared for the
            // next entity.
            CollisionData cd;
            for (int i2 = 0; i2 < CollisionData.Count; i2++)
            {
                cd = CollisionData[i2];
                DoEntityCollisionDamageAndMedia(entity, cd.Position, cd.Velocity, cd.CollisionPoint, cd.Impulse, cd.Obstacle);
            }
            CollisionData.Clear();
        }

        /// <summary>
        /// Runs one overlap pass at the entity's current simulation position without changing its
        /// state; the caller decides what to do with the result.
        /// </summary>
        public static Vector2 CorrectEntityCollisions(Entity entity, bool correctCollisionForward)
        {
            return CorrectBallCollisions(entity, entity.Faction.Type, ObstructType.Movement,
                new Vector2(entity.SimulationState.Position.X, entity.SimulationState.Position.Z), entity.BoundingSphere.Radius, correctCollisionForward);
        }

        /// <summary>
        /// Gets obstacles,
        /// Iterates through obstacles, using CorrectOverlap to resolve intersections.
        /// </summary>
        /// <param name="faction"></param>
        /// <param name="obstructType"></param>
        /// <param name="position"></param>
        /// <param name="radius"></param>
        public static Vector2 CorrectBallCollisions(IAnimated checker,FactionType faction, ObstructType obstructType, Vector2 position, float radius,bool correctCollisionForward)
        {
            // A null checker becomes _NullChecker so ShouldIgnore always receives an object.
            if (checker == null) { checker = _NullChecker; }
            // The 0.1 padding leaves the corrected position slightly outside each obstacle, not
            // exactly touching it.
            radius += 0.1f;
            FilterObstacles(faction, obstructType, position, radius);

            // Each obstacle pushes the position it receives from the one before, so the result
            // depends on the order. Swapping the direction keeps one end of the list from always
            // having the last push.
            if (correctCollisionForward)
            {
                for (int i = 0; i < FilteredObstacles.Count; i++)
                {
                    if (FilteredObstacles[i].ShouldIgnore(checker)) { continue; }

                    position = FilteredObstacles[i].CorrectCollisionOverlap(position, radius);
                }
            }
            else
            {
                for (int i = FilteredObstacles.Count-1; i >= 0; i--)
                {
                    if (FilteredObstacles[i].ShouldIgnore(checker)) { continue; }

                    position = FilteredObstacles[i].CorrectCollisionOverlap(position, radius);
                }
            }
            return position;
        }

        /// <summary>
        /// Gets obstacles,
        /// Iterates through obstacles, using CorrectOverlap to resolve intersections.
        /// </summary>
        /// <param name="faction"></param>
        /// <param name="obstructType"></param>
        /// <param name="position"></param>
        /// <param name="radius"></param>
        public static bool CheckIfBallCollides(FactionType faction, ObstructType obstructType, Vector2 position, float radius)
        {
            // Moving the ball out of any overlap shows whether it overlapped at all. Any change in
            // position, however small, returns true; an unchanged position returns false.
            Vector2 oPos = position;
            position = CorrectBallCollisions(null, faction, obstructType, position, radius,true);
            Vector2 away = default(Vector2);
            away.X = position.X - oPos.X;
            away.Y = position.Y - oPos.Y;
            return away.X * away.X + away.Y * away.Y > 0;
        }

        /// <summary>
        /// Ok so this will take in the way that a collision was handled, and then will proceed to process the damage and media of the collision.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="posAtColTime"></param>
        /// <param name="postColVel"></param>
        /// <param name="collisionPoint"></param>
        /// <param name="colImpulse"></param>
        /// <param name="collided"></param>
        public static void DoEntityCollisionDamageAndMedia(Entity entity, Vector2 posAtColTime, Vector2 postColVel,
            Vector2 collisionPoint, float colImpulse, Obstacle collided)
        {

            // Unit direction from the entity's center to the contact point; Epsilon keeps a
            // contact at the center from dividing by zero.
            Vector2 colDir = default(Vector2);
            colDir.X = collisionPoint.X - posAtColTime.X;
            colDir.Y = collisionPoint.Y - posAtColTime.Y; //direction from center to contact
            float colLength = (float)Math.Sqrt((colDir.X * colDir.X) + (colDir.Y * colDir.Y)) + MathUtil.Epsilon;
            colDir.X = colDir.X / colLength;
            colDir.Y = colDir.Y / colLength; //normalize collision direction

            //damage, effects/sound...
            //Collision Damage
            float damage = colImpulse * entity.Statistics.Mass.Max * 0.25f * collided.Material.DamageMultiplier; //magic (epic) numbers
            bool doMedia = colImpulse > 2;

            ushort damager;
            // The obstacle's target UID is turned into that entity's owner UID. When no target
            // exists, the UID is 0 and the colliding entity is credited as the damage source.
            damager = collided.Target != null ? collided.Target.GetUID() : (ushort)0; //obstacle's uid
            damager = (damager > 0) ? EByID[damager].UIDofOwner : (ushort)0;//damage dealter is entity

            entity.DealDirectDamage(null, damage, (damager == 0 ? entity.UID : damager),colDir, doMedia);
            if (doMedia)
            {
                // Square roots soften the scaling: impulse 4 gives intensity 2, a shield flash of
                // 0.15, and media scaled by 2 × √mass.
                float hapticIntensity = (float)Math.Sqrt(colImpulse);
                entity.FlashShields(hapticIntensity * 0.075f, colDir);
                collided.Material.DoCollisionMedia(ref collisionPoint, ref postColVel, hapticIntensity * (float)Math.Sqrt(entity.Statistics.Mass.Max));
            }

            if(EventManager.OnEntityCollision!=null) {EventManager.OnEntityCollision(entity, collided, colImpulse, damage);}

        }

        /// <summary>
        /// Gets obstacles,
        /// Iterates through obstacles, using CorrectOverlap to resolve intersections.
        /// </summary>
        /// <param name="faction"></param>
        /// <param name="obstructType"></param>
        /// <param name="position"></param>
        /// <param name="radius"></param>
        public static Vector2 CorrectBallCollisionsThorough(IAnimated checker, FactionType faction, ObstructType obstructType, Vector2 position, float radius,int maxCorrections=10)
        {
            
            // Repeats overlap passes, switching direction each time (even passes forward), until a
            // pass moves nothing or maxCorrections passes have run. This settles positions that
            // are squeezed between several obstacles, where one push can cause another overlap.
            Vector2 away = default(Vector2);
            Vector2 preCorrectPos = default(Vector2);
            for (int i=0; i<maxCorrections; i++)
            {
                preCorrectPos = position;
                position = CorrectBallCollisions(checker, faction, obstructType, position, radius,i%2==0);
                away.X = position.X - preCorrectPos.X;
                away.Y = position.Y - preCorrectPos.Y;
                // Only an exact zero move stops early, so positions that keep moving by tiny
                // amounts use all passes.
                if (away.X* away.X + away.Y*away.Y ==0)
                {
                    break;
                }
            }
            return position;
        }
        #endregion

        public static Waypoint CalculateDynamicPath(Faction faction, Vector2 currentPosition,Vector2 currentVelocity, float maxAcceleration, float radius, Waypoint desiredWaypoint, Vector2 targetPosition, float targetRadius, FactionType targetFaction, bool onStaticPath, ushort targetUID)
        {
            // Clamped above zero because CourseCorrect takes it later and a zero acceleration
            // would be meaningless there.
            maxAcceleration = Math.Max(maxAcceleration, MathUtil.Epsilon);

            // With a real target, the waypoint is pulled back along the line from target to
            // waypoint to the first obstruction. For a target at (0,0), a waypoint at (100,0) and
            // a blocker 40 away, it becomes (40,0). If the line is clear, the distance equals the
            // full length and the waypoint stays put.
            if (targetFaction != FactionType.Spectator)
            {
                float lineOfSightDistance = CheckLineOfSightDistance(targetFaction, targetPosition,
                        Math.Max(radius + 1, targetRadius), desiredWaypoint.Position, ObstructType.Movement, targetUID);
                Vector2 targetToTargetTotalDir = default(Vector2);
                targetToTargetTotalDir.X = desiredWaypoint.Position.X - targetPosition.X;
                targetToTargetTotalDir.Y = desiredWaypoint.Position.Y - targetPosition.Y;
                float len2 = (float)Math.Sqrt((targetToTargetTotalDir.X * targetToTargetTotalDir.X) + (targetToTargetTotalDir.Y * targetToTargetTotalDir.Y)) + MathUtil.Epsilon;
                targetToTargetTotalDir.X = targetToTargetTotalDir.X / len2;
                targetToTargetTotalDir.Y = targetToTargetTotalDir.Y / len2;
                desiredWaypoint.Position.X = targetPosition.X + (targetToTargetTotalDir.X * lineOfSightDistance);
                desiredWaypoint.Position.Y = targetPosition.Y + (targetToTargetTotalDir.Y * lineOfSightDistance);
            }

            // This call and the line-of-sight check each filter obstacles, so the pathfinding
            // filter below must come after them.
            desiredWaypoint.Position = CorrectBallCollisionsThorough(null, faction.Type, ObstructType.Movement, desiredWaypoint.Position, radius,10);

            Vector2 dirTowardDesiredWaypoint= default(Vector2);
            dirTowardDesiredWaypoint.X = desiredWaypoint.Position.X - currentPosition.X;
            dirTowardDesiredWaypoint.Y = desiredWaypoint.Position.Y - currentPosition.Y;
            float lenOfdirTowardDesiredWaypoint = (float)Math.Sqrt((dirTowardDesiredWaypoint.X * dirTowardDesiredWaypoint.X) + (dirTowardDesiredWaypoint.Y * dirTowardDesiredWaypoint.Y)) + MathUtil.Epsilon;
            dirTowardDesiredWaypoint.X = dirTowardDesiredWaypoint.X / lenOfdirTowardDesiredWaypoint;
            dirTowardDesiredWaypoint.Y = dirTowardDesiredWaypoint.Y / lenOfdirTowardDesiredWaypoint;
            // The corridor checked for obstacles is capped at 2500 units, however far away the
            // waypoint is.
            lenOfdirTowardDesiredWaypoint = (lenOfdirTowardDesiredWaypoint < 2500) ? lenOfdirTowardDesiredWaypoint : 2500;
            FilterObstacles(faction.Type, ObstructType.Pathfinding, currentPosition, dirTowardDesiredWaypoint, lenOfdirTowardDesiredWaypoint, radius);

            //fit path around each obstacle in its way, obviously prioritizing closest one.
            float shortestIntersection = float.MaxValue;
            for (int i = 0; i < FilteredObstacles.Count; i++)
            {
                // On a static path only dynamic obstacles are considered. Otherwise every
                // pathfinding obstacle in the corridor may bend the waypoint, and CourseCorrect
                // tracks the nearest intersection through shortestIntersection.
                if (!onStaticPath || (onStaticPath && FilteredObstacles[i].IsDynamic))
                    desiredWaypoint = FilteredObstacles[i].CourseCorrect(currentPosition,currentVelocity, maxAcceleration, radius, ref desiredWaypoint, ref shortestIntersection);
                
            }

            // shortestIntersection keeps its start value only when no obstacle reported an
            // intersection. When a detour was taken, the waypoint radius becomes 50.
            if (shortestIntersection != float.MaxValue)
            {
                desiredWaypoint.Radius = 50; //arrival style
            }

            return desiredWaypoint;
        }

        //CALLED BY NPCS, FILTERS OBSTACLES
        public static float GetTotalOcclusionToTarget(Entity relativeTo,Vector2 target, Vector2 targetVelocity)
        {
            // The sum starts at Epsilon, not zero. The start-to-end filter overload extends the
            // corridor past the target by the entity's radius.
            float amount = MathUtil.Epsilon;
            float maxAccel = Math.Max(MathUtil.Epsilon,relativeTo.GetMaxAcceleration());
            FilterObstacles(relativeTo.Faction.Type, ObstructType.Pathfinding, relativeTo.Position2D, target, relativeTo.BoundingSphere.Radius);
            for (int i = 0; i < FilteredObstacles.Count; i++)
            {
                amount += FilteredObstacles[i].CheckOcclusionAmount(relativeTo.Position2D,relativeTo.Velocity2D, relativeTo.BoundingSphere.Radius, maxAccel, target, targetVelocity);
            }
            return amount;
        }

        #region Debugging

        /// <summary>
        /// Calls to these methods are removed by the compiler unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        static void PreObstructionDebug(Vector2 currentPosition, Vector2 desiredWaypoint)
        {
        }

        [Conditional("DEBUG")]
        static void PostObstructionDebug(Vector2 currentPosition,Vector2 preCourseCorrectDesiredPos, float shortestIntersection, Vector2 newWaypointPos)
        {
        }

        #endregion

        //Projectiles
        //Nuclear impact, HEM, missile
        public static void DoObstacleProjectileKillLogic(Projectile projectile)
        {

            // Ends the projectile on the first overlapping obstacle that does not ignore its
            // owner. Unsynchronised projectiles call Kill(false) at once. Synchronised ones are
            // killed with Kill(true) only when the owner is local; otherwise the loop stops and
            // the projectile is left alive.
            Entity owner = EByID[projectile.OwnerUID];

            FilterObstacles(owner.Faction.Type, ObstructType.Projectile, projectile.Position, projectile.BoundingSphere.Radius);
            for(int i = 0; i < FilteredObstacles.Count; i++)
            {
                if (!FilteredObstacles[i].ShouldIgnore(projectile.OwnerUID) && FilteredObstacles[i].CheckBallCollision(ref projectile.BoundingSphere))
                {
                    if (!projectile.SynchDeathPosition)
                    {
                        projectile.Kill(false);
                        return;
                    }
                    else
                    {
                        if (owner.IsLocal!=1){ break;}
                        projectile.Kill(true);
                        return;
                    }
                }
            }
        }

        //missiles
        // combination of projectile collision logic and obstacles collision logic
        public static void FindAndResolveProjectileObstacleCollisions(Projectile projectile, float timeSmooth)
        {
            // The sweep follows FindAndResolveEntitysCollisions, but it filters with
            // ObstructType.Projectile, uses the projectile's own mass and records no damage. Any
            // dynamic hit during the step leads to one OnDynamicCollide call after the final state
            // is written.
            Entity owner = EByID[projectile.OwnerUID];

            Vector2 position = projectile.Position;
            Vector2 velocity = projectile.Velocity;

            Vector2 collision;
            float radius = projectile.BoundingSphere.Radius;
            float time = timeSmooth;
            int collisionsFoundThisFrame = 0;
            float thisTime;
            float newTime;
            float collisionImpulse;
            Obstacle thisCollider = null;

            bool checkForDynamic = false;

            position = CorrectBallCollisions(projectile, owner.Faction.Type, ObstructType.Projectile, position, radius,CorrectCollisionForward);
            while (time > 0 && collisionsFoundThisFrame < MaxCollisionsPerFrame)
            {
                thisTime = time;
                thisCollider = null;
                FilterObstacles(owner.Faction.Type, ObstructType.Projectile, position, radius + ((float)Math.Sqrt((velocity.X * velocity.X) + (velocity.Y * velocity.Y)) * TimeSmoothMultiplier) + 1);
                for (int i = 0; i < FilteredObstacles.Count; i++)
                {
                    if (FilteredObstacles[i].ShouldIgnore(projectile.OwnerUID))
                    {
                        continue;
                    }

                    
                    newTime = FilteredObstacles[i].GetTimeToCollision(position, velocity, radius, thisTime);
                    if (newTime >= 0 && newTime < thisTime)
                    {
                        thisTime = newTime;
                        thisCollider = FilteredObstacles[i];
                    }
                }
                //perform
                position.X += velocity.X * thisTime;
                position.Y += velocity.Y * thisTime;
                //resolve last one
                if (thisCollider != null)
                {
                    //find normal
                    velocity = thisCollider.ResolveCollision(position, velocity, projectile.Mass, out collision, out collisionImpulse);
                    if (thisCollider.IsDynamic)
                    {
                        checkForDynamic = true;
                    }
                    collisionsFoundThisFrame++;

                }
                time -= thisTime;
            }

            position = CorrectBallCollisions(projectile, owner.Faction.Type, ObstructType.Projectile, position, radius,!CorrectCollisionForward);
            projectile.Position = position;
            projectile.Velocity = velocity;
            if (checkForDynamic)
            {
                projectile.OnDynamicCollide();
            }


        }

        /// <summary>
        /// Identical points count as visible. A vUID of 0 turns off the ignore check. Any ray hit
        /// with a distance of zero or more blocks sight, and the method returns on the first one.
        /// </summary>
        public static bool CheckLineOfSight(FactionType faction, Vector2 vPos, float vRadius, Vector2 tPos, ObstructType oType, ushort vUID)
        {
            Vector2 dir = new Vector2();
            dir.X = tPos.X - vPos.X;
            dir.Y = tPos.Y - vPos.Y;
            float length = (dir.X * dir.X) + (dir.Y * dir.Y);
            if (length == 0)
            {
                return true;
            }
            length = (float)Math.Sqrt(length);
            dir.X = dir.X / length;
            dir.Y = dir.Y / length;


            FilterObstacles(faction, oType, vPos, dir,length, vRadius);

            for (int i = 0; i < FilteredObstacles.Count; i++)
            {
                if ((vUID != 0 && FilteredObstacles[i].ShouldIgnore(vUID)))
                {
                    continue;
                }
                if (FilteredObstacles[i].GetDistanceOfRayRectCollision( vPos, dir, length, vRadius) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the distance of the line of sight, or the distance, if no obstacles intersect the line of sight. Returns 0 if the direction is zero.
        /// </summary>
        /// <param name="faction">The faction.</param>
        /// <param name="vPos">The v position.</param>
        /// <param name="vRadius">The v radius.</param>
        /// <param name="tPos">The t position.</param>
        /// <param name="oType">Type of the o.</param>
        /// <param name="vUID">The v uid.</param>
        /// <returns></returns>
        public static float CheckLineOfSightDistance(FactionType faction, Vector2 vPos, float vRadius, Vector2 tPos, ObstructType oType, ushort vUID)
        {
            // Returns the nearest ray hit distance, or the full length when nothing blocks the
            // ray. A zero-length ray returns 0, which in CalculateDynamicPath puts the waypoint at
            // the target.
            Vector2 dir = new Vector2();
            dir.X = tPos.X - vPos.X;
            dir.Y = tPos.Y - vPos.Y;
            float length = (dir.X*dir.X) + (dir.Y*dir.Y);
            if (length == 0)
            {
                return 0;
            }
            length = (float) Math.Sqrt(length);
            dir.X = dir.X/length;
            dir.Y = dir.Y/length;

            FilterObstacles(faction, oType, vPos, dir, length, vRadius);

            float closestDist = length;
            {
                for (var i = 0; i < FilteredObstacles.Count; i++)
                {
                    if ((vUID != 0 && FilteredObstacles[i].ShouldIgnore(vUID)))
                    {
                        continue;
                    }
                    float dist = FilteredObstacles[i].GetDistanceOfRayRectCollision(vPos, dir, length, vRadius);
                    if (dist >= 0 && dist < closestDist)
                    {
                        closestDist = dist;
                        continue;
                    }
                }
            }

            return closestDist;
        }

        /// <summary>
        /// Wrapper
        /// </summary>
        /// <param name="faction"></param>
        /// <param name="vPos"></param>
        /// <param name="vRadius"></param>
        /// <param name="tPos"></param>
        /// <param name="oType"></param>
        /// <param name="vUID"></param>
        /// <param name="maxDist"></param>
        /// <returns></returns>
        public static bool CheckLineOfSightClamped(FactionType faction, Vector2 vPos, float vRadius, Vector2 tPos, ObstructType oType, ushort vUID, float maxDist = 2500)
        {
            // Moves the target onto the same line no farther than maxDist. A target 4000 away with
            // the default 2500 is moved to 2500 along its direction. Epsilon keeps coincident
            // points from dividing by zero; the direction is then zero, tPos becomes vPos, and
            // CheckLineOfSight returns true.
            var distO = new Vector2 { X = tPos.X - vPos.X, Y = tPos.Y - vPos.Y };
            float lengthO = ((float)Math.Sqrt((distO.X * distO.X) + (distO.Y * distO.Y))) + MathUtil.Epsilon;
            distO.X = distO.X / lengthO;
            distO.Y = distO.Y / lengthO;
            //cap distance (is done in two ways, but this gets this out of the way)
            lengthO = lengthO < maxDist ? lengthO : maxDist;
            //reform tPos
            tPos.X = vPos.X + distO.X * lengthO;
            tPos.Y = vPos.Y + distO.Y * lengthO;

            return CheckLineOfSight(faction, vPos, vRadius, tPos, oType, vUID);
        }

        #region PartitionsFilter
        public static void InitializePartitions(RectangleF bounds, float desiredGrainSize)
        {
            // Both sizes grow by 7500 and the position shifts by 3750, so the trees cover more
            // than the given bounds.
            const float fudge = 3750;
            bounds.Position.X-=fudge;
            bounds.Position.Y += fudge;
            bounds.Size.X += fudge + fudge;
            bounds.Size.Y += fudge + fudge;
            // The predicate reads the static filter fields at query time, which is why every
            // FilterObstacles overload sets them before calling Filter.
            ObstaclesByPartition = new QuadTree<Obstacle>(bounds, desiredGrainSize, new InstanceBool<Obstacle>
            (
               obstacle => obstacle.Factions.ContainsGL(OFactionFilter,FactionTypeEqualityComparer.Default) && obstacle.ObstructTypes.ContainsGL(OObstructFilter,ObstructTypeEqualityComparer.Default)
            ));
            
            EntityByPartition = new QuadTree<Entity>(bounds, desiredGrainSize);

            ProjectileByPartition = new QuadTree<Projectile>(bounds, desiredGrainSize);

            // FilteredObstacles is the obstacle tree's result list, so InitializePartitions must
            // run before any filtering or collision method.
            FilteredObstacles = ObstaclesByPartition.FilteredResult;
        }

        

        
        /// <summary>
        /// gets circle+faction+type filtered version of partition.
        /// </summary>
        /// <param name="faction"></param>
        /// <param name="obstructType"></param>
        /// <param name="position"></param>
        /// <param name="radius"></param>
        public static void FilterObstacles(FactionType faction, ObstructType obstructType, Vector2 position,float radius)
        {
            // These fields are read by the quad tree predicate, so they are set before Filter
            // runs.
            OFactionFilter = faction;
            OObstructFilter = obstructType;
            ObstaclesByPartition.Filter(position, radius);
        }

        /// <summary>
        /// Filters a corridor of the given width along a unit direction for length units, instead
        /// of a circle.
        /// </summary>
        public static void FilterObstacles(FactionType faction, ObstructType obstructType, Vector2 position,Vector2 direction, float length, float width)
        {
            OFactionFilter = faction;
            OObstructFilter = obstructType;
            ObstaclesByPartition.Filter(position, direction, length,width);
        }

        public static void FilterObstacles(FactionType faction, ObstructType obstructType, Vector2 startPosition, Vector2 endPosition, float width)
        {
            // Epsilon avoids dividing by zero when start and end coincide. The extra width on the
            // length carries the corridor past the end point by one width.
            Vector2 diff = default(Vector2);
            diff.X = endPosition.X - startPosition.X;
            diff.Y = endPosition.Y - startPosition.Y;
            float length = (float)Math.Sqrt((diff.X * diff.X) + (diff.Y * diff.Y))+((float)MathUtil.Epsilon);
            diff.X = diff.X / length;
            diff.Y = diff.Y / length;

            FilterObstacles(faction, obstructType, startPosition, diff, length + width, width);
        }

        /// <summary>
        /// Adds an obstacle to the partition. The obstacle can have any collider.
        /// </summary>
        /// <param name="obstacle"></param>
        /// <param name="position"></param>
        /// <param name="radius"></param>
        public static void AddObstacleToPartitions(Obstacle obstacle, Vector2 position, float radius)
        {
            // Circle footprint, with an oriented corridor form below. Either way only the
            // partition membership changes; the master list is left alone.
            ObstaclesByPartition.Add(obstacle, position, radius);
        }

        public static void AddObstacleToPartitions(Obstacle obstacle, Vector2 position, Vector2 dir, float length, float width)
        {
            ObstaclesByPartition.Add(obstacle, position, dir, length, width);
        }
        #endregion
        
        #region Pathing
        public static Path AddPath(Path path, string name = null, bool isDynamic = true)
        {
            // OR means a path already marked dynamic stays dynamic even when isDynamic is false.
            path.IsDynamic |= isDynamic;
            path.Name = name;
            PathMasterList.Add(path);
            // Named paths are stored by name and raise OnPathAdd. Unnamed paths are added to the
            // list of each faction in path.Factions and raise no event.
            if (path.Name != null)
            {
                if (EventManager.OnPathAdd != null) { EventManager.OnPathAdd(path.Name, path); }
                NamedPaths.Add(path.Name, path);
            }
            else
            {
                for (int i=0; i<path.Factions.Length; i++)
                {
                    Paths[path.Factions[i]].Add(path);
                }
            }
            return path;
        }

        public static void RemovePath(Path path)
        {
            // Mirrors AddPath: named paths leave NamedPaths and raise OnPathRemove, and unnamed
            // ones leave every faction list they joined.
            PathMasterList.Remove(path);
            if (path.Name != null)
            {
                if (EventManager.OnPathRemove != null) { EventManager.OnPathRemove(path.Name, path); }
                NamedPaths.Remove(path.Name);
            }
            else
            {
                for (int i = 0; i < path.Factions.Length; i++)
                {
                    Paths[path.Factions[i]].Remove(path);
                }
            }
        }

        public static void RemovePath(string name)
        {
            // Unknown names do nothing.
            if (NamedPaths.ContainsKey(name))
            {
                RemovePath(NamedPaths[name]);
            }
        }

        public static void RemoveAllPaths()
        {
            // Walks backwards because RemovePath removes from PathMasterList.
            for (int i = PathMasterList.Count - 1; i >= 0; i--)
            {
                RemovePath(PathMasterList[i]);
            }
        }

        private static void UpdatePaths()
        {
            for (int i = PathMasterList.Count - 1; i >= 0; i--)
            {
                // Update returning true marks the path as finished, so it is removed at once; the
                // reverse loop keeps the indices still to be visited valid.
                if (PathMasterList[i].Update())
                {
                    RemovePath(PathMasterList[i]);
                }
            }
        }

        #endregion

        #region LaserABCollisions
        public static float GetLaserCollisions(LaserAbility laserAbility)
        {
            // Passes the ability's own length, width and hit flags to the detailed overload and
            // returns what that overload returns.
            return GetLaserCollisions(laserAbility, laserAbility.Length, laserAbility.Width,
                    laserAbility.CanHitMultipleTargets, laserAbility.HitsEnemies, laserAbility.HitsFriendlies,
                    laserAbility.HitsEnemyProjectiles, laserAbility.HitsFriendlyProjectiles,
                    laserAbility.CanHitImmovable);
        }

        #endregion
    }
}
