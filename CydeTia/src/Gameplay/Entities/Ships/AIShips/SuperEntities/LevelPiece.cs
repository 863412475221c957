/*
 * Represents a static, immovable map piece. The protected constructor makes it non-dynamic and
 * immobile with maximum mass, sets a 12 s death animation, and skips the obstacle circle and spawn
 * points. Because it is not dynamic, each update only runs the cull check, against a box and
 * sphere built once in OnSpawnLogic. Obstacles are parsed from the attach nodes once. Its death
 * fades the hull out with a particle burst and an explosion sound, and it sends no network
 * updates.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;

using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class LevelPiece : AI_SuperEntity
    {
        /// <summary>
        /// Stops obstacles from being parsed again on each respawn.
        /// </summary>
        bool ObstaclesAdded = false;

        /// <summary>
        /// World-space cull bounds, computed only in OnSpawnLogic.
        /// </summary>
        BoundingBox BoundingBox;
        BoundingSphere CullSphere;

        public LevelPiece(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {

        }

        protected LevelPiece(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs, false, false)
        {
            DeathAnimationTime = 12;
            IsDynamic = false;
            IsMobile = false;
            // Maximum float mass.
            Statistics.Mass.Max = Single.MaxValue;
        }
        
        #region Update
        public override void OnDeathAnimationTrigger(float elapsedTime, short deathSeed)
        {
            // The burst lasts for the rest of the animation: resuming with 3 s already elapsed
            // gives 9 s.
            ParticleCreator.AddBurstPackage(this, BurstDataManager.BP_BaseDeath, DeathAnimationTime - elapsedTime, 1, 1);
            base.OnDeathAnimationTrigger(elapsedTime, deathSeed);
            // These are zeroed after the base trigger, so the piece neither tilts nor sinks and
            // only fades.
            DeathXRotation = 0;
            DeathZRotation = 0;
            DeathYPosition = 0;
            AudioManager.PlaySmartSound3D(SBType.Explosion, "explosionMegaLongPart1", this, Single.MaxValue);

            IsIncinerating = true;
        }

        public override void DeathAnimationUpdate(float elapsedDeathRatio)
        {
            // Alpha is the square root of the remaining fraction: at ratio 0.75 it is 0.5.
            Hull.Model.Alpha = (float)System.Math.Pow(1 - elapsedDeathRatio, 0.5);
            base.DeathAnimationUpdate(elapsedDeathRatio);
        }
        #endregion

        #region Draw
        protected override void ShouldDrawLogic()
        {
            // Both the sphere and the box must touch the frustum; if either is disjoint, the piece
            // is not drawn.
            if (CameraManager.ActiveCamera.Frustum.Contains(CullSphere) != ContainmentType.Disjoint &&
                CameraManager.ActiveCamera.Frustum.Contains(BoundingBox) != ContainmentType.Disjoint)
            {
                ShouldDraw = 1;
            }
            else
            {
                ShouldDraw = 0;
            }
        }

        public override void Draw()
        {
            if (ShouldDraw == 1 && Live == 1)
            {
                Hull.Model.Draw();
            }
        }

        public override void DrawDepth()
        {
            if (ShouldDraw == 1 && Live == 1)
            {
                Hull.Model.DrawDepth();
            }
        }

        public override void DoDeathMedia()
        {
            // The flash only plays when the piece is in view; the burst and the sound always run.
            if (CameraManager.ActiveCamera.Frustum.Contains(BoundingSphere) != ContainmentType.Disjoint)
            {
                PostProcessManager.PlayLargeExplosionFlash(this, 1, true, true);
            }

            ParticleCreator.Burst(this, Vector3.Zero, BurstDataManager.SB_LargeBaseDeath, 1.765f, Faction.BrightTint, 27, 4, 0, 28, false);
            AudioManager.PlaySound3D(SBType.Explosion, "explosionMegaLongPart2", DisplayState.Position, Single.MaxValue, true);
        }
        #endregion

        #region Networking
        /// <summary>
        /// With no updates sent and a balance weight of 0, the piece exists on the network only
        /// through creation packets.
        /// </summary>
        public override bool ShouldSendUpdate()
        {
            return false;
        }

        public override bool CanSendUpdates
        {
            get { return false; }
        }

        public override float NetworkBalanceWeight
        {
            get { return 0; }
        }
        #endregion

        #region Misc
        protected override void OnSpawnLogic()
        {
            base.OnSpawnLogic();
            AddObstacles();

            // The box is rotated by yaw, scaled by the sphere radius (the hull scale), then
            // translated, in that order; doing the translation before the scaling would scale the
            // position as well.
            BoundingBox = Hull.Model.OriginalBoundingBox;
            BoundingBox = MathUtil.Rotate(BoundingBox, 0, SimulationState.Rotation, 0);
            BoundingBox = MathUtil.Scale(BoundingBox, BoundingSphere.Radius);
            BoundingBox = MathUtil.Translate(BoundingBox, SimulationState.Position);

            float size = BoundingSphere.Radius;
            CullSphere = Hull.Model.OriginalBoundingSphere;
            // The sphere center is scaled, rotated and translated in the same order as the box,
            // and its radius is scaled by the same size.
            CullSphere.Center *= size;
            CullSphere.Center = Vector3.Transform(CullSphere.Center, Matrix.CreateRotationY(SimulationState.Rotation));
            CullSphere.Center += SimulationState.Position;
            CullSphere.Radius *= size;
        }

        private void AddObstacles()
        {
            if (!ObstaclesAdded)
            {
                // Passes IsDynamic, which the protected constructor sets to false.
                Obstacle.ParseObstaclesFromAttachNodes(Hull.SortedAttachNodeKeys, Hull.EntityAttachNodes, IsDynamic);
                ObstaclesAdded = true;
            }
        }
        #endregion

        #region Cloning
        public override Entity Clone(BinaryReader reader)
        {
            // Reads the hull ID from the packet and builds a remote copy (isLocal 0) with no
            // default equipment IDs.
            return new LevelPiece(HullManager.Hulls[reader.ReadUInt16()], 0, this.ID, null);
        }

        public override Entity CloneAsLocal()
        {
            LevelPiece lp = new LevelPiece(Hull, 1, this.ID, null);
            return lp;
        }
        #endregion
    }
}
