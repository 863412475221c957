/*
 * Defines a stationary trench piece of a larger enemy structure that burns away in a long death
 * sequence. On spawn it registers obstacles from its hull's attach nodes and computes fixed cull
 * volumes once, which ShouldDrawLogic tests against the camera frustum. Drawing uses an
 * incinerating gradient driven by the static trench-run parameters in ACreateTrenchRun. The death
 * path layers a burst package, sounds and fading alpha, and adds a flash and an extra burst for
 * the trench end hull when the segment is on screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Graphics;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Interfaces;
using System;
using System.Xml.Serialization;
using System.IO;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.EventSystem.Actions;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class TrenchSegment : AI_SuperEntity
    {
        /// <summary>
        /// Tint passed to the incinerating draw; BrightBurnTint colours the large burst on the
        /// trench end.
        /// </summary>
        public static Vector4 BurnTint = new Vector4((float) 0.7, (float) 0.55, (float) 0.3, 1f);
        public static Vector4 BrightBurnTint = new Vector4((float) 0.9, (float) 0.6666, (float) 0.5, 1f);
        public const float DeathAnimTime = 5f;
        public const float StaggerTime = (float) 4.5;
        private BoundingBox CullBox;
        private BoundingSphere CullSphere;
        public override bool ShowWireframe
        {
          get
          {
            return false;
          }
        }
        
        public TrenchSegment(Hull hull, params Equipment[] equipment)
          : base(hull, equipment)
        {
            
        }

        /// <summary>
        /// The clone methods use this constructor, with isLocal 0 for network copies and 1 for
        /// local ones. The segment is marked as not mobile, and its cull volumes are computed only
        /// at spawn.
        /// </summary>
        protected TrenchSegment(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
          : base(hull, isLocal, id, defaultEquipmentIDs, false, false)
        {
            this.DeathAnimationTime = (float) 9.5;
            this.IsDynamic = true;
            this.IsMobile = false;
        }

        protected override void OnSpawnLogic()
        {
            base.OnSpawnLogic();
            Obstacle.ParseObstaclesFromAttachNodes(this.Hull.SortedAttachNodeKeys, this.Hull.EntityAttachNodes);
            // The volumes are built from the spawn position and rotation and never refreshed, so
            // they match the segment only while it stays where it spawned.
            MathUtil.CreateCullVolumes(this.SimulationState.Position, this.BoundingSphere.Radius, this.SimulationState.Rotation, this.Hull.Model.OriginalBoundingSphere, this.Hull.Model.OriginalBoundingBox, out this.CullSphere, out this.CullBox);
        }
        
        public override void Draw()
        {
            // Drawing is skipped unless the segment is visible this frame and alive.
            if (this.ShouldDraw != (byte) 1 || this.Live != (byte) 1)
              return;
            this.Hull.Model.DrawGradientIncinerating(ACreateTrenchRun.StartingPoint, ACreateTrenchRun.Dir, ACreateTrenchRun.LerpLength, ACreateTrenchRun.GradientLength, BurnTint);
        }
        
        public override void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
        {
            // The burst package lasts for the rest of the death animation: with the 9.5 set in the
            // constructor and 2 seconds already elapsed, it runs for 7.5 seconds.
            ParticleCreator.AddBurstPackage(this, BurstDataManager.BP_BaseDeath, this.DeathAnimationTime - elapsedTime, 1f, 1f);
            base.OnDeathAnimationTrigger(elapsedTime, deathSeed);
            // These are assigned after the base call, so the zero values stay in effect whatever
            // the base set.
            this.DeathXRotation = 0.0f;
            this.DeathZRotation = 0.0f;
            this.DeathYPosition = 0.0f;
            AudioManager.PlaySmartSound3D(SBType.Explosion, "explosionMegaLongPart1", this, float.MaxValue);
            this.IsIncinerating = true;
        }
        
        public override void DeathAnimationUpdate(float elapsedDeathRatio)
        {
            // Alpha fades with the death ratio along a power curve that stays nearly opaque early
            // on: a ratio of 0.5 gives about 0.87, and a ratio of 1 gives 0.
            this.Hull.Model.Alpha = (float) Math.Pow(1f - elapsedDeathRatio, 0.2f);
            base.DeathAnimationUpdate(elapsedDeathRatio);
        }
        
        public override void DoDeathMedia()
        {
            // The flash and the extra burst play only when the bounding sphere touches the camera
            // frustum, while the closing explosion sound plays either way. The extra burst is
            // limited to segments whose hull matches the first TrenchEnd hull.
            if (CameraManager.ActiveCamera.Frustum.Contains(this.BoundingSphere) != ContainmentType.Disjoint)
            {
                PostProcessManager.PlayLargeExplosionFlash(this);
                if (this.Hull.ID == HullManager.TrenchEnd[0].ID)
                    ParticleCreator.Burst((IAnimated)this, Vector3.Zero, BurstDataManager.SB_LargeBaseDeath, 3f, new Color(BrightBurnTint), 14f, 3f, 0, 120f, false);
            }
            AudioManager.PlaySound3D(SBType.Explosion, "explosionMegaLongPart2", this.DisplayState.Position, float.MaxValue);
        }

        public override void LastHitterUIDSpecialCaseLogic()
        {
            // The kill is credited to the segment itself rather than to whoever hit it last.
            this.LastHitterUID = this.UID;
        }

        protected override void ShouldDrawLogic()
        {
            this.ShouldDraw = MathUtil.Visible(CameraManager.ActiveCamera.Frustum, ref this.CullBox, ref this.CullSphere);
        }

        public override Entity Clone(BinaryReader reader)
        {
          // Reads the hull ID from the stream as a ushort and builds a non-local copy with this
          // template's ID and no default equipment.
          return (Entity) new TrenchSegment(HullManager.Hulls[(int) reader.ReadUInt16()], (int) 0, this.ID, (List<ushort>) null);
        }

        public override Entity CloneAsLocal()
        {
          // Builds a local copy that reuses the same hull.
          return (Entity) new TrenchSegment(this.Hull, (int) 1, this.ID, (List<ushort>) null);
        }
    }
}
