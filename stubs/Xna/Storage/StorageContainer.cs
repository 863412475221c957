// Stands in for Microsoft.Xna.Framework.Storage.StorageContainer (XNA 4.0's
// Microsoft.Xna.Framework.Storage.dll, which MonoGame does not ship): a real folder, laid out as
// XNA laid it out on Windows, SavedGames/<display name>/AllPlayers under the user's documents
// folder (~/Documents on Linux).

using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A folder of save files, made when the container is opened.
    /// </summary>
    public sealed class StorageContainer
    {
        private readonly string folder;

        internal StorageContainer(string displayName)
        {
            // DoNotVerify gives the documents folder even before it exists (~/Documents on Linux);
            // CreateDirectory makes it with the rest.
            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify),
                "SavedGames", displayName, "AllPlayers");
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Creates the file, or empties it if it is there, for writing.
        /// </summary>
        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(folder, file), fileMode);
        }
    }
}
