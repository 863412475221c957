/*
 * Mission trigger that counts spawns of entities accepted by ValidSpawners. It listens to the
 * spawn event between Initialize and Dispose. Each match increments the shared counter, which
 * updates Progress toward the required number of spawns. It shows the progress message if one was
 * given. Clone rebuilds it from the filter, required count and message.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem;
using CydeTia.Gameplay.Entities;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.GUI;
using CydeTia.Graphics;
using CydeTia.Gameplay.PowerUps;
using CydeTia.Audio;
using CydeTia.Gameplay.Factions;
using CydeTia.Interfaces;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Gameplay.Obstacles;
using CydeTia.Gameplay.Missions;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.WaypointSystem;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.EventSystem.Triggers
{
    public class TSpawn : CounterTrigger
    {
        public ETargets ValidSpawners;

		public TSpawn(ETargets validSpawners, ushort numSpawnsRequired = 1, string message = null)
			: base(numSpawnsRequired, message)
        {
			ValidSpawners = validSpawners;
        }

        public override void Initialize()
        {
			// Subscribes before the base Initialize, which resets Count to 0.
			EventManager.OnSpawn += OnSpawn;
            base.Initialize();
        }

		public override void Dispose()
		{
			EventManager.OnSpawn -= OnSpawn;
			base.Dispose();
		}

		public void OnSpawn(ushort uid)
		{
			Entity e = ClientManager.EByID[uid];
			// Entities rejected by the filter do not add to the count.
			if (ValidSpawners.CheckValid(e, false))
				Increment();
		}

		public override EventTrigger Clone()
		{
			return new TSpawn(ValidSpawners, CountRequired, ProgressMessage);
		}

		public override string ToString()
		{
			return "[TSpawn] - Spawners: " + ETargets.ToString(ValidSpawners) + ", " + ProgressString();
		}
    }
}
