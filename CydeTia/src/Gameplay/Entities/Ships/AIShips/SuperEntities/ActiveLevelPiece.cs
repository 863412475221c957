/*
 * Adds ability use to a static level piece. After the base update, each local and remote update
 * also runs UpdateAbilityLogic, so abilities tick even though the piece itself does not move. On a
 * local spawn, think time is set to 0 and automatic ability activations run at once. Unlike
 * LevelPiece, the protected constructor builds spawn points from the attach nodes.
 */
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
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.Entities.Ships.AIShips.SuperEntities
{
    public class ActiveLevelPiece : LevelPiece
    {
        #region Constructors
        public ActiveLevelPiece(Hull hull, params Equipment[] equipment)
            : base(hull, equipment)
        {

        }

        protected ActiveLevelPiece(Hull hull, int isLocal, ushort id, List<ushort> defaultEquipmentIDs)
            : base(hull, isLocal, id, defaultEquipmentIDs)
        {
            // LevelPiece passes false for spawn point setup, so SpawnPoints starts as an empty
            // list; this call replaces it with one built from the attach nodes.
            InitSpawnPoints();
        }
        #endregion

        #region Update
        public override void UpdateLocal()
        {
            base.UpdateLocal();
            // For a non-dynamic piece, base.UpdateLocal only runs the cull check, so this is where
            // the abilities advance.
            UpdateAbilityLogic();
        }

        public override void UpdateRemote()
        {
            base.UpdateRemote();
            UpdateAbilityLogic();
        }
        #endregion

        #region Misc
        protected override void OnSpawnLogic()
        {
            base.OnSpawnLogic();

            if (IsLocal == 1)
            {
                // Think time is set to 0 before DoAutomaticAbilityActivations runs, and this
                // happens only on the local instance.
                ThinkTimeRemaining = 0;
                DoAutomaticAbilityActivations();
            }
        }
        #endregion

        #region Cloning
        public override Entity Clone(BinaryReader reader)
        {
            // Reads the hull ID from the packet and builds a remote copy (isLocal 0) with no
            // default equipment IDs.
            return new ActiveLevelPiece(HullManager.Hulls[reader.ReadUInt16()], 0, this.ID, null);
        }

        public override Entity CloneAsLocal()
        {
            // Builds a local copy (isLocal 1) that shares this piece's hull.
            ActiveLevelPiece alp = new ActiveLevelPiece(Hull, 1, this.ID, null);
            return alp;
        }
        #endregion
    }
}
