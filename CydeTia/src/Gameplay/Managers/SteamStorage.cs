/*
 * A SmartStorage whose single constructor uses one name as both its Name and its Path, then builds
 * a SteamContainer on that path as its Container.
 */
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;

using CydeTia.Audio;
using CydeTia.Util;
using CydeTia.Graphics.ThreeDimensional;

using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.Abilities.ChargedAbilities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Entities.Ships.AIShips;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Spawns;
using CydeTia.Gameplay.Abilities.ProjectileAbilities;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Buffs.Enums;
using CydeTia.Gameplay.Fields;
using CydeTia.Gameplay.Fields.FieldEffects;
using CydeTia.Graphics.TwoDimensional.SpriteSheets;


namespace CydeTia.Gameplay.Managers
{
    /// <summary>
    /// Represents a storage backed by Steamworks Remote storage
    /// </summary>
    public class SteamStorage : SmartStorage
    {
        public SteamStorage(string name)
        {
            this.Name = name;
            // The name is used unchanged as the path, so two storages given the same name share
            // one path.
            this.Path = name;
            // This must follow the Path assignment, because the container is built from Path and
            // would otherwise get its unassigned value.
            this.Container = new SteamContainer(this.Path);
        }
    }
}
