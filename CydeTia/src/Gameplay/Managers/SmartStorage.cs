/*
 * Resolves a save-data directory, creates it on disk and pairs it with a SmartContainer for that
 * path. The name-only constructor builds the path under the user's Personal folder, while the
 * two-argument constructor uses the given path as is. CreateFromProfile picks SteamStorage for
 * cloud profiles and plain storage otherwise.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace CydeTia.Gameplay.Managers
{
    public class SmartStorage
    {
        public String Name;

        public SmartContainer Container;

        protected string Path;

        /// <summary>
        /// Leaves Name, Path and Container null.
        /// </summary>
        public SmartStorage() { }

        public SmartStorage(String name)
        {
            Name = name;
           
            Path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
            // For name "slot1" this gives <Personal>/SavedGames/RingRunner/slot1/AllPlayers.
            Path = System.IO.Path.Combine(Path, "SavedGames", "RingRunner", name, "AllPlayers");
            // The container is built before the directory is created.
            Container = new SmartContainer(Path);
            Directory.CreateDirectory(Path);
        }

        public SmartStorage(String path, bool isFullPath)
        {
            // Here Name holds the full path rather than a short profile name.
            Name = path;

            Path = path;
            Container = new SmartContainer(Path);
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// initializes the save file without loading the save file's container, which would have the effect of loading it again
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public static SmartStorage CreateFromProfile(SaveProfile profile)
        {
            if (profile.IsCloud)
                return new SteamStorage(profile.Name);
            return new SmartStorage(profile.Name);
        }

    }
}
