/*
 * Builds mission levels out of hulls, attached pieces, particle traffic and a grid of square
 * cells. The Get methods put a chosen hull on a shared template entity in EntityManager and then
 * look up the entity registered under that template's ID. The attach-logic methods walk a spawned
 * super entity's sorted attach nodes and pick what goes on each node with MissionManager.Rand. The
 * grid methods map columns and rows of GridSize cells inside a mission's boundaries to world X/Z
 * and track used cells in GridOccupancy. Initialize must run before any occupancy call, and Unload
 * drops the array again.
 */
#region Using Statements
using System;
using System.Linq;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Factions;
using CydeTia.Graphics.ThreeDimensional.LineSystem;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Gameplay.Abilities;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Burst;
using Microsoft.Xna.Framework.Audio;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using System.Collections.Generic;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Hulls;
using CydeTia.Graphics.ThreeDimensional.Models.AttachedModels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay.Items;
#endregion

namespace CydeTia.Gameplay.Missions
{
    public static class Level
    {
        #region Fields

        /// <summary>
        /// Works out to 250 world units, a tenth of a cell side.
        /// </summary>
        public const float DefaultGrainSize = GridSize / 10f;

        /// <summary>
        /// Side length of one square grid cell, in world units. Every grid conversion below
        /// multiplies or divides by it.
        /// </summary>
        public const float GridSize = 2500f;
        /// <summary>
        /// Half a cell (1250). It offsets a cell corner to the cell's center and sets the reach of
        /// traffic-tower directions.
        /// </summary>
        public const float HalfGridSize = GridSize / 2;

        /// <summary>
        /// Lets Occupy(bound, pos, radius) turn a world distance into a cell index by multiplying
        /// instead of dividing.
        /// </summary>
        public static readonly float GridSizeReciprocal = 1f / GridSize;

        // occupancy in stored row-major order
        public static bool[,] GridOccupancy;
        /// <summary>
        /// Set by Initialize from the rounded boundary width. It is the second index bound of
        /// GridOccupancy, which is indexed [row, column].
        /// </summary>
        public static ushort GridColumns;
        /// <summary>
        /// Set by Initialize from the rounded boundary height. It is the first index bound of
        /// GridOccupancy.
        /// </summary>
        public static ushort GridRows;
        #endregion

        #region Methods

