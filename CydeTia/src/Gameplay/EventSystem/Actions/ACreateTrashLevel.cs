/*
 * Fills a rectangle with randomly chosen, randomly rotated trash pieces laid out on an even grid,
 * and bursts particles at each one. Positions come from MathUtil.GetEquallySpacedPointsInRect,
 * spaced by twice the trash scale. Each piece goes through PlaceTrashPiece, which reuses the
 * inherited super-entity placement and records the piece's UID. Clone raises a static LoadAssets
 * flag, so the next constructor loads the trash pieces and then lowers the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CydeTia.Util;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;

namespace CydeTia.Gameplay.EventSystem.Actions
{
    public class ACreateTrashLevel : ASpawnSuperEntity
    {
        //  Public Members - - - - - - - - - - - -
        public static bool LoadAssets = false;
        public RectangleF? Boundaries;

        //  Constructors - - - - - - - - - - - - - 
        public ACreateTrashLevel(RectangleF? boundaries = null)

            : base(Vector2.Zero, 0, FactionType.FreeLancers, 1f, "trashLevel", true, null)
        {
            // Only a constructor run right after Clone sees LoadAssets set; clearing it means
            // later constructions skip the load.
            if(LoadAssets)
            {
                HullManager.LoadAndInitTrashPieces();
                LoadAssets = false;
            }

            Boundaries = boundaries;
            Name = "trashLevel";
        }

        protected override void DoUniqueActionLocal()
        {
            float trashSize = HullManager.TrashScale * 2;
            // A null Boundaries falls back to the current mission's boundaries.
            List<Vector2> spawnPositions = MathUtil.GetEquallySpacedPointsInRect(Boundaries == null ? MissionManager.CurrentMission.Boundaries : (RectangleF)Boundaries, trashSize);
            for (int i = 0; i < spawnPositions.Count; i++)
            {
                // The random angle lies in [0, 2π) and is passed to RoundToNearestMultipleOf with
                // π/2 as the step.
                PlaceTrashPiece(HullManager.TrashLevelPieces[MissionManager.Rand.Next(HullManager.TrashLevelPieces.Count)], spawnPositions[i], 
                                MathUtil.RoundToNearestMultipleOf((float)MissionManager.Rand.NextDouble() * MathHelper.TwoPi, MathHelper.PiOver2));
                ParticleCreator.Burst(spawnPositions[i], new Vector3(trashSize, 1250f, trashSize), 
                                      BurstDataManager.E_GarbageSpread, Color.White, 1, 1, 0, 1f, true);
            }
        }

        internal void PlaceTrashPiece(Hull hull, Vector2 position, float rotation)
        {
            EntityManager.LevelPiece.Hull = hull;
            LevelPiece piece = (LevelPiece)(EntityManager.GetLocalEntityByID(EntityManager.LevelPiece.ID));
            // Position and Rotation are this action's own fields, overwritten for every piece
            // right before DoCommonSuperEntityLogic is called with that piece.
            Position = position;
            Rotation = rotation;
                                                  
            DoCommonSuperEntityLogic(piece, 0f);
            SpawnUIDs.Add(piece.UID);
        }

        public override void ReadActivationPacket()
        {

        }

        public override EventAction Clone()
        {
            LoadAssets = true;
            return new ACreateTrashLevel(Boundaries);
        }

        public override string ToString()
        {
            return "[ACreateTrashLevel] - Bounds: " + (Boundaries == null ? "N/A" : Boundaries.ToString());
        }
    }
}
