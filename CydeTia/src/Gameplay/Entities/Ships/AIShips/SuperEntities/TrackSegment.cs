/*
 * A stationary super-entity whose hull attach nodes describe track layout. On spawn it parses
 * obstacles and a jagged waypoint array from those nodes, and it builds a culling box and sphere
 * from its position, rotation and model bounds. Drawing is gated by a camera frustum test against
 * those volumes. Attach nodes that hold a power-up platform are tracked by name and are given a
 * rotation value on every attached-entity update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.Cameras;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using System.IO;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class TrackSegment : AI_SuperEntity
    {
        public Waypoint[][] Waypoints;
        protected List<string> PowerUpNodeNames;
        private BoundingBox CullBox;
        private BoundingSphere CullSphere;

        public TrackSegment(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
        }

        /// <summary>
        /// Clone and CloneAsLocal build segments through this constructor, which marks them
        /// non-dynamic and immobile and starts an empty power-up name list.
        /// </summary>
        protected TrackSegment(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs, false, false)   
        {
            DeathAnimationTime = 12f;
            IsDynamic = false;
            IsMobile = false;
            PowerUpNodeNames = new List<string>();
        }

        public override void SpecialCaseAttachedEntityUpdate()
        {
            // Every tracked node receives the same total elapsed game seconds, so all power-up
            // nodes stay in step with each other.
            for (int i = 0; i < PowerUpNodeNames.Count; i++)
                SetAttachedRotation(PowerUpNodeNames[i], ClientManager.TotalElapsedGameTimeSeconds);
        }

        protected override void ShouldDrawLogic()
        {
            // CullBox and CullSphere are set in OnSpawnLogic, so this test depends on spawn having
            // run first.
            ShouldDraw = MathUtil.Visible(CameraManager.ActiveCamera.Frustum, ref CullBox, ref CullSphere);
        }
        public void InitializePowerUpNodeNames()
        {
            // Starts a new list, so calling this again does not duplicate names that were already
            // recorded.
            PowerUpNodeNames = new List<string>();
            EntityAttachNode node;
            foreach (string s in Hull.SortedAttachNodeKeys)
            {
                node = Hull.EntityAttachNodes[s];
                // An AttachedUID of 0 marks an empty node. Only attached entities whose hull ID
                // equals the power-up platform hull are recorded.
                if (node.AttachedUID != 0 && ClientManager.EByID[node.AttachedUID].GetHull().ID == HullManager.PowerUpPlatform.ID)
                    AddPowerUpNodeName(s);
            }
        }

        public void AddPowerUpNodeName(string name)
        {
            PowerUpNodeNames.Add(name);
            // Besides recording the name, this turns on depth drawing for that node.
            Hull.EntityAttachNodes[name].DrawDepth = true;
        }

        protected override void OnSpawnLogic()
        {
            base.OnSpawnLogic();
            Obstacle.ParseObstaclesFromAttachNodes(Hull.SortedAttachNodeKeys, Hull.EntityAttachNodes, false);
            Waypoints = Obstacle.ParseWaypointsFromAttachNodes(Hull.SortedAttachNodeKeys, Hull.EntityAttachNodes);

            // The cull volumes come from the position and rotation at spawn time and are not
            // rebuilt anywhere in this class afterwards.
            MathUtil.CreateCullVolumes(SimulationState.Position, BoundingSphere.Radius, SimulationState.Rotation,
                Hull.Model.OriginalBoundingSphere, Hull.Model.OriginalBoundingBox, out CullSphere, out CullBox);
        }

        public override void Draw()
        {
            // Both flags are ints, and drawing needs each of them to equal 1.
            if (ShouldDraw == 1 && Live == 1)
                Hull.Model.Draw();
        }

        public override Entity Clone(BinaryReader reader)
        {
            // The remote clone reads a hull ID from the stream, passes isLocal 0 and gives no
            // default equipment.
            return new TrackSegment(HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal()
        {
            return new TrackSegment(Hull, 1, ID, null);
        }
    }
}
