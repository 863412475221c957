/*
 * A fixed super entity for one rostrum level: it is neither dynamic nor mobile, keeps each
 * launcher's simulated rotation equal to its attach node's rotation, and in aggressive mode always
 * targets the local ship before firing and running the base logic. After spawning it turns the
 * hull's attach nodes into obstacles, and it draws its hull with RostrumManager's shared emissive
 * tint rather than its own EmissiveTint field.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Rostrum;
using CydeTia.Gameplay.WaypointSystem;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class RostrumLevel : AI_SuperEntity
    {
        public List<Entity> Launchers;
        public Color EmissiveTint;

        public RostrumLevel(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {
        }

        protected RostrumLevel(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs, false, false)
        {
            DeathAnimationTime = 12;
            IsDynamic = false;
            IsMobile = false;
            // The launcher list is created only by this constructor.
            Launchers = new List<Entity>();
        }

        public override void SpecialCaseAttachedEntityUpdate()
        {
            for (int i = 0; i < Launchers.Count;i++)
            {
                // Copied every update so launchers follow their attach nodes.
                Launchers[i].SimulationState.Rotation = Launchers[i].AttachNode.Rotation;
            }
        }

        protected override void AggressiveStrategyLogic()
        {
            TargetUID = ClientManager.LocalShip.UID; //For targetting turrets
            // The target is set first so both the firing attempt and the base logic use the local
            // ship.
            AttemptToFireActiveProjectile();
            base.AggressiveStrategyLogic();
        }

        public override void Spawn(bool writePacket, bool spawnAtNearestSpawnPoint = true, bool doMedia = true)
        {
            base.Spawn(writePacket, spawnAtNearestSpawnPoint, doMedia);
            //Obstacles
            Obstacle.ParseObstaclesFromAttachNodes(Hull.SortedAttachNodeKeys, Hull.EntityAttachNodes);
        }

        public override void Draw()
        {
            // Draws only when both ShouldDraw and Live equal 1; the base Draw is not called.
            if (ShouldDraw == 1 && Live == 1)
            {
                Hull.Model.DrawEmissiveTint(RostrumManager.EmissiveTint);
            }
        }

        public override Entity Clone(BinaryReader reader)
        {
            return new RostrumLevel(Graphics.ThreeDimensional.Models.HullManager.Hulls[reader.ReadUInt16()], 0, ID, null);
        }

        public override Entity CloneAsLocal()
        {
            return new RostrumLevel(Hull, 1, ID, null);
        }
    }
}
