/*
 * Answers spatial queries for abilities and projectiles and keeps the client-side registry of
 * entities. Lasers, cones and circles are tested against entities and projectiles, and hits go
 * into the caller's lists or the ability's hit lists. Every query first calls Filter on
 * EntityByPartition or ProjectileByPartition and then reads FilteredResult, so each query
 * overwrites the previous result. AddEntity and RemoveEntity keep the faction lists in Entities,
 * the UID map EByID and the per-client lists in ClientIDEntities in step. UIDs are handed out from
 * fixed per-client sections, and network packets go to NetManager.Writer only while
 * ShouldWritePackets is 1.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.GameStateManagement.Screens.UIScreens.HudScreens;
using CydeTia.Networking;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
#endregion
namespace CydeTia.Gameplay
{
    /// <summary>
    /// Manages all client game actions and interactions. Responsible for sending network messages and tracking all 
    /// active entities.
    /// </summary>
    public static partial class ClientManager
    {
        #region Methods

        #region Utilities
        #region Collisions and grabbing entities
        /// <summary>
        /// Returns the length of a ray that represents the collision for a laser attacking the player.
        /// </summary>
        /// <returns></returns>
        public static float GetLaserCollisions(Ability ability, float length, float width, int canHitMultiple, int hitEnemy,
            int hitFriendly, int hitEnemyProjectile, int hitFriendlyProjectile, bool canHitImmovable = true)
        {
            // The ability's owner is the shooter for every team test below, and its own UID is
            // skipped so a laser never reports its owner.
            Entity enemyEntity = EByID[ability.OwnerUID];
            // Both rays describe the same rectangle: ray gives the position and direction for the
            // line-of-sight check and the partition filter, and rectRay is the value handed to the
            // intersection test.
            RectangleRay ray = new RectangleRay(ability.ActivationPosition, ability.ActivationDirection, length, width);

            RectangleRay rectRay = new RectangleRay()
            {
                Position = ray.Position,
                Direction = ray.Direction,
                Width = width,
                Length = length
            };

            // distance is the current reach of the beam and only shrinks. minEntityDistance and
            // minProjDistance record the nearest hit of each kind and stay equal to length while
            // nothing of that kind is hit.
            float distance = length, d, minEntityDistance = length, minProjDistance = length;
            Entity currEntity, minEntity = null;
            Projectile currProj, minProj = null;

            // A single-target beam is first shortened to the first obstruction, so nothing behind
            // a wall can be hit. A multi-hit beam skips this and keeps its full length.
            if (canHitMultiple == 0)
            {
                distance = CheckLineOfSightDistance(enemyEntity.Faction.Type,
                    ray.Position, width, ray.Position + ray.Direction * length, ObstructType.Laser, enemyEntity.UID);
            }

            // The hitEnemy and hitFriendly flags are compared as numbers: if hitEnemy is larger
            // only enemies pass, if hitFriendly is larger only friendlies pass, and if they are
            // equal and nonzero both teams pass. For example, 1 and 1 hits everyone, 1 and 0 hits
            // enemies only.
            if((hitEnemy + hitFriendly) > 0)
            {
                // Get entities by quadtree
                EntityByPartition.Filter(ray.Position, ray.Direction, distance, width);

                // Check entity collisions first
                for (int i = 0; i < EntityByPartition.FilteredResult.Count; ++i)
                {
                    // The team is worked out from the owner's point of view with
                    // EntityIsEnemySmart, and the same flag later picks which hit list receives
                    // the entity.
                    currEntity = EntityByPartition.FilteredResult[i]; bool isEnemyTeam = enemyEntity.EntityIsEnemySmart(currEntity);
                    if(currEntity.IsImmovable && !canHitImmovable)
                        continue;

                    if (hitEnemy - hitFriendly > 0)
                    {
                        if (isEnemyTeam == false) continue;
                    }
                    else if (hitFriendly - hitEnemy > 0)
                    {
                        if (isEnemyTeam == true) continue;
                    }

                    if (enemyEntity.UID == currEntity.UID)
                        continue;

                    // Single-target beams test the CollisionSphere, while multi-hit beams test the
                    // BoundingSphere.
                    if (canHitMultiple == 0)
                        d = (CydeTia.Util.MathUtil.RectangleRayBallIntersection(rectRay, ref currEntity.CollisionSphere));
                    else
                        d = (CydeTia.Util.MathUtil.RectangleRayBallIntersection(rectRay, ref currEntity.BoundingSphere));

                    // A negative result from RectangleRayBallIntersection means no intersection.
                    // Otherwise d is the distance along the beam to the sphere.
                    if (d >= 0)
                    {
                        if (canHitMultiple == 0)
                        {
                            // Keeping only hits closer than the current distance leaves the
                            // nearest entity in minEntity. For example, hits at 40 and then 25 on
                            // a 100-long beam leave distance at 25.
                            if (d < distance)
                            {
                                minEntity = currEntity;
                                distance = d;
                                minEntityDistance = distance;
                            }
                        }
                        else
                        {
                            // In multi-hit mode every overlapping entity is recorded at once, and
                            // distance stays at the full length.
                            if (isEnemyTeam == true)
                                ability.HitEnemyEntityUIDs.Add(currEntity.UID);
                            else
                                ability.HitFriendlyEntityUIDs.Add(currEntity.UID);
                        }
                    }
                }
            }

            // The projectile filter uses the distance already cut down by the nearest entity. A
            // projectile farther away than that entity can therefore not become the closest hit.
            if((hitEnemyProjectile + hitFriendlyProjectile) > 0)
            {
                // Get projectiles by quadtree
                ProjectileByPartition.Filter(ray.Position, ray.Direction, distance, width);

                // Check projectile collisions
                for (int i = 0; i < ProjectileByPartition.FilteredResult.Count; ++i)
                {
                    // The projectile's owner must still be in EByID, or the lookup throws.
                    // Projectiles whose owner is gone are skipped, as in the circle test below.
                    currProj = ProjectileByPartition.FilteredResult[i];
                    if (!EByID.ContainsKey(currProj.OwnerUID))
                        continue;
                    bool isEnemyTeam = enemyEntity.EntityIsEnemySmart(EByID[currProj.OwnerUID]);

                    // The projectile team is taken from the projectile's owner, using the same
                    // enemy/friendly rule as for entities.
                    if (hitEnemyProjectile - hitFriendlyProjectile > 0)
                    {
                        if (isEnemyTeam == false) continue;
                    }
                    else if (hitFriendlyProjectile - hitEnemyProjectile > 0)
                    {
                        if (isEnemyTeam == true) continue;
                    }

                    d = (CydeTia.Util.MathUtil.RectangleRayBallIntersection(rectRay, ref currProj.BoundingSphere));
                    if (d >= 0)
                    {
                        if (canHitMultiple == 0)
                        {
                            // A projectile closer than the nearest entity lowers distance again
                            // and becomes minProj. The entity recorded earlier keeps its own
                            // larger minEntityDistance.
                            if (d < distance)
                            {
                                minProj = currProj;
                                distance = d;
                                minProjDistance = distance;
                            }
                        }
                        else
                        {
                            if (isEnemyTeam == true)
                                ability.HitEnemyProjectiles.Add(currProj);
                            else
                                ability.HitFriendlyProjectiles.Add(currProj);
                        }
                    }
                }
            }

            // Only in single-target mode can one of the two minimums drop below length, so exactly
            // the closer of minEntity and minProj is recorded. For example, an entity at 30 and a
            // projectile at 20 record only the projectile. When nothing was hit both minimums
            // equal length and neither branch runs.
            if (minEntityDistance < minProjDistance)
            {
                if (enemyEntity.EntityIsEnemySmart(minEntity))
                    ability.HitEnemyEntityUIDs.Add(minEntity.UID);
                else
                    ability.HitFriendlyEntityUIDs.Add(minEntity.UID);
            }
            else if (minProjDistance < minEntityDistance)
            {
                // minProj's owner passed the EByID check inside the loop, so this lookup uses an
                // owner that was present during that pass.
                if (enemyEntity.EntityIsEnemySmart(EByID[minProj.OwnerUID]))
                    ability.HitEnemyProjectiles.Add(minProj);
                else
                    ability.HitFriendlyProjectiles.Add(minProj);
            }

            // The result is the beam length to draw: the nearest hit or obstruction in
            // single-target mode, or the full length in multi-hit mode.
            return distance;
        }

        /// <summary>
        /// Adds to the caller's list the UIDs of enemy entities whose bounding circle overlaps the
        /// cone. The list is not cleared first.
        /// </summary>
        public static void GetEnemyConeCollisions(ushort shooterUID, Vector2 position, Vector2 direction, 
            float coneLength, float cosConeAngle, float sinConeAngle, List<ushort> hitEntityUIDsHolder, 
            bool canHitUntargetable = true, bool canHitImmovable = true)
        {
            CommonEntityConeCollision(shooterUID, position, direction, coneLength, cosConeAngle, 
                sinConeAngle, hitEntityUIDsHolder, canHitUntargetable, canHitImmovable, true);
        }

        /// <summary>
        /// Same cone test as the enemy version, but it keeps only entities that are not enemies of
        /// the shooter.
        /// </summary>
        public static void GetFriendlyConeCollisions(ushort shooterUID, Vector2 position, Vector2 direction, 
            float coneLength, float cosConeAngle, float sinConeAngle, List<ushort> hitEntityUIDsHolder, 
            bool canHitUntargetable = true, bool canHitImmovable = true)
        {
            CommonEntityConeCollision(shooterUID, position, direction, coneLength, cosConeAngle, 
                sinConeAngle, hitEntityUIDsHolder, canHitUntargetable, canHitImmovable, false);
        }


        /// <summary>
        /// Shared body of the two entity cone queries. The partition is filtered by a circle of
        /// radius coneLength around the apex, and MathUtil.CircleConeCollision then does the exact
        /// test for each candidate.
        /// </summary>
        private static void CommonEntityConeCollision(ushort shooterUID, Vector2 position, Vector2 direction, 
            float coneLength, float cosConeAngle, float sinConeAngle, List<ushort> hitEntityUIDsHolder, 
            bool canHitUntargetable = true, bool canHitImmovable = true, bool targetEnemy = true)
        {
            Entity shooter = EByID[shooterUID];
            EntityByPartition.Filter(position, coneLength);
            Entity currEntity;
            for (int i = 0; i < EntityByPartition.FilteredResult.Count; i++)
            {
                currEntity = EntityByPartition.FilteredResult[i];
                if (currEntity.IsImmovable && !canHitImmovable)
                    continue;
                // When canHitUntargetable is true the targetability check is skipped entirely
                // through short-circuiting.
                if (!(canHitUntargetable || currEntity.IsTargetableBy(shooter)))
                    continue;
                // The XOR drops every candidate whose enemy status differs from targetEnemy. With
                // targetEnemy true, a friendly gives true ^ false = true and is skipped.
                if (targetEnemy ^ shooter.EntityIsEnemySmart(currEntity))
                    continue;

                if (MathUtil.CircleConeCollision(currEntity.Position2D, currEntity.BoundingSphere.Radius,
                    position, direction, coneLength, cosConeAngle, sinConeAngle) == true)
                {
                    hitEntityUIDsHolder.Add(currEntity.UID);
                }
            }
        }

        /// <summary>
        /// Adds projectiles owned by the shooter's enemies that overlap the cone to the caller's
        /// list.
        /// </summary>
        public static void GetEnemyProjectileConeCollisions(ushort shooterUID, Vector2 position, Vector2 direction,
            float coneLength, float cosConeAngle, float sinConeAngle, List<Projectile> hitProjectilesHolder,
            bool canHitUnkillable = true, bool canHitImmovable = true, bool canHitStealth = true)
        {
            CommonProjectileConeCollision(shooterUID, position, direction, coneLength, cosConeAngle, sinConeAngle,
                hitProjectilesHolder, canHitUnkillable, canHitImmovable, canHitStealth, true);
        }

        /// <summary>
        /// Adds projectiles whose owners are not enemies of the shooter and that overlap the cone.
        /// </summary>
        public static void GetFriendlyProjectileConeCollisions(ushort shooterUID, Vector2 position, Vector2 direction,
            float coneLength, float cosConeAngle, float sinConeAngle, List<Projectile> hitProjectilesHolder,
            bool canHitUnkillable = true, bool canHitImmovable = true, bool canHitStealth = true)
        {
            CommonProjectileConeCollision(shooterUID, position, direction, coneLength, cosConeAngle, sinConeAngle,
                hitProjectilesHolder, canHitUnkillable, canHitImmovable, canHitStealth, false);
        }



        /// <summary>
        /// Shared body of the projectile cone queries. Each of the three flags, when false,
        /// excludes one kind of projectile, and the team is read from the projectile's owner.
        /// </summary>
        private static void CommonProjectileConeCollision(ushort shooterUID, Vector2 position, Vector2 direction,
            float coneLength, float cosConeAngle, float sinConeAngle, List<Projectile> hitProjectilesHolder,
            bool canHitUnkillable = true, bool canHitImmovable = true, bool canHitStealth = true, bool targetEnemy = true)
        {
            Entity shooter = EByID[shooterUID];
            ProjectileByPartition.Filter(position, coneLength);
            Projectile currProj;
            for (int i = 0; i < ProjectileByPartition.FilteredResult.Count; i++)
            {
                currProj = ProjectileByPartition.FilteredResult[i];
                if (!currProj.CanBeKilled && !canHitUnkillable)
                    continue;
                // A projectile with Mass equal to float.MaxValue is treated as immovable.
                if (currProj.Mass == float.MaxValue && !canHitImmovable)
                    continue;
                if (currProj.IsStealth && !canHitStealth)
                    continue;
                // Projectiles whose owner is no longer in EByID are skipped, because the team test
                // below needs the owner.
                if (!EByID.ContainsKey(currProj.OwnerUID))
                    continue;
                if (targetEnemy ^ shooter.EntityIsEnemySmart(EByID[currProj.OwnerUID]))
                    continue;

                if (MathUtil.CircleConeCollision(currProj.Position, currProj.BoundingSphere.Radius,
                    position, direction, coneLength, cosConeAngle, sinConeAngle) == true)
                {
                    hitProjectilesHolder.Add(currProj);
                }
            }
        }

        /// <summary>
        /// Adds enemy entities within the circle to the ability's HitEnemyEntityUIDs and returns
        /// how many were added in this call.
        /// </summary>
        public static int GetEnemyCircleCollisions(Ability ability, Vector2 position, float radius,
            bool canHitUntargetable = true, bool canHitImmovable = true)
        {
            return CommonEntityCircleCollision(ability.HitEnemyEntityUIDs, ability, position,
                radius, canHitUntargetable, canHitImmovable, true);
        }

        /// <summary>
        /// Adds non-enemy entities within the circle to the ability's HitFriendlyEntityUIDs and
        /// returns how many were added in this call.
        /// </summary>
        public static int GetFriendlyCircleCollisions(Ability ability, Vector2 position, float radius,
            bool canHitUntargetable = true, bool canHitImmovable = true)
        {
            return CommonEntityCircleCollision(ability.HitFriendlyEntityUIDs, ability, position,
                radius, canHitUntargetable, canHitImmovable, false);
        }

        /// <summary>
        /// Shared circle query against entities. A hit means the two circles touch or overlap.
        /// Squared distances are compared, so no square root is taken.
        /// </summary>
        private static int CommonEntityCircleCollision(List<ushort> uids, Ability ability, Vector2 position, float radius,
            bool canHitUntargetable = true, bool canHitImmovable = true, bool targetEnemy = true)
        {
            // Caps the radius at the float value of int.MaxValue, about 2.1e9, before it is passed
            // to the partition filter and squared.
            radius = radius < (float)int.MaxValue ? radius : int.MaxValue;

            Entity enemyEntity = EByID[ability.OwnerUID];
            Entity tempEntity;
            float xDiff, yDiff, dist, radiiSum;
            int ret = 0;
            EntityByPartition.Filter(position, radius);
            for (int i = 0; i < EntityByPartition.FilteredResult.Count; i++)
            {
                tempEntity = EntityByPartition.FilteredResult[i];

                if (tempEntity.IsTargetableBy(enemyEntity) == false && canHitUntargetable == false)
                    continue;
                if (tempEntity.IsImmovable && !canHitImmovable)
                    continue;

                // Same XOR team rule as the cone queries, seen from the ability's owner.
                if (targetEnemy ^ enemyEntity.EntityIsEnemySmart(tempEntity))
                    continue;

                xDiff = tempEntity.Position2D.X - position.X;
                yDiff = tempEntity.Position2D.Y - position.Y;
                dist = xDiff * xDiff + yDiff * yDiff;
                radiiSum = radius + tempEntity.BoundingSphere.Radius;
                // Touching counts as a hit. For example, a centre 5 units away with radii 3 and 2
                // gives 25 <= 25.
                if (dist <= radiiSum * radiiSum)
                {
                    // Entries are appended, so an entity already in the list from an earlier query
                    // appears again.
                    uids.Add(tempEntity.UID);
                    ret++;
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds enemy-owned projectiles inside the circle to the ability's HitEnemyProjectiles.
        /// </summary>
        public static void GetEnemyProjectileCircleCollisions(Ability ability, Vector2 position, float radius,
            bool canHitUnkillable = true, bool canHitImmovable = true, bool canHitStealth = true)
        {
            CommonProjectileCircleCollision(ability.HitEnemyProjectiles, ability, position, 
                radius, canHitUnkillable, canHitImmovable, canHitStealth, true);
        }

        /// <summary>
        /// Adds projectiles whose owners are not enemies of the ability's owner to
        /// HitFriendlyProjectiles.
        /// </summary>
        public static void GetFriendlyProjectileCircleCollisions(Ability ability, Vector2 position, float radius,
            bool canHitUnkillable = true, bool canHitImmovable = true, bool canHitStealth = true)
        {
            CommonProjectileCircleCollision(ability.HitFriendlyProjectiles, ability, position, 
                radius, canHitUnkillable, canHitImmovable, canHitStealth, false);
        }

        /// <summary>
        /// Projectile counterpart of the entity circle query, with the same skip flags as the
        /// projectile cone query. The radius is not capped here.
        /// </summary>
        private static void CommonProjectileCircleCollision(List<Projectile> projectiles, Ability ability, Vector2 position, float radius,
            bool canHitUnkillable = true, bool canHitImmovable = true, bool canHitStealth = true, bool targetEnemy = true)
        {
            Entity enemyEntity = EByID[ability.OwnerUID];
            ProjectileByPartition.Filter(position, radius);
            Projectile currProj;
            float xDiff, yDiff, dist, radiiSum;
            for (int i = 0; i < ProjectileByPartition.FilteredResult.Count; i++)
            {
                currProj = ProjectileByPartition.FilteredResult[i];
                if (currProj.CanBeKilled == false && !canHitUnkillable)
                    continue;
                if (currProj.Mass == float.MaxValue && !canHitImmovable)
                    continue;
                if (currProj.IsStealth && !canHitStealth)
                    continue;
                if (!EByID.ContainsKey(currProj.OwnerUID))
                    continue;

                if (targetEnemy ^ enemyEntity.EntityIsEnemySmart(EByID[currProj.OwnerUID]))
                    continue;

                xDiff = currProj.Position.X - position.X;
                yDiff = currProj.Position.Y - position.Y;
                dist = xDiff * xDiff + yDiff * yDiff;
                radiiSum = radius + currProj.BoundingSphere.Radius;
                if (dist <= radiiSum * radiiSum)
                {
                    projectiles.Add(currProj);
                }
            }
        }

        /// <summary>
        /// Returns the UID from the list whose entity is nearest to the point, or 0 when the list
        /// is empty. Because the comparison is &lt;=, the last of several equally near entities
        /// wins.
        /// </summary>
        public static ushort GetNearestEntityToPoint(Vector2 position, List<ushort> uids)
        {
            Vector2 diffVec = new Vector2();
            float shortestDist = float.MaxValue;
            float dist; ushort ret = 0;
            Entity tempEnt;
            for (int i = 0; i < uids.Count; i++)
            {
                tempEnt = EByID[uids[i]];
                diffVec.X = tempEnt.Position2D.X - position.X;
                diffVec.Y = tempEnt.Position2D.Y - position.Y;
                dist = diffVec.X * diffVec.X + diffVec.Y * diffVec.Y;
                // shortestDist starts at float.MaxValue, so the first entity is always taken.
                if (dist <= shortestDist)
                {
                    ret = uids[i];
                    shortestDist = dist;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns a list of all entities that are targetable by the player.
        /// </summary>
        /// <param name="output"></param>
        /// <param name="owner"></param>
        public static void GetTargetable(List<ushort> output, Entity owner, float radius)
        {
            Entity temp;
            Vector2 p = owner.Position2D; float xDiff, yDiff;
            float len2, rad2 = radius * radius;

            // EnemyEntities is a list of lists, presumably one per enemy faction, and both levels
            // are walked in full.
            for (int k = 0; k < owner.Faction.EnemyEntities.Count; ++k)
            {
                for (int j = 0; j < owner.Faction.EnemyEntities[k].Count; ++j)
                {
                    temp = owner.Faction.EnemyEntities[k][j];
                    if (temp.IsTargetableBy(owner) == false || temp.IgnoredByAI == true)
                        continue;

                    xDiff = temp.Position2D.X - p.X;
                    yDiff = temp.Position2D.Y - p.Y;
                    len2 = xDiff * xDiff + yDiff * yDiff;
                    if (len2 <= rad2)
                    {
                        output.Add(temp.UID);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the HitData object holding all the projectiles hit and their respctive information.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="hitEntityUID">UID of the directly hit entity, or 0 if there is none.</param>
        public static void GetProjectileCollisions(Projectile p, ushort hitEntityUID)
        {
            p.HitData = new ProjectileHitData();
            if (hitEntityUID != 0)
            {
                p.HitData.HitEntityUIDs.Add(hitEntityUID);
                // The offset is the projectile position minus the entity's display position. The
                // display Z is used as the 2D Y, matching how 2D positions map onto the 3D X/Z
                // plane.
                p.HitData.RelativeHitPositions.Add(new Vector2(p.Position.X - EByID[hitEntityUID].DisplayState.Position.X, p.Position.Y - EByID[hitEntityUID].DisplayState.Position.Z));
            }

            // A zero ImpactRadius means no splash, so only the direct hit is reported.
            if (p.ImpactRadius != 0)
            {
                float xDiff, zDiff, radiiSum;
                Entity tempEntity; Entity anOwner = EByID[p.OwnerUID];
                EntityByPartition.Filter(p.Position, (float)p.ImpactRadius);
                bool isEnemy;
                for (int i = 0; i < EntityByPartition.FilteredResult.Count; i++)
                {
                    tempEntity = EntityByPartition.FilteredResult[i];
                    isEnemy = anOwner.EntityIsEnemySmart(tempEntity);
                    // HitsEnemy and HitsFriendly are compared the same way as the laser's flags.
                    // If they are equal, both teams can be splashed.
                    if (p.HitsEnemy - p.HitsFriendly > 0)
                    {
                        if (isEnemy == false) continue;
                    }
                    else if (p.HitsFriendly - p.HitsEnemy > 0)
                    {
                        if (isEnemy == true) continue;
                    }


                    // The directly hit entity is already in the list, so it is not added a second
                    // time by the splash.
                    if (p.HitData.HitEntityUIDs.Contains(tempEntity.UID))
                        continue;

                    xDiff = p.Position.X - tempEntity.DisplayState.Position.X;
                    zDiff = p.Position.Y - tempEntity.DisplayState.Position.Z;
                    radiiSum = p.ImpactRadius + tempEntity.BoundingSphere.Radius;
                    // The splash reaches an entity whose bounding circle overlaps the impact
                    // circle. The stored offset uses the same projectile-minus-entity sign as the
                    // direct hit.
                    if (xDiff * xDiff + zDiff * zDiff <= radiiSum * radiiSum)
                    {
                        p.HitData.HitEntityUIDs.Add(tempEntity.UID);
                        p.HitData.RelativeHitPositions.Add(new Vector2(xDiff, zDiff));
                    }
                }
            }
        }

        /// <summary>
        /// Fills data with the distinct FieldTypes of the active fields whose circle overlaps the
        /// entity's bounding circle. The list is cleared first, so results never build up across
        /// calls.
        /// </summary>
        public static void GetEntityFieldTypeCollisionData(Entity entity, List<FieldType> data)
        {
            data.Clear();

            Vector2 temp = new Vector2();
            LinkedListNode<Field> currField = ActiveFields.First;
            while (currField != null)
            {
                temp.X = currField.Value.Circle.Position.X - entity.Position2D.X;
                temp.Y = currField.Value.Circle.Position.Y - entity.Position2D.Y;
                float amagnitude = (temp.X * temp.X) + (temp.Y * temp.Y);
                // The radii sum is squared in the comparison below, so it is checked against the
                // squared centre distance. Unlike the other queries, exact touching does not count
                // here.
                float totalsqradius = entity.BoundingSphere.Radius + currField.Value.Circle.Radius;

                // The Contains check keeps each FieldType at most once even when several fields of
                // that type overlap the entity.
                if (amagnitude < totalsqradius * totalsqradius && data.Contains(currField.Value.Type) == false)
                {
                    data.Add(currField.Value.Type);

                }

                currField = currField.Next;
            }
        }
        #endregion
        #region Creation


        /// <summary>
        /// Each client has a character controlled by another client. The host has authority when a clients character is killed if they should respawn or not.
        /// NEEDS TO BE CALLED BEFORE THE ENTITY SPAWN, specifically before readydata is given. Otherwise bullets and other things break.
        /// </summary>
        public static void AddEntity(Entity entity, bool createdLocally = true, bool forceLocalControl = false)
        {
            // Remotely created entities keep the ClientID they already carry. Only local creation
            // assigns one.
            if (createdLocally)
            {
                int clientID = LocalClientID;
                // Player-controlled entities, or calls with forceLocalControl, stay on the local
                // client. Otherwise the client with the lowest network balance weight is chosen;
                // on a tie the first one found is kept, and if ClientIDEntities is empty the local
                // client keeps the entity.
                if (!entity.IsPlayerControlled && forceLocalControl == false)
                {
                    //Finds the least busy remote client. CAN BE THE HOST.
                    float currWeight = 0;
                    float minWeight = int.MaxValue;
                    foreach (int ID in ClientIDEntities.Keys)
                    {
                        currWeight = ClientManager.GetNetworkBalanceWeightOfClient(ID);
                        if (currWeight < minWeight)
                        {
                            clientID = ID;
                            minWeight = currWeight;
                        }
                    }
                }
                entity.ClientID = clientID;
            }

            // IsLocal is derived from ClientID in every case, including entities received from
            // other clients.
            entity.IsLocal = entity.ClientID == LocalClientID ? (byte)1 : (byte)0;

            //Add Entity to Manager
            if (!Entities[entity.Faction.Type].Contains(entity))
            {
                Entities[entity.Faction.Type].Add(entity);
            }

            //Add to a dictionary to search by UID.
            if (!EByID.Keys.Contains(entity.UID))
                EByID.Add(entity.UID, entity);


            // The per-client list is created on first use, so a client with no entities yet gets
            // an entry here.
            if (!ClientIDEntities.Keys.Contains(entity.ClientID))
                ClientIDEntities.Add(entity.ClientID, new List<Entity>());
            if (!ClientIDEntities[entity.ClientID].Contains(entity))
                ClientIDEntities[entity.ClientID].Add(entity);

            // Stealth bookkeeping for the faction is updated after the entity is in the faction
            // list.
            OnEntityAddStealthAmountLogic(entity.Faction, entity);

            // The creation packet is written once per entity, and only after this client's own
            // creation has been written, so the entity is not announced before its client.
            if (createdLocally && !entity.HasWrittenCreation && NetManager.ShouldWritePackets == 1 && NetManager.HasWrittenClientCreation == true)
            {
                entity.WriteCreationPacket(NetManager.Writer);
            }

            // EVENT
            if (EventManager.OnEntityAdded != null)
                EventManager.OnEntityAdded(entity.UID);
        }
        /// <summary>
        /// Splits the UID space into n adjacent sections, one per client, and reserves the top 512
        /// UIDs of each section for players. With n = 4, uidsPerChunk = 65535 / 4 - 1 = 16382,
        /// which gives [1, 16382], [16383, 32764], [32765, 49146] and [49147, 65528]. UID 0 belongs
        /// to no section.
        /// </summary>
        public static void InitUIDSections(byte n)
        {
            UIDSections = new Ushort2[n];
            PlayerUIDs = new ushort[n];
            ushort uidsPerChunk = (ushort)(ushort.MaxValue / n - 1);
            ushort startUID = 1; ushort endUID = uidsPerChunk;
            for (int i = 0; i < UIDSections.Length; i++)
            {
                UIDSections[i] = new Ushort2(startUID, endUID);
                startUID += uidsPerChunk; endUID += uidsPerChunk;
                // Each player counter starts at Y - 512, for example 15870 in section 0. Ordinary
                // UIDs wrap before reaching that value.
                PlayerUIDs[i] = (ushort)(UIDSections[i].Y - 512); // Note, safe number from rest of uids
            }

            // Needs LocalUIDSection to be valid for the new table.
            ResetCurrentUID();
        }
        /// <summary>
        /// Restarts ordinary UID allocation at the first UID of the local section.
        /// </summary>
        public static void ResetCurrentUID()
        {
            CurrentUID = UIDSections[LocalUIDSection].X;
        }
        /// <summary>
        /// Uses the CurrentUID to check for the next collision free UID.
        /// </summary>
        /// <returns></returns>
        public static ushort GetUnqiueEntityUID()
        {
            // If CurrentUID is still free it is returned unchanged. Callers must therefore add the
            // entity to EByID before asking again, or the same UID comes back.
            CurrentUID = GetNextUniqueUIDInSection(CurrentUID, LocalUIDSection);
            return CurrentUID;
        }
        /// <summary>
        /// Walks forward from currentUID to the first UID not in EByID. On reaching Y - 512 it
        /// wraps to the section start, so ordinary UIDs stay in [X, Y - 513] and never enter the
        /// player range. A free starting value is returned as is.
        /// </summary>
        private static ushort GetNextUniqueUIDInSection(ushort currentUID, byte section)
        {
            while (EByID.Keys.Contains(currentUID))
            {
                currentUID++;
                if (currentUID >= UIDSections[section].Y - 512)
                    currentUID = UIDSections[section].X;
            }

            return currentUID;
        }
        /// <summary>
        /// Returns the next free player UID for a section. A pending PlayerUIDOverride is used once
        /// and then cleared, without checking EByID. Otherwise the counter advances and wraps from
        /// above Y back to Y - 512. In section 0 of four, the first call returns 15871 if it is
        /// free.
        /// </summary>
        public static ushort GetPlayerUIDInSection(byte section)
        {
            if (PlayerUIDOverride != null)
            {
                PlayerUIDs[section] = (ushort)PlayerUIDOverride;
                PlayerUIDOverride = null;
            }
            else
            {
                do
                {
                    PlayerUIDs[section]++;
                    if (PlayerUIDs[section] > UIDSections[section].Y)
                    {
                        PlayerUIDs[section] = (ushort)(UIDSections[section].Y - 512);
                    }
                }
                while (EByID.ContainsKey(PlayerUIDs[section]));
            }

            return PlayerUIDs[section];
        }
        /// <summary>
        /// Finds the highest UID held by a non-player entity in the section and returns the next
        /// free UID after it. For example, if UIDs 1, 2 and 5 are used, it returns 6 if 6 is free.
        /// With no such entity the search starts from the section start, which is returned when
        /// free.
        /// </summary>
        public static ushort GetOpenUIDAfterHighestUsedInSection(byte section)
        {
            ushort highest = UIDSections[section].X;
            foreach (ushort uid in EByID.Keys)
            {
                if (uid > highest && GetUIDSection(uid) == section && EByID[uid].IsPlayerControlled == false)
                    highest = uid;
            }
             highest = GetNextUniqueUIDInSection(highest, section);

            return highest;
        }

        /// <summary>
        /// Section bounds are inclusive. UIDs outside every section, such as 0 or 65529 and above
        /// when n = 4, return byte.MaxValue.
        /// </summary>
        public static byte GetUIDSection(ushort uid)
        {
            for (byte i = 0; i < UIDSections.Length; ++i)
            {
                if (uid >= UIDSections[i].X && uid <= UIDSections[i].Y)
                    return i;
            }

            return byte.MaxValue;
        }

        #endregion

        #region Removal & Switching
        /// <summary>
        /// Convenience overload that removes by the entity's UID.
        /// </summary>
        public static void RemoveEntity(Entity entity, bool dispose = true)
        {
            RemoveEntity(entity.UID, dispose);
        }

        /// <summary>
        /// Removes an entity from all ClientManager lists so it can no longer be
        /// referenced. If the entity isn't already null, call DisposeEntity which will do this and dispose.
        /// </summary>
        /// <param name="uid"></param>
        public static void RemoveEntity(ushort uid, bool dispose = true)
        {
            Entity entity = EByID[uid];
            bool isLocal = entity.IsLocal == 1;

            if(dispose)
                EByID[uid].Dispose();

            // Remove entity from faction list.
            Entities[EByID[uid].Faction.Type].Remove(EByID[uid]);
            ClientIDEntities[EByID[uid].ClientID].Remove(EByID[uid]);

            RemoveEntityFromStealthAmounts(EByID[uid].Faction, uid);

            // Any entity still targeting the removed one gets TargetUID 0, so no stale target UID
            // remains.
            foreach (ushort eID in EByID.Keys)
                if (EByID[eID].TargetUID == uid)
                    EByID[eID].TargetUID = 0;

            if (EventManager.OnEntityRemoved != null)
                EventManager.OnEntityRemoved(uid);

            EByID.Remove(uid);

            // The owner is checked first because it may already have been removed.
            if (EByID.ContainsKey(entity.UIDofOwner))
                if (EByID[entity.UIDofOwner].ActiveEntityUIDs.Contains(uid))
                    EByID[entity.UIDofOwner].ActiveEntityUIDs.Remove(uid);


            // The death packet goes out only for disposing removals of local entities. Removing
            // without disposing sends nothing.
            if (dispose)
            {
                if (isLocal == true && NetManager.ShouldWritePackets == 1)
                {
                    NetManager.Writer.Write((byte)PacketType.EntityDeath);
                    NetManager.Writer.Write(uid);
                }
            }
        }

        /// <summary>
        /// Replaces a local entity with a new one, for example when a ship changes hull. The new
        /// entity copies the old one's data, is added with local control forced, and takes over
        /// LocalShip, the camera and the HUD if the old entity was the local ship. Remote entities
        /// are left untouched.
        /// </summary>
        public static void SwitchEntity(Entity existingEntity, Entity newEntity)
        {
            if (existingEntity.IsLocal == 0) // Only local entities can be switched. Remote entities should be removed and then create something new.
                return;

            newEntity.CopyDataFromEntity(existingEntity);

            existingEntity.PrepareEntityForRemoval(true);
            // Forcing local control keeps the replacement on this client instead of sending it to
            // the least busy client. AddEntity may already write the new entity's creation packet,
            // so the switch packet below follows it on the same writer.
            AddEntity(newEntity, true, true);

            // If local ship, update camera and HUD.
            if (existingEntity == LocalShip)
            {
                // If newEntity is not a PlayerShip, the as-cast sets LocalShip to null.
                LocalShip = newEntity as PlayerShip;
                CameraManager.ActiveCamera.LocalShipChangedLogic(newEntity);
                HudMainScreen.Reset();
            }

            // Event.
            if (EventManager.OnEntitySwitch != null)
                EventManager.OnEntitySwitch(existingEntity.UID, newEntity.UID);

            // Write Packet.
            if (NetManager.ShouldWritePackets == 1)
            {
                NetManager.Writer.Write((byte)PacketType.EntitySwitch);
                NetManager.Writer.Write(existingEntity.UID);
                NetManager.Writer.Write(newEntity.UID);
            }

        }

        /// <summary>
        /// Clones the hull's player ship by template ID, applies the template's settings to the
        /// clone and swaps it in for the current LocalShip.
        /// </summary>
        public static void SwitchLocalTemplate(HullTemplateData template)
        {
            PlayerShip newShip = (PlayerShip)HullManager.PlayerShips[(int)template.ID].CloneAsLocal();
            template.ApplyDataToPlayerShip(newShip);

            SwitchEntity(LocalShip, newShip);
        }
        #endregion

        #region Creation
        /// <summary>
        /// Creates a world object, places it, adds it to the manager and spawns it.
        /// </summary>
        public static WObject CreateAndAddWObject(Vector2 position, Vector2 velocity, WObjectData data, ushort ownerUID = 0, 
            FactionType faction = FactionType.FreeLancers, bool forceLocalControl = false, Vector2? faceDir = null)
        {
            WObject wobject = EntityManager.GetLocalEntityByID(EntityManager.WObject.ID) as WObject;
            wobject.SetData(data, true);
            if (faceDir.HasValue)
            {
                wobject.SimulationState.FaceDirection = faceDir.Value;
                wobject.SimulationState.SetRotationToFaceDir();
            }
            wobject.SimulationState.Position.X = position.X;
            wobject.SimulationState.Position.Z = position.Y;

            wobject.Faction = FactionManager.Factions[(byte)faction];

            // With an owner, registration goes through the owner's AddActiveEntity. Otherwise the
            // object is added directly.
            if (ownerUID != 0)
            {
                EByID[ownerUID].AddActiveEntity(wobject, true, forceLocalControl);
            }

            else
            {
                AddEntity(wobject, true, forceLocalControl);
            }

            // Spawn is called after registration, which is the order AddEntity's notes require.
            // The velocity is assigned after Spawn.
            wobject.Spawn(true, false, true);
            wobject.SimulationState.Velocity.X = velocity.X;
            wobject.SimulationState.Velocity.Z = velocity.Y;

            return wobject;
        }
        #endregion
        #region Misc
        public static void DoUniqueUIDEntityCreationLogic(Entity beingAdded)
        {
            ushort uid = beingAdded.UID;
            if (EByID.ContainsKey(uid))
            {
                // Exisiting item at same UID location.
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// Non-player entities may always switch faction. A player may switch only when this client
        /// is host and the target faction has fewer players than the mission's PlayersPerSide, so
        /// non-host clients get false for players.
        /// </summary>
        public static bool CheckValidEntitySwitch(Entity entity, Faction oldFaction, Faction newFaction)
        {
            if (entity.IsPlayerControlled == false)
                return true;

            return IsHost && ClientManager.GetNumPlayersInFaction(newFaction.Type) < MissionManager.CurrentMission.NetData.PlayersPerSide;
        }

        /// <summary>
        /// Counts live player-controlled entities of the faction across EByID, skipping those
        /// pending removal.
        /// </summary>
        public static byte GetNumPlayersInFaction(FactionType faction)
        {
            byte count = 0;
            Entity tempEntity;
            foreach (ushort uid in EByID.Keys)
            {
                tempEntity = EByID[uid];
                if (tempEntity.IsPendingRemoval())
                    continue;
                if (tempEntity.Faction.Type == faction && tempEntity.IsPlayerControlled)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Like GetNumPlayersInFaction, but also counts entities that were once player-controlled
        /// and are now run by AI.
        /// </summary>
        public static byte GetNumPlayersInFactionIncludingAI(FactionType faction)
        {
            byte count = 0;
            Entity tempEntity;
            foreach (ushort uid in EByID.Keys)
            {
                tempEntity = EByID[uid];
                if (tempEntity.IsPendingRemoval())
                    continue;
                if (tempEntity.Faction.Type == faction)
                {
                    if (tempEntity.IsPlayerControlled || tempEntity.WasPlayerControlled)
                        count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Moves an entity between faction lists, keeps stealth records in step and gives every
        /// entity in its ActiveEntityUIDs the new faction too. On the host it can also write the
        /// switch packet. Switching to the same faction does nothing.
        /// </summary>
        public static void SwitchEntityFaction(Entity entity, Faction oldFaction, Faction newFaction, bool writeData)
        {
            if (oldFaction.ID == newFaction.ID)
                return;

            // if host then add write faction packet
            if (IsHost)
            {
                if (writeData)
                {
                    NetManager.WriteFactionSwitch(entity.UID, newFaction.Type);
                }
            }

            if (Entities[oldFaction.Type].Contains(entity))
            {
                RemoveEntityFromStealthAmounts(oldFaction, entity.UID);
                Entities[oldFaction.Type].Remove(entity);
            }
            // The backing field _Faction is assigned directly, while the owned entities below are
            // given the Faction property.
            entity._Faction = newFaction;

            if (!Entities[newFaction.Type].Contains(entity))
            {
                Entities[newFaction.Type].Add(entity);
                RefreshEntityStealthAmounts(newFaction, entity);
            }


            for (int i = 0; i < entity.ActiveEntityUIDs.Count; i++)
            {
                EByID[entity.ActiveEntityUIDs[i]].Faction = newFaction;
            }

            // The event fires only for entities registered in EByID.
            if (EventManager.OnFactionSwitch != null && EByID.ContainsKey(entity.UID))
                EventManager.OnFactionSwitch(oldFaction.Type, newFaction.Type, entity.UID);
        }

        /// <summary>
        /// Finds an ai ship who was previously a player to swap to the other faction. Essentially finds the ship with lowest health percentage.
        /// </summary>
        public static Entity FindAIShipToRemoveOnFactionSwitch(FactionType faction)
        {
            Entity ret = null;
            float minPercent = float.MaxValue;
            float currPercent;

            for (int i = 0; i < Entities[faction].Count; i++)
            {
                if (Entities[faction][i].IsPendingRemoval())
                    continue;
                if (Entities[faction][i].WasPlayerControlled)
                {
                    currPercent = Entities[faction][i].HPRatio;
                    if (currPercent < minPercent)
                    {
                        minPercent = currPercent;
                        ret = Entities[faction][i];
                    }
                }
            }

            return ret;
        }

        #endregion
    }
}
