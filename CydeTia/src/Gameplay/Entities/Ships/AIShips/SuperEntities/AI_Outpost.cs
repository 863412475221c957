/*
 * Immobile AI super entity whose death depends on its attached entities. Each attached death
 * recomputes DeathTriggered, and TriggerDeathAnimation reports true once none are alive.
 * OnDeathAnimationTrigger then sets up the burst, tilt and sink, DeathAnimationUpdate fades the
 * hull, and DoDeathMedia plays the flash, the final burst and the sound. Creation packets carry
 * spawn points after the base data, and the AI settles into Sleep with an unbounded duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Audio;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class AI_Outpost : AI_SuperEntity
    {
        #region Variables

        public bool DeathTriggered;

        #endregion

        #region Initialization

        public AI_Outpost(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
            IsMobile = false;
        }

        protected AI_Outpost(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs, true, true)
        {
            DeathAnimationTime = 10f;
            IsMobile = false;
        }

        #endregion

        #region Logic

        public override void SpecialCaseAttachedEntityUpdate()
        {
            // Attached parts turn with the outpost: NEB sits 30 degrees ahead of its rotation, NWB
            // mirrors it at 150 degrees, and SB trails by 90 degrees.
            const float BendAngle = (float)Math.PI / 6f;
            float lookAhead = SimulationState.Rotation;
            SetAttachedRotation("NEB", lookAhead + BendAngle);
            SetAttachedRotationConditional("NWB", lookAhead + MathHelper.Pi - BendAngle);
            SetAttachedRotation("SB", lookAhead - MathHelper.PiOver2);
        }

        #endregion

        #region Death Update

        protected override bool TriggerDeathAnimation()
        {
            return DeathTriggered;
        }

        public override void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
        {
            // do particle fx before anything else
            ParticleCreator.AddBurstPackage(this, BurstDataManager.BP_OutpostDeath, DeathAnimationTime - elapsedTime);

            // actually do death anim
            base.OnDeathAnimationTrigger(elapsedTime, deathSeed);
            // deathScale links the three values below. At 0 they give the full X tilt, a Z
            // rotation of -pi/12 and a sink to -250. At 1 they give no X tilt, -pi/5 and -600, so
            // deeper sinks roll less.
            float deathScale = (float)Rand.NextDouble();
            float trailScale = (float)Rand.NextDouble();
            // The X tilt's size runs from pi/12 to pi/4 and leans toward the low end because
            // trailScale is raised to 1.5; its sign is chosen at random.
            DeathXRotation = MathHelper.Lerp(MathHelper.Pi / 12f, MathHelper.PiOver4, (float)Math.Pow(trailScale, 1.5)) * Math.Sign(Rand.NextDouble() * 2 - 1) * (float)Math.Pow(1 - deathScale, .475f);
            DeathZRotation = MathHelper.Lerp(-MathHelper.Pi / 12f, -MathHelper.Pi / 5f, deathScale);
            DeathYPosition = MathHelper.Lerp(-250f, -600f, deathScale);
            AudioManager.PlaySmartSound3D(SBType.Explosion, "explosionMegaShorterPart1", this, float.MaxValue);
            IsIncinerating = true;
        }

        public override void DeathAnimationUpdate(float elapsedDeathRatio)
        {
            // Square-root fade: at a death ratio of 0.75 alpha is 0.5, so the hull stays mostly
            // visible early and fades fastest near the end.
            Hull.Model.Alpha = (float)Math.Pow(1 - elapsedDeathRatio, .5f);
            base.DeathAnimationUpdate(elapsedDeathRatio);
        }

        public override void DoDeathMedia()
        {
            // The flash is skipped when the bounding sphere lies wholly outside the camera
            // frustum; the burst and sound below play either way.
            if (CameraManager.ActiveCamera.Frustum.Contains(this.BoundingSphere) != ContainmentType.Disjoint)
            {
                PostProcessManager.PlayLargeExplosionFlash(this, 1f, true, true);
            }
            ParticleCreator.Burst(this, Vector3.Zero, BurstDataManager.SB_LargeBaseDeath, 1.765f, Faction.BrightTint, 27f, 4f, 0, 22f);
            AudioManager.PlaySound3D(SBType.Explosion, "explosionMegaShorterPart2", DisplayState.Position, float.MaxValue);
        }

        #endregion

        #region Logic

        public override void OnAttachedDeath(Entity deadAttached)
        {
            base.OnAttachedDeath(deadAttached);
            // Rechecked on every attached death, so the outpost dies only after its last attached
            // entity is dead.
            DeathTriggered = GetNumberLiveAttachedEntities() == 0;
        }

        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            // This flag hides the base one that AI_SuperEntity.Spawn clears, so a respawn clears
            // it here too.
            DeathTriggered = false;
            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);
        }

        #endregion

        #region Utility

        public override void WriteCreationPacketWithoutHeader(BinaryWriter writer)
        {
            // Spawn points follow the base data, and ReadCreationPacket reads them back in that
            // same order.
            base.WriteCreationPacketWithoutHeader(writer);
            WriteSpawnPoints(writer);
        }

        public override void ReadCreationPacket(BinaryReader reader, ushort uid, int clientID)
        {
            base.ReadCreationPacket(reader, uid, clientID);
            ReadSpawnPoints(reader);
        }

        protected override void DecideCurrentStrategy()
        {
            // A new strategy is picked only after the current one runs out. Sleep is given
            // float.MaxValue as its duration, so in effect it is chosen once and kept.
            if (StrategyTimeRemaining <= 0)
            {
                SetStrategy(AIStrategy.Sleep, float.MaxValue);
            }
        }

        protected override void SleepStrategyLogic()
        {
            DesiredAngularVelocityRatio = 1f;
        }

        #endregion

        #region Cloning

        public override Entity Clone(BinaryReader reader)
        {
            // Reads the hull ID from the packet and builds a non-local copy (isLocal 0) with no
            // default equipment list. CloneAsLocal below does the same with isLocal 1 and the
            // current hull.
            return new AI_Outpost(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal()
        {
            // regular clone AI_Outpost
            return new AI_Outpost(Hull, 1, ID, null);
        }

        #endregion
    }
}
