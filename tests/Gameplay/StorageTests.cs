using System;
using System.IO;

using CydeTia.Gameplay.Managers;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    public class StorageTests
    {
        [Fact]
        public void SaveInTheWrappersContainerOpensAgainFromTheHomeFolder()
        {
            string name = "rr-tests-" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "SavedGames", name);
            try
            {
                StorageWrapper wrapper = new StorageWrapper(name);
                using (BinaryWriter writer = new BinaryWriter(wrapper.Container.CreateFile("Profile.sav")))
                {
                    writer.Write("Pilot");
                    writer.Write(42);
                }

                Assert.True(File.Exists(Path.Combine(folder, "AllPlayers", "Profile.sav")));
                using (BinaryReader reader = new BinaryReader(wrapper.Container.OpenFile("Profile.sav", FileMode.Open)))
                {
                    Assert.Equal("Pilot", reader.ReadString());
                    Assert.Equal(42, reader.ReadInt32());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
