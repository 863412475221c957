/*
 * Models an AI ship whose hostility rises or falls with the friendly and enemy ships crowded
 * around it, and which reweights targets and assist requests around attached entities. Every query
 * goes through ClientManager.EntityByPartition: each Filter call replaces the shared
 * FilteredResult, so each loop reads the list before the next Filter. UpdateLocal recomputes
 * CrowdHosility, which the Hostility getter adds to SmartHostility. The other overrides read that
 * combined value. Only the protected constructor subscribes OnDealDirectDamage, which feeds nearby
 * damage into HostilityDamage; Dispose unsubscribes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Missions;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using System;
using System.Collections.Generic;
using System.IO;

namespace CydeTia.Gameplay.Entities.Ships.AIShips
{
    public class AIMoba : AIProceduralShip
    {
        protected const float HostilityPerCrowd = 0.15f;
        protected static float HostilityRadius = 4000f;
        protected static float HostilityRadiusRecip = 1f / HostilityRadius;
        protected const float TowerSafetyRadius = 3750f;
        protected const float CrowdHostilityRange = 2f;

        /// <summary>
        /// Squared distance of 2500 units, the range inside which damage to a non-enemy counts
        /// toward HostilityDamage.
        /// </summary>
        protected static float DamageRadiusSquared = 6.25e+06f;
        protected static float DamageRadiusSquaredRecip = 1f / DamageRadiusSquared;

        /// <summary>
        /// Equals 1 / TowerSafetyRadius (1 / 3750), so a distance times this value gives its
        /// fraction of that radius.
        /// </summary>
        protected static float TowerRadiusReciprocal = 0.00026666667f;

        protected const float RequestRadius = 4000f;
        /// <summary>
        /// Equals 1 / RequestRadius (1 / 4000).
        /// </summary>
        protected static float RequestRadiusReciprocal = 0.00025f;
        protected const float RequestWeightPerEntity = 0.5f;
        /// <summary>
        /// Half of RequestWeightPerEntity, 0.25, so a nearby entity raises the multiplier half as
        /// much as one lowers it.
        /// </summary>
        protected const float RequestWeightPerEntitySubtract = RequestWeightPerEntity * 0.5f;
        protected const float RequestMinWeight = 0.001f;
        protected const float RequestMaxWeight = 100f;
        protected const float DefenseRequestDistanceMod = 0f;
        protected const float AttackRequestDistanceMod = 0f;
        protected const float PathBreakThreshold = 0.5f;

        protected float CrowdHosility;
        public override float Hostility
        {
            // Sum of SmartHostility and the crowd term, kept strictly inside (0, 1) by the epsilon
            // margins. The setter writes the base property and does not touch CrowdHosility.
            get { return MathHelper.Clamp(SmartHostility + CrowdHosility, MathUtil.Epsilon, 1f - MathUtil.Epsilon); }
            set { base.Hostility = value; }
        }

        public AIMoba(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
        }

        protected AIMoba(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs)
        {
            DynamicHostility = true;
            EventManager.OnDealDirectDamage += OnDealDirectDamage;
        }

        public override void UpdateLocal()
        {
            base.UpdateLocal();
            // The crowd term is only recomputed on frames where the target prediction interval
            // elapses. In between, the last value is kept.
            if (TargetPredictionIntervalElapsedThisFrame == 1)
            {
                ClientManager.EntityByPartition.Filter(Position2D, HostilityRadius);
                // Starts at -0.15. If the filter returns this ship itself, its zero distance and
                // shared faction add exactly +0.15, cancelling this start.
                CrowdHosility = -HostilityPerCrowd;
                Entity other;
                Vector2 diff = default(Vector2);
                float amount;
                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                {
                    other = ClientManager.EntityByPartition.FilteredResult[i];
                    if (other.IsAttached)
                    {
                        continue;
                    }
                    diff.X = Position2D.X - other.Position2D.X;
                    diff.Y = Position2D.Y - other.Position2D.Y;
                    // Linear falloff with distance, for example an entity 2000 units away gives
                    // 0.15 * (1 - 2000 / 4000) = 0.075.
                    amount = HostilityPerCrowd * (1f - (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y) * HostilityRadiusRecip);
                    amount *= (other.Faction.Type == Faction.Type) ? 1 : -1;
                    CrowdHosility += amount;
                }
                CrowdHosility = MathHelper.Clamp(CrowdHosility, -CrowdHostilityRange, CrowdHostilityRange);
                // The argument simplifies to SmartHostility. A positive crowd term is scaled by
                // it, and a negative one by max(0, 2 * (1 - SmartHostility)).
                CrowdHosility *= GetSmartCrowdHostilityMultiplier(Statistics.Hostility.Max * (SmartHostility / Statistics.Hostility.Max));
            }
        }

        /// <summary>
        /// Example: with SmartHostility 0.25, a crowd term of -0.3 becomes -0.3 * 1.5 = -0.45,
        /// while +0.3 becomes 0.3 * 0.25 = 0.075. Timid ships are pushed further by enemy crowds.
        /// </summary>
        private float GetSmartCrowdHostilityMultiplier(float multiplier)
        {
            if (CrowdHosility < 0f)
            {
                multiplier = Math.Max(0f, 2f * (1f - multiplier));
            }
            return multiplier;
        }

        protected override float GetTargetWeight(Entity target, bool isFriendly = false)
        {
            float weight = base.GetTargetWeight(target, isFriendly);
            // Only hostile, unattached targets already weighted above 1 are damped, and only while
            // this ship's hostility is under 0.5.
            if (!isFriendly && Hostility < 0.5f && !target.IsAttached && weight > 1f)
            {
                float safetyMultiplier = AfterburnerRatioEaseSpeed * target.Statistics.Priority.MaxMultiplier * target.Statistics.Priority.MaxMultiplier;
                // Capped at 1 so the damping factor can only shrink the weight.
                safetyMultiplier = Math.Min(1f, safetyMultiplier);
                ClientManager.EntityByPartition.Filter(target.Position2D, TowerSafetyRadius);
                Entity other;
                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                {
                    other = ClientManager.EntityByPartition.FilteredResult[i];
                    if (other.Faction.Type == target.Faction.Type && other.IsAttached)
                    {
                        // Each attached entity of the target's faction compounds the damping.
                        // Example: safety 0.2 and an attached entity 1875 units away give
                        // Lerp(0.2, 1, 0.5) = 0.6.
                        weight *= MathHelper.Lerp(safetyMultiplier, 1f, (target.Position2D - other.Position2D).Length() * TowerRadiusReciprocal);
                    }
                }
            }
            return weight;
        }

        protected override void AttackAssistRequestMod(Entity requester, Entity target, ref float weight)
        {
            float multiplier = 1f;
            // Only a request from an unattached entity against an attached target is reweighted.
            // Otherwise the multiplier stays 1.
            if (!requester.IsAttached && target.IsAttached)
            {
                float hostility = Hostility;
                float multSubtract = RequestWeightPerEntity * hostility;
                float multAdd = RequestWeightPerEntitySubtract * hostility;
                ClientManager.EntityByPartition.Filter(requester.Position2D, RequestRadius);
                Entity other;
                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                {
                    other = ClientManager.EntityByPartition.FilteredResult[i];
                    if (!other.IsAttached && other.Faction.Type == requester.Faction.Type)
                    {
                        // Each unattached ally near the requester lowers the multiplier, by up to
                        // (1 - 0.5 * hostility) at zero distance.
                        multiplier *= 1f - multSubtract * (1f - (other.Position2D - requester.Position2D).Length() * RequestRadiusReciprocal);
                    }
                }
                ClientManager.EntityByPartition.Filter(target.Position2D, RequestRadius);
                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                {
                    other = ClientManager.EntityByPartition.FilteredResult[i];
                    if (!other.IsAttached && other.Faction.Type == target.Faction.Type)
                    {
                        // Each unattached ally near the target raises the multiplier, by up to (1
                        // + 0.25 * hostility).
                        multiplier *= 1f + multAdd * (1f - (other.Position2D - target.Position2D).Length() * RequestRadiusReciprocal);
                    }
                }

                // Equals 1 - sqrt(|x| / half mission width) of the target. Example: half width
                // 10000 and x = 2500 give 0.5. Past the edge the value turns negative and is
                // clamped to the minimum below.
                multiplier *= MathHelper.Lerp(1f, 0f, (float)Math.Sqrt(Math.Abs(target.Position2D.X) / (MissionManager.CurrentMission.Boundaries.Size.X * 0.5f)));
                multiplier = MathHelper.Clamp(multiplier, RequestMinWeight, RequestMaxWeight);
            }
            weight = weight * multiplier;
        }

        /// <summary>
        /// Mirrors AttackAssistRequestMod with roles swapped. It uses 1 - Hostility, applies to an
        /// attached requester and unattached target, and takes the edge factor from the requester's
        /// x.
        /// </summary>
        protected override void DefendAssistRequestMod(Entity requester, Entity target, ref float weight)
        {
            float multiplier = 1f;
            if (requester.IsAttached && !target.IsAttached)
            {
                float hostility = 1f - Hostility;
                float multSubtract = RequestWeightPerEntity * hostility;
                float multAdd = RequestWeightPerEntitySubtract * hostility;
                ClientManager.EntityByPartition.Filter(requester.Position2D, RequestRadius);
                Entity other;
                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                {
                    other = ClientManager.EntityByPartition.FilteredResult[i];
                    if (!other.IsAttached && other.Faction.Type == requester.Faction.Type)
                    {
                        multiplier *= 1f + multAdd * (1f - (other.Position2D - requester.Position2D).Length() * RequestRadiusReciprocal);
                    }
                }
                ClientManager.EntityByPartition.Filter(target.Position2D, RequestRadius);
                for (int i = 0; i < ClientManager.EntityByPartition.FilteredResult.Count; i++)
                {
                    other = ClientManager.EntityByPartition.FilteredResult[i];
                    if (!other.IsAttached && other.Faction.Type == target.Faction.Type)
                    {
                        multiplier *= 1f - multSubtract * (1f - (other.Position2D - target.Position2D).Length() * RequestRadiusReciprocal);
                    }
                }

                multiplier *= MathHelper.Lerp(1f, 0f, (float)Math.Sqrt(Math.Abs(requester.Position2D.X) / (MissionManager.CurrentMission.Boundaries.Size.X * 0.5f)));
                multiplier = MathHelper.Clamp(multiplier, RequestMinWeight, RequestMaxWeight);
            }
            weight = weight * multiplier;
        }

        protected override void SetTarget(Entity target)
        {
            base.SetTarget(target);
            if (target != null)
            {
                if (Path != null)
                {
                    if (Path.Priority < 15f)
                    {
                        float hostility = Hostility;
                        // Drops a low-priority path when hostility differs from the path's by over
                        // 0.5, or leans toward the wrong kind of target. Example: Path.Hostility
                        // 0.9 and hostility 0.3 differ by 0.6, so the path is cleared.
                        if ((Math.Abs(Path.Hostility - hostility) > PathBreakThreshold) || ((hostility > PathBreakThreshold && target.IsAttached) || (hostility < PathBreakThreshold && !target.IsAttached)))
                        {
                            Path = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores null abilities, damage to this ship's enemies and damage dealt by attached
        /// entities.
        /// </summary>
        public void OnDealDirectDamage(Ability ability, float damage, ushort dealerUID, ushort recieverUID, Vector2 hitDirection)
        {
            if (ability == null)
            {
                return;
            }
            Entity reciever = ClientManager.EByID[recieverUID];
            if (EntityIsEnemy(reciever))
            {
                return;
            }
            Entity dealer = ClientManager.EByID[dealerUID];
            if (dealer.IsAttached)
            {
                return;
            }
            Vector2 diff = default(Vector2);
            diff.X = Position2D.X - reciever.Position2D.X;
            diff.Y = Position2D.Y - reciever.Position2D.Y;
            float distSq = diff.X * diff.X + diff.Y * diff.Y;
            if (distSq < DamageRadiusSquared)
            {
                // Falloff uses squared distance, and the 0.5 threshold also acts as a halving
                // factor. Example: 100 damage to a receiver 1250 units away gives 100 * (1 - 0.25)
                // * 0.5 = 37.5.
                HostilityDamage += damage * (1f - distSq * DamageRadiusSquaredRecip) * PathBreakThreshold;
            }
        }

        public override Entity Clone(BinaryReader reader)
        {
            // Reads a hull index from the stream and builds a non-local copy with the same ID and
            // no default equipment list.
            return new AIMoba(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal()
        {
            return new AIMoba(Hull, 1, ID, null);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes the handler so the event manager no longer calls into a disposed ship.
            EventManager.OnDealDirectDamage -= OnDealDirectDamage;
        }
    }
}
