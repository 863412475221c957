/*
 * A stationary AI ship that aims and fires at one chosen enemy while its engines stay off. The
 * private constructor, which both clone methods use, starts it in Sleep. DecideCurrentStrategy
 * then switches it to Aggressive for good. Each aggressive update may pick a new target by weight,
 * which mixes distance relative to weapon range, stealth, damage taken, priority and line of fire,
 * and then aims and fires at it. Attaching to a node unsubscribes it from attack-assist requests
 * and slows retargeting, and all network syncing goes through UpdatePacketData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using System.IO;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.WaypointSystem;

namespace CydeTia.Gameplay.Entities.Ships.AIShips
{
    public class AI_Turret : AIShip
    {
        /// <summary>
        /// Applied to elapsed time while there is no target, so an idle turret retargets 12 times
        /// sooner than one that has a target.
        /// </summary>
        static float NoTargetIntervalMultiplier = 12f;
        /// <summary>
        /// Scales PeriodicTargetInterval. The private constructor sets 0.35 and HasBeenAttachedTo
        /// sets 1.
        /// </summary>
        public float TargetIntervalMultiplier;

        /// <summary>
        /// Network send and sync state; every networking override below forwards to it.
        /// </summary>
        public UpdatePacketData UpdatePacketData;

        public AI_Turret(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
        }

        private AI_Turret(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs)
        {
            // Sleep with a time of 1 is a short start-up pause; DecideCurrentStrategy leaves it
            // once that time runs out.
            SetStrategy(AIStrategy.Sleep, 1f);
            IsMobile = false;
            TargetIntervalMultiplier = 0.35f;

            // Subscribed here and removed again in HasBeenAttachedTo.
            EventManager.AIAttackAssistRequest += ConsiderAttackAssistRequest;
        }

        protected override void DecideCurrentStrategy()
        {
            // float.MaxValue means Aggressive is never given a real end, so this switch happens
            // once in practice.
            if (StrategyTimeRemaining <= 0)
                SetStrategy(AIStrategy.Aggressive, float.MaxValue);
        }

        protected override void AggressiveStrategyLogic()
        {
            // Immovable turrets get a brake ratio of 0, all others full braking; with engine and
            // afterburner off, the turret only rotates.
            if (IsImmovable == false)
                DesiredSpaceBrakeRatio = 1f;
            else
                DesiredSpaceBrakeRatio = 0f;

            DesiredEngineAccelerationRatio = 0f;
            IsAfterburning = 0;

            // Example, taking PeriodicTargetInterval as 2 and the multiplier as 0.35: the
            // threshold is 0.7, so a turret with a target retargets every 0.7 s, and an idle one
            // after 0.7 / 12 ≈ 0.058 s.
            if ((ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastTargetAcquire) * (TargetUID == 0 ? NoTargetIntervalMultiplier : 1f) >= PeriodicTargetInterval * TargetIntervalMultiplier)
            {
                SetTargetToHighestWeightEnemy();
                TimeOfLastTargetAcquire = ClientManager.TotalElapsedGameTimeSeconds;
            }

            // The steps run in this order so that rotating and firing use the simulated target
            // properties computed just before them.
            if (TargetUID != 0)
            {
                CalculateAttackOffsetToTargetTurret();
                CalculateAllSimulatedTargetPropertiesTurret();
                RotateToSimulatedTarget();
                AttemptToFireActiveProjectile();
            }
        }

        protected override void SleepStrategyLogic()
        {
            DesiredSpaceBrakeRatio = 0.25f;
        }

        protected override void SetTargetToHighestWeightEnemy()
        {
            base.SetTargetToHighestWeightEnemy();
            // A zero weight means the target is out of reach, for example at or beyond full range
            // with no stealth term, or has zero priority; it is dropped instead of tracked.
            if (TargetUID != 0 && GetTargetWeight(TargetUID) == 0)
                ClearTarget();
        }

        protected override float GetTargetWeight(Entity target, bool isFriendly = false)
        {
            // -1 ranks ignored entities below every reachable target.
            if (target.IgnoredByAI)
                return -1f;

            // Range comes from the active projectile's maximum distance if there is one, else from
            // the assist distance.
            float maxDistReciRes = MaxAssistDistanceReciprocal;
            if (ActiveProjectileAbility != null)
                maxDistReciRes = 1f / ActiveProjectileAbility.MaxDistanceOfProjectile;

            Vector2 diff;
            diff.X = target.Position2D.X - Position2D.X;
            diff.Y = target.Position2D.Y - Position2D.Y;

            float stealthWeight = 0f;
            // Stealth only counts against hostile targets, and only when this turret can detect
            // stealth.
            if (isFriendly == false && DetectsStealth == 1)
                stealthWeight = StealthAmountOf(target.UID) * StealthWeightMultiplier;

            // An attached target gets a third of its stealth weight.
            if (target.AttachNode != null)
                stealthWeight *= .3333f;

            float dist = (float)Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
            float relativeDistance = dist * maxDistReciRes;

            // Stealth pulls the distance term toward 1, which lowers the weight. Example: at
            // relative distance 0.4 with no stealth, mult = 5 - 2 = 3; with stealth 0.5 the term
            // is Lerp(0.4, 1, 0.5) = 0.7, so mult = 1.5; at or beyond full range, mult is 0.
            float mult = 5f - 5f * MathHelper.Lerp((float)Math.Min(1, relativeDistance), 1, stealthWeight);

            if (mult <= 0)
                return 0f;

            // damagePercent is the missing share of combined shield and hull. Example: with
            // damagePercent 0.8 and priority 1, damageMult = 1 + 0.2 = 1.2; with priority 2 it is
            // 1 + 0.2^0.25 ≈ 1.67. Epsilon keeps the exponent finite when priority is 0.
            float damagePercent = 1 - ((target.Statistics.Shield.Current + target.Statistics.Hull.Current) / (target.Statistics.Shield.AbsoluteMax + target.Statistics.Hull.AbsoluteMax));
            float damageMult = 1 + ((float)Math.Pow(damagePercent * 0.25f, 1 / Math.Max(MathUtil.Epsilon, target.Priority * target.Priority)));

            // A blocked line of fire cuts the weight to a tenth. Projectiles are checked at their
            // own scale, and only when they are not invulnerable. Obstructable lasers are checked
            // at width 12, and only within LOSMaxCheckDistance.
            float lofMult = 1;
            if (ActiveProjectileAbility != null && ActiveProjectileAbility.ProjectileInvulnarable == false)
            {
                if (ClientManager.CheckLineOfSight(Faction.Type, Position2D, ActiveProjectileAbility.ProjectileScale, target.Position2D, ObstructType.Projectile, UID) == false)
                    lofMult = 0.1f;
            }
            else if (HasObstructableLaserAbility > 0)
            {
                if (dist < LOSMaxCheckDistance && ClientManager.CheckLineOfSight(Faction.Type, Position2D, 12, target.Position2D, ObstructType.Laser, UID) == false)
                    lofMult = 0.1f;
            }

            return mult * target.Priority * damageMult * lofMult;
        }

        public override void HasBeenAttachedTo(EntityAttachNode node)
        {
            // Unsubscribing first means an attached turret no longer answers assist requests;
            // retargeting also falls back to the full interval.
            EventManager.AIAttackAssistRequest -= ConsiderAttackAssistRequest;
            TargetIntervalMultiplier = 1f;
            base.HasBeenAttachedTo(node);
        }

        public override bool ShouldSendUpdate()
        {
            return UpdatePacketData.ShouldSendPacket(this);
        }

        public override float NetworkBalanceWeight
        {
            get
            {
                // A fixed network weight, the same for every turret.
                return 0.6666f;
            }
        }

        public override void OnDynamicCollision(Obstacle o)
        {
            base.OnDynamicCollision(o);
            // A sync request is written after every dynamic collision, once the base handling has
            // run.
            WriteSynchRequest();
        }

        protected override void WriteSynchRequest()
        {
            UpdatePacketData.SendSynchRequest(this);
        }

        public override void SynchRequested()
        {
            base.SynchRequested();
            // The flag is left for UpdatePacketData to act on.
            UpdatePacketData.SynchRequested = true;
        }

        public override Entity Clone(BinaryReader reader)
        {
            // Reads a ushort hull index from the stream and builds a remote copy (isLocal 0);
            // CloneAsLocal keeps the current hull and passes 1.
            return new AI_Turret(HullManager.Hulls[reader.ReadUInt16()], 0, ID, DefaultEquipmentIDs);
        }

        public override Entity CloneAsLocal()
        {
            return new AI_Turret(Hull, 1, ID, DefaultEquipmentIDs);
        }
    }
}
