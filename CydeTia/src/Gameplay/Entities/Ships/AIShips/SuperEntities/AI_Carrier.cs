/*
 * An AI super entity that stays on the aggressive strategy, either orbiting its target or moving
 * to a point, and only picks targets by weight when CanTargetEntities is set. Each update an
 * attached shield, if present, is turned to match the carrier's rotation. Its death waits until no
 * attached entity is left alive; then a burst package, a randomized roll and sink, and a long
 * explosion sound are started, and the hull fades out over the animation. DoDeathMedia adds a
 * screen flash when visible, a burst and the second explosion sound. The three flags travel after
 * the base creation data and must be read back in the same order they are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Audio;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class AI_Carrier : AI_SuperEntity
    {
        /// <summary>
        /// When false, AggressiveStrategyLogic calls MoveToPoint instead of OrbitTarget.
        /// </summary>
        public bool OrbitsTarget = true;
        /// <summary>
        /// Defaults to false, which makes GetTargetWeight return 0 for every entity and skips
        /// periodic target reacquisition.
        /// </summary>
        public bool CanTargetEntities;
        /// <summary>
        /// When true, the attached node keyed "shield" gets the carrier's simulated rotation each
        /// update.
        /// </summary>
        public bool HasShield = true;

        public AI_Carrier(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
        }

        protected AI_Carrier(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs, true, true)
        {
            DeathAnimationTime = 12;
        }

        protected override float GetTargetWeight(Entity target, bool isFriendly = false)
        {
            // With targeting off every candidate weighs 0, so base weighting never runs.
            return CanTargetEntities ? base.GetTargetWeight(target, isFriendly) : 0;
        }

        protected override void DecideCurrentStrategy()
        {
            if (StrategyTimeRemaining <= 0)
            {
                // The duration is float.MaxValue, so the remaining time is not expected to reach
                // zero again and the carrier stays aggressive.
                SetStrategy(AIStrategy.Aggressive, float.MaxValue);
            }
        }

        protected override void AggressiveStrategyLogic()
        {
            // Retargets only after PeriodicTargetInterval seconds have passed since
            // TimeOfLastTargetAcquire.
            if (CanTargetEntities && ClientManager.TotalElapsedGameTimeSeconds - TimeOfLastTargetAcquire >= PeriodicTargetInterval)
            {
                SetTargetToHighestWeightEnemy();
            }
            // Target properties are refreshed every tick before either movement call.
            CalculateAllSimulatedTargetProperties();
            if (OrbitsTarget)
            {
                OrbitTarget();
            }
            else
            {
                MoveToPoint();
            }
        }

        public override void SpecialCaseAttachedEntityUpdate()
        {
            if (HasShield)
            {
                SetAttachedRotation("shield", SimulationState.Rotation);
            }
        }

        protected override bool TriggerDeathAnimation()
        {
            // The animation starts only once DeathTriggered is set, which OnAttachedDeath does
            // when the last attached entity dies.
            return DeathTriggered;
        }

        public override void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
        {
            base.OnDeathAnimationTrigger(elapsedTime, deathSeed);
            // The burst lasts for the death time still left, e.g. 12 - 2 = 10 seconds when
            // triggered 2 seconds late.
            ParticleCreator.AddBurstPackage(this, BurstDataManager.BP_CarrierDeath, DeathAnimationTime - elapsedTime);
            float speedRatio = (float)Rand.NextDouble();
            float twistRatio = (float)Rand.NextDouble();

            // Roll size lies between pi/8 and pi/2, biased low by the 1.5 power, with a random
            // sign, then shrunk by (1 - speedRatio)^0.475; speedRatio 1 gives no roll, speedRatio
            // 0 keeps it all.
            DeathXRotation = MathHelper.Lerp(MathHelper.Pi * 0.125f, MathHelper.Pi * 0.5f, (float)Math.Pow(twistRatio, 1.5)) *
                Math.Sign(Rand.NextDouble() * 2 - 1) * (float)Math.Pow(1 - speedRatio, 0.475f);
            // The same speedRatio drives pitch and sink: 0 gives -pi/12 and -450, 1 gives -pi/5
            // and -1100.
            DeathZRotation = MathHelper.Lerp(-MathHelper.Pi * 0.08333334f, -MathHelper.Pi * 0.2f, speedRatio);
            DeathYPosition = MathHelper.Lerp(-450f, -1100f, speedRatio);

            AudioManager.PlaySmartSound3D(SBType.Explosion, "explosionMegaLongPart1", this, float.MaxValue);
            IsIncinerating = true;
        }

        public override void DeathAnimationUpdate(float elapsedDeathRatio)
        {
            // Alpha is sqrt(1 - ratio), e.g. 0.5 at ratio 0.75, reaching 0 at the end; set before
            // the base update.
            Hull.Model.Alpha = (float)Math.Pow(1 - elapsedDeathRatio, 0.5);
            base.DeathAnimationUpdate(elapsedDeathRatio);
        }

        public override void DoDeathMedia()
        {
            // The flash plays only when the bounding sphere is at least partly inside the camera
            // frustum.
            if (CameraManager.ActiveCamera.Frustum.Contains(BoundingSphere) != ContainmentType.Disjoint)
            {
                PostProcessManager.PlayLargeExplosionFlash(this, 0.75f);
            }
            ParticleCreator.Burst(this, Vector3.Zero, BurstDataManager.SB_CarrierDeath, 1.5f, Faction.BrightTint, 24, 4, 0);
            AudioManager.PlaySound3D(SBType.Explosion, "explosionMegaLongPart2", DisplayState.Position, float.MaxValue);
        }

        public override void OnAttachedDeath(Entity deadAttached)
        {
            base.OnAttachedDeath(deadAttached);
            // Recomputed on each attached death rather than latched, so it becomes true once no
            // attached entity is live.
            DeathTriggered = GetNumberLiveAttachedEntities() == 0;
        }

        public override Entity Clone(BinaryReader reader)
        {
            // Reads the hull index as a UInt16; the flags keep their field defaults until
            // ReadCreationPacket runs.
            return new AI_Carrier(Graphics.ThreeDimensional.Models.HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal()
        {
            return new AI_Carrier(Hull, 1, ID, null);
        }

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            base.WriteCreationPacketWithoutHeader(writer);
            // Written after the base payload in the order ReadCreationPacket reads them back.
            writer.Write(OrbitsTarget);
            writer.Write(CanTargetEntities);
            writer.Write(HasShield);
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID)
        {
            base.ReadCreationPacket(reader, uid, clientID);
            OrbitsTarget = reader.ReadBoolean();
            CanTargetEntities = reader.ReadBoolean();
            HasShield = reader.ReadBoolean();
        }
    }
}