        /// <summary>
        /// Always picks the trailer hull stored under "saturnWheel". The hull is set on the
        /// template before the lookup by the template's ID, and every Get method below keeps that
        /// order.
        /// </summary>
        public static AIShip GetSaturnWheel(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.TrailersByName["saturnWheel"];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// Random.Next(Count) yields an index from 0 to Count - 1, so any outskirt hull can be
        /// picked.
        /// </summary>
        public static AIShip GetTrailerOutskirt(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.Outskirts[MissionManager.Rand.Next(HullManager.Outskirts.Count)];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// A "hull" entry in param narrows the choice to that one named trash piece. Without it,
        /// the whole TrashLevelPieces list is used.
        /// </summary>
        public static AIShip GetTrailerSlum(Dictionary<string, object> param)
        {
            List<Hull> hulls = param != null && param.ContainsKey("hull") ? new List<Hull> { HullManager.TrashPiecesByName[(string)param["hull"]] } : HullManager.TrashLevelPieces;
            // The upper bound is the smaller of the list size and TrashLevelPieces.Count - 2. With
            // 10 trash pieces and no "hull" entry, the index runs from 0 to 7, so the last two
            // entries are never chosen. With a named hull the list has one entry and the index is
            // 0.
            EntityManager.LevelPiece.Hull = hulls[MissionManager.Rand.Next(System.Math.Min(hulls.Count, HullManager.TrashLevelPieces.Count - 2))];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        public static AIShip GetTrailerStore(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.TrailerStores[MissionManager.Rand.Next(HullManager.TrailerStores.Count)];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        public static AIShip GetTrailerFactory(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.TrailerFactories[MissionManager.Rand.Next(HullManager.TrailerFactories.Count)];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// Scatters a garbage burst around the super entity. Then, for each attach node, the key's
        /// prefix before the first underscore selects trailer, tether or store, and a chance roll
        /// decides whether a piece is attached there.
        /// </summary>
        public static void TrailerAttachLogic(ASpawnSuperEntity action, Dictionary<string, object> param)
        {
            // The burst is placed with a box vector of one cell across and half a cell in height.
            ParticleCreator.Burst(action.SuperEntity.SimulationState.Position, new Vector3(GridSize, HalfGridSize, GridSize), BurstDataManager.E_GarbageSpread, Color.White, 1f, 1f, 0, 1f, true);

            EntityAttachNode node;
            string[] nodeKeys = action.SuperEntity.Hull.SortedAttachNodeKeys;
            // Optional chances default to 1. They are unboxed with (float), so a value stored as a
            // double or int would throw InvalidCastException.
            var trailerChance = param != null && param.ContainsKey("trailerChance") ? (float)param["trailerChance"] : 1f;
            var tetherChance = param != null && param.ContainsKey("tetherChance") ? (float)param["tetherChance"] : 1f;
            var storeChance = param != null && param.ContainsKey("storeChance") ? (float)param["storeChance"] : 1f;
            // A "hull" entry pins every trailer to that one named hull. Without it, trailers are
            // drawn from SingleTrailers.
            var trailers = param != null && param.ContainsKey("hull") ? new List<Hull> { HullManager.TrailersByName[(string)param["hull"]] } : HullManager.SingleTrailers;
            for (int i = 0; i < nodeKeys.Length; ++i)
            {
                node = action.SuperEntity.Hull.EntityAttachNodes[nodeKeys[i]];
                // "trailer_3" yields "trailer". A key with no underscore is compared whole, and
                // keys with unknown prefixes are passed over.
                switch (nodeKeys[i].Split('_')[0])
                {
                    case "trailer":
                        // NextDouble is in [0, 1). The chance and the node's OffsetMultiplier
                        // multiply: 0.5 × 0.6 attaches with probability 0.3, and a product of 1 or
                        // more always attaches.
                        if (trailerChance * node.OffsetMultiplier > MissionManager.Rand.NextDouble())
                        {
                            // DrawDepth is switched on only for nodes that actually receive a
                            // piece.
                            node.DrawDepth = true;
                            EntityManager.LevelPiece.Hull = trailers[MissionManager.Rand.Next(trailers.Count)];
                            var trailer = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                            // The trailer takes the node's own rotation, unlike tethers, which get
                            // a random one.
                            trailer.SimulationState.Rotation = node.Rotation;
                            action.DoCommonAttachLogic(trailer, 0f, 0f, nodeKeys[i]);
                        }
                        break;
                    case "tether":
                        if (tetherChance * node.OffsetMultiplier > MissionManager.Rand.NextDouble())
                        {
                            node.DrawDepth = true;
                            EntityManager.LevelPiece.Hull = HullManager.TetherPoles[MissionManager.Rand.Next(HullManager.TetherPoles.Count)];
                            var trailer = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                            // Picks a random angle in [0, 2π). It draws from ClientManager.Rand,
                            // so this roll does not advance MissionManager.Rand.
                            trailer.SimulationState.Rotation = MathHelper.TwoPi * (float)ClientManager.Rand.NextDouble();
                            action.DoCommonAttachLogic(trailer, 0f, 0f, nodeKeys[i]);
                        }
                        break;
                    case "store":
                        // The chance roll is evaluated first. Every store node therefore consumes
                        // one MissionManager.Rand draw even when param has no "store" entry.
                        // Without that entry, no store is ever attached.
                        if (storeChance * node.OffsetMultiplier > MissionManager.Rand.NextDouble() && param != null && param.ContainsKey("store"))
                        {
                            node.DrawDepth = true;
                            EntityManager.LevelPiece.Hull = HullManager.StoresByName[(string)param["store"]];
                            var trailer = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                            trailer.SimulationState.Rotation = node.Rotation;
                            action.DoCommonAttachLogic(trailer, 0f, 0f, nodeKeys[i]);
                        }
                        break;
                }
            }
        }
        
        /// <summary>
        /// Always picks the trash piece stored under "trash_TD".
        /// </summary>
        public static AIShip GetTrashTurretDef(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.TrashPiecesByName["trash_TD"];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }
        #endregion

        /// <summary>
        /// Uses the CityPiece template rather than LevelPiece. The hull is picked at random from
        /// CityPieces.
        /// </summary>
        public static AIShip GetCityPiece(Dictionary<string, object> param)
        {
            EntityManager.CityPiece.Hull = HullManager.CityPieces[MissionManager.Rand.Next(HullManager.CityPieces.Count)];
            CityPiece comp = EntityManager.GetLocalEntityByID(EntityManager.CityPiece.ID) as CityPiece;
            return comp;
        }
        /// <summary>
        /// param must be non-null and hold TrafficMin, TrafficMax, AttachMin, AttachMax, shingle,
        /// wall and marqee. The dictionary indexer throws on a missing key, and the range values
        /// must be boxed floats.
        /// </summary>
        public static void CityAttachLogic(ASpawnSuperEntity action, Dictionary<string, object> param)
        {
            Dictionary<string, EntityAttachNode> nodes = action.SuperEntity.Hull.EntityAttachNodes;
            string[] nodeKeys = action.SuperEntity.Hull.SortedAttachNodeKeys;
            // Picks a value uniformly between the two bounds. For example, min 0.2, max 0.6 and a
            // draw of 0.5 give 0.4.
            float traffic = MathHelper.Lerp((float)param["TrafficMin"], (float)param["TrafficMax"], (float)MissionManager.Rand.NextDouble());
            // Despite the variable's name, this value is stored as the piece's AttachChance.
            float wall = MathHelper.Lerp((float)param["AttachMin"], (float)param["AttachMax"], (float)MissionManager.Rand.NextDouble());

            (action.SuperEntity as CityPiece).TrafficAmount = traffic;
            (action.SuperEntity as CityPiece).AttachChance = wall;
            (action.SuperEntity as CityPiece).Shingle = (string)param["shingle"];
            (action.SuperEntity as CityPiece).Wall = (string)param["wall"];
            (action.SuperEntity as CityPiece).Marqee = (string)param["marqee"];

            // The seed is drawn from MissionManager.Rand in [0, Int32.MaxValue) and kept on the
            // piece. A System.Random built from the same seed can recreate the piece's own random
            // sequence. That sequence is separate from the mission generator. All these fields are
            // assigned before ForceOnSpawnLogic is called.
            int seed = MissionManager.Rand.Next(Int32.MaxValue);
            (action.SuperEntity as CityPiece).Seed = seed;
            (action.SuperEntity as CityPiece).Rand = new System.Random(seed);
            (action.SuperEntity as CityPiece).ForceOnSpawnLogic();
            
            // Unlike TrailerAttachLogic, keys are matched after TrimTrailingNumerals rather than
            // by underscore prefix. Only keys that reduce to "gar" do anything.
            for (int i = 0; i < nodeKeys.Length; ++i)
            {
                string nodeKey = nodeKeys[i];
                EntityAttachNode node = nodes[nodeKey];
                nodeKey = nodeKey.TrimTrailingNumerals();
                switch (nodeKey)
                {
                    case "gar":
                        // Each garage node gets the entity registered under the invisible-dummy
                        // template's ID, equipped with the garage power-up. It is attached under
                        // the untrimmed key, so the exact node is kept.
                        var entity = EntityManager.GetLocalEntityByID(EntityManager.AI_InvisDummy.ID);
                        entity.Equip(EquipmentManager.GaragePowerUp, -1);
                        action.DoCommonAttachLogic(entity as AIShip, 0f, 0f, nodeKeys[i]);
                        break;
                }
            }
        }

        /// <summary>
        /// When specific is null, a random city wall is drawn from the caller's rand, advancing it
        /// by one. A named model draws nothing. The rotation passed is the node's BaseRotation plus
        /// the given offset, and node.Radius fills the two slots where AttachShingle passes
        /// ShingleScale.
        /// </summary>
        public static void AttachWall(EntityAttachNode node, float rotation, System.Random rand, string specific = null)
        {
            ClientManager.AddAttachedModel(node, specific == null ? HullManager.CityWalls[rand.Next(HullManager.CityWalls.Count)] : SimpleModelManager.GetModelByName(specific),
            Color.White, BlendType.Alpha, float.MaxValue, node.Radius, node.Radius, 1f, 1f, 1f, 1f, 0f, node.BaseRotation + rotation, 0f, 0f, 0f, 0f, 0f, false, 0f);
        }
        /// <summary>
        /// Same as AttachWall, but it picks from CityShingles and passes HullManager.ShingleScale
        /// instead of the node radius.
        /// </summary>
        public static void AttachShingle(EntityAttachNode node, float rotation, System.Random rand, string specific = null)
        {
            ClientManager.AddAttachedModel(node, specific == null ? HullManager.CityShingles[rand.Next(HullManager.CityShingles.Count)] : SimpleModelManager.GetModelByName(specific),
            Color.White, BlendType.Alpha, float.MaxValue, HullManager.ShingleScale, HullManager.ShingleScale, 1f, 1f, 1f, 1f, 0f, node.BaseRotation + rotation, 0f, 0f, 0f, 0f, 0f, false, 0f);
        }
        /// <summary>
        /// Same as AttachWall, but it picks from CityMarquees.
        /// </summary>
        public static void AttachMarquee(EntityAttachNode node, float rotation, System.Random rand, string specific = null)
        {
            ClientManager.AddAttachedModel(node, specific == null ? HullManager.CityMarquees[rand.Next(HullManager.CityMarquees.Count)] : SimpleModelManager.GetModelByName(specific),
            Color.White, BlendType.Alpha, float.MaxValue, node.Radius, node.Radius, 1f, 1f, 1f, 1f, 0f, node.BaseRotation + rotation, 0f, 0f, 0f, 0f, 0f, false, 0f);
        }

        /// <summary>
        /// carNodes is read as consecutive start/end pairs (0-1, 2-3, …), so the list needs an even
        /// count. A traffic amount of 0 returns before any draw from rand.
        /// </summary>
        public static void AddTrafficEmitters(List<EntityAttachNode> carNodes, float trafficAmount, System.Random rand)
        {
            if (trafficAmount == 0.0f) return;
            for (int i = 0; i < carNodes.Count; i += 2)
            {
                // Pairs whose ends coincide are skipped before the random draw. AddTrafficEmitter
                // divides by the pair's length, so a zero length would give a NaN direction.
                if ((carNodes[i].Position - carNodes[i+1].Position).LengthSquared() < MathUtil.Epsilon) continue;
                // Each remaining lane gets an emitter with probability trafficAmount. An amount of
                // 1 or more fills every lane.
                if (trafficAmount > rand.NextDouble())
                    AddTrafficEmitter(carNodes[i].Position, carNodes[i + 1].Position, carNodes[i].Radius, trafficAmount);
            }
        }

        /// <summary>
        /// Creates one static particle emitter at begin that streams traffic toward end. Its
        /// direction, reach, size and emission timing are derived from the segment and
        /// trafficAmount.
        /// </summary>
        private static void AddTrafficEmitter(Vector3 begin, Vector3 end, float radius, float trafficAmount = 1.0f, float yScale = 1.0f)
        {
            Vector3 startOffset = begin;
            var temp = ParticleCreator.AddStaticTempEmitter(
                EmitterManager.Traffic, 
                float.MaxValue, 
                TempEmitterDataManager.Identity, 
                Color.White, 
                ref startOffset,
                1f, 1f);
            
            Vector3 dir = end - begin;
            float len = dir.Length();
            // Normalizes the direction; the emitter gets the unit vector, and the length is kept
            // separately as OffsetLength.
            dir /= len;
            temp.Emitter.Direction = dir;
            temp.Emitter.OffsetLength = len;
            temp.Emitter.ScaleMultiplier = HullManager.TrafficScale;
            temp.Emitter.Radius = radius;
            temp.Emitter.ConePower = yScale;

            // Heading angle in the X/Z plane plus π. A lane along +X gives atan2(0, 1) + π = π,
            // and one along +Z gives π/2 + π = 3π/2.
            temp.Data.StartRotationDelta = (float)System.Math.Atan2(dir.Z, dir.X) + MathHelper.Pi;
            // The emission interval shrinks as traffic rises. At 0.5 the interval spans 600 to
            // 15000 ms, and at 1 it spans 300 to 7500 ms.
            temp.Data.StartMsPerEmissionMin = 300f / trafficAmount;
            temp.Data.StartMsPerEmissionMax = 7500f / trafficAmount;
            temp.Data.StartVelocityMax = HullManager.TrafficSpeedMax;
            // Lifetime is the time a particle at minimum speed needs to cover the whole lane. A
            // 2500-unit lane at speed 100 lives 25 time units.
            temp.Data.StartLifetimeMax = len / HullManager.TrafficSpeedMin;
            temp.Data.StartSizeMax = radius;

            // Must follow all the start values so that the copied end data includes them.
            temp.Data.CopyEndDataFromStart();

            // Runs once after the data is configured.
            temp.Update();
        }

        /// <summary>
        /// Places a traffic tower on every gridScale-th grid corner of the block, including its far
        /// edges. The loops are inclusive, so startCol 2, cols 4, gridScale 2 puts towers on
        /// columns 2, 4 and 6. gridScale must be at least 1, since the loop index only advances by
        /// it.
        /// </summary>
        public static void CreateTrafficTowers(FactionType factionType, ushort startCol, ushort cols, ushort startRow, ushort rows, ushort gridScale, float trafficAmount)
        {
            RectangleF rect = GetGridRect(MissionManager.CurrentMission.Boundaries, startCol, cols, startRow, rows);
            // Enlarged by 1% so that points lying exactly on the block's outer edge still count as
            // inside.
            rect = rect.ScaleFromCenter(1.01f, 1.01f);

            ushort maxCol = (ushort)(startCol + cols);
            ushort maxRow = (ushort)(startRow + rows);
            for (ushort i = startCol; i <= maxCol; i += gridScale)
            {
                for (ushort j = startRow; j <= maxRow; j += gridScale)
                {
                    // Uses the cell corner, not the center. Grid Y becomes world Z, and higher
                    // rows sit at smaller Z.
                    var pos = GetGridPoint(MissionManager.CurrentMission.Boundaries, i, j);
                    EntityManager.CityTower.Hull = HullManager.CityTrafficTowers[MissionManager.Rand.Next(HullManager.CityTrafficTowers.Count)];
                    var tower = EntityManager.GetLocalEntityByID(EntityManager.CityTower.ID) as CityTower;
                    tower.SimulationState.Position.X = pos.X;
                    tower.SimulationState.Position.Z = pos.Y;
                    tower.Faction = FactionManager.Factions[(byte)factionType];
                    tower.Piloting = 0f;
                    tower.TrafficAmount = trafficAmount;
                    // The tower is added before its directions are filled in and before Spawn is
                    // called.
                    ClientManager.AddEntity(tower, true, false);

                    // Tests four axis directions starting from +Y. A direction is kept only when
                    // traffic is non-zero and the point half a cell away lies inside the block. A
                    // tower on the block's left edge therefore gets no leftward lane.
                    var rad = Vector2.UnitY;
                    for (int k = 0; k < 4; ++k)
                    {
                        if (trafficAmount > 0.0f && rect.Intersects(pos + rad * HalfGridSize))
                        {
                            tower.Directions.Add(rad);
                        }
                        rad = MathUtil.RotateVector2(rad, MathHelper.PiOver2); // go counter-clockwise
                    }

                    tower.Spawn(true, false, false);
                }
            }
        }

        /// <summary>
        /// Adds one traffic lane per attach node of the tower, each at that node's height, running
        /// distance units along dir. Dotted guide lines are drawn at both ends. The hull must have
        /// at least one attach node.
        /// </summary>
        public static void AddEmittersToTrafficTower(Entity tower, Vector2 dir, float distance, float trafficAmount)
        {
            Hull hull = tower.GetHull();
            // Traffic is spread across levels: with four nodes each lane gets half of
            // trafficAmount, and with two nodes each gets the full amount.
            trafficAmount *= (2f / hull.EntityAttachNodes.Count);
            // The lane width comes from the first node returned by the dictionary's enumeration.
            float radius = hull.EntityAttachNodes.Values.First().Radius * 0.5f;
            // dir turned 90°; lanes are shifted sideways by it so they run beside the tower center
            // rather than through it.
            Vector2 rad = new Vector2(-dir.Y, dir.X);
            Vector3 begin = tower.SimulationState.Position + rad.ToV3() * radius;
            Vector3 end = begin + dir.ToV3() * distance;

            // Walks the nodes from the last sorted key to the first. Only the Y of begin and end
            // changes between iterations.
            for (int i = hull.SortedAttachNodeKeys.Length - 1; i >= 0; --i)
            {
                EntityAttachNode node = hull.EntityAttachNodes[hull.SortedAttachNodeKeys[i]];
                begin.Y = node.Position.Y;
                end.Y = node.Position.Y;
                // The last argument becomes the emitter's ConePower, flattening the lane compared
                // with AddTrafficEmitter's default of 1.
                AddTrafficEmitter(begin, end, radius*0.75f, trafficAmount, 0.25f);

                // The dotted lines sit one more radius to the side of the lane, two radii from the
                // tower center.
                Vector2 pos = new Vector2(begin.X, begin.Z) + rad * radius;
                Vector2 p1 = pos + dir * distance * 0.5f;
                Vector2 p0 = pos + dir * distance;
                // For distance 1000, the first line covers 0 to 250 from the lane start and the
                // second covers 750 to 1000. The middle 500 is left open. Each line's Y is set
                // afterward to the node height.
                LineBatch.AddLine(pos, p1 - dir * distance * 0.25f, 5f, float.MaxValue, DrawUtil.SetAlpha(DrawUtil.EnergyTint, 1f), LineDataManager.Dotted, 1f, 1f, 1f, true).Vertex.Position.Y = node.Position.Y;
                LineBatch.AddLine(p0, p1 + dir * distance * 0.25f, 5f, float.MaxValue, DrawUtil.SetAlpha(DrawUtil.EnergyTint, 1f), LineDataManager.Dotted, 1f, 1f, 1f, true).Vertex.Position.Y = node.Position.Y;
            }
        }


        /// <summary>
        /// Picks at random from UninhabitedAsteroidLevelPieces through the LevelPiece template. No
        /// equipment is added.
        /// </summary>
        public static AIShip GetUninhabitedAsteroidPiece(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.UninhabitedAsteroidLevelPieces[MissionManager.Rand.Next(HullManager.UninhabitedAsteroidLevelPieces.Count)];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        
        /// <summary>
        /// Uses the ActiveLevelPiece template and equips MN_AttachAtmosphere on the returned
        /// entity.
        /// </summary>
        public static AIShip GetSparseAsteroidPiece(Dictionary<string, object> param)
        {
            EntityManager.ActiveLevelPiece.Hull = HullManager.SparseAsteroidLevelPieces[MissionManager.Rand.Next(HullManager.SparseAsteroidLevelPieces.Count)];
            ActiveLevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.ActiveLevelPiece.ID) as ActiveLevelPiece;
            comp.Equip(EquipmentManager.MN_AttachAtmosphere);
            return comp;
        }

        /// <summary>
        /// Same as GetSparseAsteroidPiece, but it draws from InhabitedAsteroidLevelPieces.
        /// </summary>
        public static AIShip GetInhabitedAsteroidPiece(Dictionary<string, object> param)
        {
            EntityManager.ActiveLevelPiece.Hull = HullManager.InhabitedAsteroidLevelPieces[MissionManager.Rand.Next(HullManager.InhabitedAsteroidLevelPieces.Count)];
            ActiveLevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.ActiveLevelPiece.ID) as ActiveLevelPiece;
            comp.Equip(EquipmentManager.MN_AttachAtmosphere);
            return comp;
        }

        /// <summary>
        /// Always picks the asteroid piece stored under "thornaMain".
        /// </summary>
        public static AIShip GetThornaMain(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.AsteroidPiecesByName["thornaMain"];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// Always picks the asteroid piece stored under "thornaAdd".
        /// </summary>
        public static AIShip GetThornaAdd(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.AsteroidPiecesByName["thornaAdd"];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// Always picks the asteroid piece stored under "topa" as an ActiveLevelPiece and equips
        /// MN_AttachAtmosphere.
        /// </summary>
        public static AIShip GetTopa(Dictionary<string, object> param)
        {
            EntityManager.ActiveLevelPiece.Hull = HullManager.AsteroidPiecesByName["topa"];
            ActiveLevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.ActiveLevelPiece.ID) as ActiveLevelPiece;
            comp.Equip(EquipmentManager.MN_AttachAtmosphere);
            return comp;
        }

        /// <summary>
        /// Always picks the asteroid piece stored under "hermit".
        /// </summary>
        public static AIShip GetHermit(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.AsteroidPiecesByName["hermit"];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// Only scatters a rock burst over the same box vector as TrailerAttachLogic's garbage
        /// burst, with 1.1 in place of 1 as the final burst factor. Nothing is attached.
        /// </summary>
        public static void GenericAsteroidAttachLogic(ASpawnSuperEntity action, Dictionary<string, object> param)
        {
            ParticleCreator.Burst(action.SuperEntity.SimulationState.Position, new Vector3(GridSize, HalfGridSize, GridSize), BurstDataManager.E_RockSpread, Color.White, 1f, 1f, 0, 1.1f, true);
        }

        /// <summary>
        /// A null name picks a random factory piece. Otherwise the name is looked up, and a missing
        /// one throws.
        /// </summary>
        public static AIShip GetFactoryPiece(Dictionary<string, object> param, string name = null)
        {
            EntityManager.LevelPiece.Hull = name == null ? HullManager.FactoryPieces[MissionManager.Rand.Next(HullManager.FactoryPieces.Count)] : HullManager.FactoryPiecesByName[name];
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// Attaches a random hull from hulls to each node whose key prefix before the first
        /// underscore equals attachTo, ignoring case. The name test runs first, so only matching
        /// nodes consume a random draw. hulls must not be empty.
        /// </summary>
        public static void GenericAttach(ASpawnSuperEntity action, List<Hull> hulls, string attachTo, float chanceMultiplier = 1f)
        {
            string[] nodeKeys = action.SuperEntity.Hull.SortedAttachNodeKeys;
            for (int i = 0; i < nodeKeys.Length; ++i)
            {
                EntityAttachNode node = action.SuperEntity.Hull.EntityAttachNodes[nodeKeys[i]];
                string name = nodeKeys[i].Split('_')[0];
                if (String.Compare(name, attachTo, StringComparison.OrdinalIgnoreCase) == 0 && chanceMultiplier * node.OffsetMultiplier > MissionManager.Rand.NextDouble())
                {
                    node.DrawDepth = true;
                    EntityManager.LevelPiece.Hull = hulls[MissionManager.Rand.Next(hulls.Count)];
                    LevelPiece entity = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
                    entity.SimulationState.Rotation = node.Rotation;
                    action.DoCommonAttachLogic(entity, 0f, 0f, nodeKeys[i]);
                }
            }
        }

        public static void GenericBurstAttach(ASpawnSuperEntity action, float amountMultiplier, float depthMultiplier, params BurstData[] bursts)
        {
            // The box vector is twice the hull's DefaultScale across and half a cell times
            // depthMultiplier high. DefaultScale 500 with depth 2 gives (1000, 2500, 1000).
            float rad = action.SuperEntity.GetHull().DefaultScale * 2.0f;
            float height = HalfGridSize * depthMultiplier;
            ParticleCreator.Burst(action.SuperEntity.SimulationState.Position, new Vector3(rad, height, rad), bursts, Color.White, 1f, 1f, 0, amountMultiplier, true);
        }

        #region Specific Pieces
        /// <summary>
        /// Always uses HullManager.BigTop.
        /// </summary>
        public static AIShip GetBigTop(Dictionary<string, object> param)
        {
            EntityManager.LevelPiece.Hull = HullManager.BigTop;
            LevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID) as LevelPiece;
            return comp;
        }

        /// <summary>
        /// Marks the piece as dynamic, unlike the static pieces above.
        /// </summary>
        public static AIShip GetSpawnatron(Dictionary<string, object> param)
        {
            EntityManager.ActiveLevelPiece.Hull = HullManager.Spawnatron;
            ActiveLevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.ActiveLevelPiece.ID) as ActiveLevelPiece;
            comp.IsDynamic = true;
            return comp;
        }

        /// <summary>
        /// Same as GetSpawnatron, but with the lighthouse hull.
        /// </summary>
        public static AIShip GetLighthouse(Dictionary<string, object> param)
        {
            EntityManager.ActiveLevelPiece.Hull = HullManager.Lighthouse;
            ActiveLevelPiece comp = EntityManager.GetLocalEntityByID(EntityManager.ActiveLevelPiece.ID) as ActiveLevelPiece;
            comp.IsDynamic = true;
            return comp;
        }
        #endregion
        #region Grids

        /// <summary>
        /// Clamps the requested block to the grid before converting it. With 10000×7500 boundaries
        /// the grid is 4×3, so startColumn 3 with 5 columns ends at column 4 and is one cell (2500)
        /// wide. Rows grow downward from bound.Top.
        /// </summary>
        public static RectangleF GetGridRect(RectangleF bound, ushort startColumn, ushort columns, ushort startRow, ushort rows)
        {
            var rect = new RectangleF();
            // make sure don't go outside of margins
            var dim = GetGridDim(bound);
            startRow = Math.Min(startRow, dim.Y);
            ushort endRow = (ushort)(startRow + rows);
            endRow = Math.Min(endRow, dim.Y);
            startColumn = Math.Min(startColumn, dim.X);
            ushort endColumn = (ushort)(startColumn + columns);
            endColumn = Math.Min(endColumn, dim.X);

            rect.Position.X = bound.Left + startColumn * GridSize;
            rect.Position.Y = bound.Top - startRow * GridSize;
            rect.Size.X = (endColumn - startColumn) * GridSize;
            rect.Size.Y = (endRow - startRow) * GridSize;
            return rect;
        }

        /// <summary>
        /// Cell corner plus half a cell, right in X and down in Y. With Left 0 and Top 7500, column
        /// 1, row 0 gives (3750, 6250).
        /// </summary>
        public static Vector2 GetGridCenter(RectangleF bound, ushort column, ushort row)
        {
            Vector2 pos = new Vector2();
            pos.X = bound.Left + column * GridSize;
            pos.Y = bound.Top - row * GridSize;

            pos.X += HalfGridSize;
            pos.Y -= HalfGridSize;

            return pos;
        }

        /// <summary>
        /// Not clamped, so a column equal to the grid width gives the right edge.
        /// CreateTrafficTowers relies on this for its inclusive loops.
        /// </summary>
        public static Vector2 GetGridPoint(RectangleF bound, ushort column, ushort row)
        {
            Vector2 pos = new Vector2();
            pos.X = bound.Left + column * GridSize;
            pos.Y = bound.Top - row * GridSize;
            return pos;
        }

        private static Ushort2 GetGridDim(RectangleF boundaries)
        {
            // Rounds to the nearest cell count: 9000 / 2500 = 3.6 rounds to 4, and 8000 / 2500 =
            // 3.2 rounds to 3. X holds columns and Y holds rows.
            return new Ushort2((ushort)(boundaries.Size.X / GridSize + 0.5f), (ushort)(boundaries.Size.Y / GridSize + 0.5f));
        }

        public static RectangleF CreateBounds(ushort columns, ushort rows)
        {
            // For 4 columns and 3 rows, the two values are 10000 and 7500.
            return new RectangleF(columns * GridSize, rows * GridSize);
        }

        /// <summary>
        /// Fills occupancy with the block's cells as (row, column) pairs, so X is the row. It
        /// returns false at the first used cell, leaving the list partly filled, so the list is
        /// complete only when true comes back. The block must lie inside the grid, or the array
        /// index throws.
        /// </summary>
        public static bool CheckValidPlacement(List<Ushort2> occupancy, ushort startColumn, ushort startRow, ushort columns, ushort rows)
        {
            // Cleared first so a reused list holds only this block's cells.
            occupancy.Clear();
            for (ushort j = startColumn; j < startColumn + columns; ++j)
            {
                for (ushort i = startRow; i < startRow + rows; ++i)
                {
                    if (GridOccupancy[i, j]) return false;
                    occupancy.Add(new Ushort2(i, j));
                }
            }
            return true;
        }

        /// <summary>
        /// Reads X as the row and Y as the column, matching the pairs CheckValidPlacement produces.
        /// </summary>
        public static void Occupy(List<Ushort2> occupancy)
        {
            for (int i = 0; i < occupancy.Count; ++i)
            {
                GridOccupancy[occupancy[i].X, occupancy[i].Y] = true;
            }
        }

        /// <summary>
        /// Marks every cell that the circle overlaps. Example with Left 0, Top 7500, pos (3000,
        /// 5000) and radius 600: the column range is 0 to 1 and the row range is 0 to 1, and each
        /// of those four cells is then tested exactly.
        /// </summary>
        public static void Occupy(RectangleF bound, Vector2 pos, float radius)
        {
            // Casting to ushort truncates toward zero, giving the index of the cell containing the
            // bounding square's edge.
            ushort startColumn = (ushort)((pos.X - radius - bound.Left) * GridSizeReciprocal);
            ushort startRow = (ushort)((bound.Top - (pos.Y + radius)) * GridSizeReciprocal);
            ushort endColumn = (ushort)((pos.X + radius - bound.Left) * GridSizeReciprocal);
            ushort endRow = (ushort)((bound.Top - (pos.Y - radius)) * GridSizeReciprocal);
            // Makes the end indices exclusive so the cell holding the far edge is still tested.
            ++endColumn; ++endRow;
            for (ushort j = startColumn; j < endColumn; ++j)
            {
                for (ushort i = startRow; i < endRow; ++i)
                {
                    // The bounding square's corner cells may lie outside the circle, so each
                    // candidate is checked against the real overlap.
                    if (MathUtil.RectBallOverlaps(Level.GetGridRect(bound, j, 1, i, 1), pos, radius))
                        GridOccupancy[i, j] = true;
                }
            }
        }

        /// <summary>
        /// Tests every cell in the grid against rect. Each cell is shrunk to 99% around its center
        /// first, so a rect that only touches a shared edge does not mark the neighbor.
        /// </summary>
        public static void Occupy(RectangleF bound, RectangleF rect)
        {
            Ushort2 dim = GetGridDim(bound);
            for (ushort j = 0; j < dim.X; ++j)
            {
                for (ushort i = 0; i < dim.Y; ++i)
                {
                    var test = GetGridRect(bound, j, 1, i, 1);
                    if (test.ScaleFromCenter(0.99f, 0.99f).Intersects(rect))
                        GridOccupancy[i, j] = true;
                }
            }
        }

        /// <summary>
        /// Clears all flags in place and keeps the array. Initialize must have run first.
        /// </summary>
        public static void ResetOccupancy()
        {
            for (int j = 0; j < Level.GridRows; ++j)
            {
                for (int i = 0; i < Level.GridColumns; ++i)
                {
                    GridOccupancy[j, i] = false;
                }
            }
        }

        /// <summary>
        /// A fresh bool array starts all false, so any earlier occupancy is dropped. Dimensions
        /// come from the same rounding as GetGridDim.
        /// </summary>
        public static void Initialize(Mission mission)
        {
            Ushort2 dim = GetGridDim(mission.Boundaries);
            GridColumns = dim.X;
            GridRows = dim.Y;
            GridOccupancy = new bool[GridRows, GridColumns];

            ClientManager.InitSpecialCaseUpdates();
        }

        public static void Unload()
        {
            // Any occupancy call after this fails on the null array until Initialize runs again.
            GridOccupancy = null;
        }
        #endregion
        /// <summary>
        /// Only player ships get an ability, chosen by their hull's archetype. Any other entity
        /// under that ID is left unchanged.
        /// </summary>
        public static void AddSageAbilityToAddedPlayer(ushort uid)
        {
            Entity entity = ClientManager.EByID[uid];
            if (entity is PlayerShip)
            {
                entity.AddAbility(AbilityManager.ArchetypeSageAbilities[entity.GetHull().Archetype]);
            }
        }
    }
}
