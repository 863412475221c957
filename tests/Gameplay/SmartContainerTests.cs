/*
 * Tests SmartContainer alone, in a fresh temporary folder per test: what is written through Writer
 * and closed can be reopened and read back through Reader, Close checks that a read file was fully
 * consumed, and CopyTo copies only the names it is given.
 */
using System;
using System.IO;

using CydeTia.Gameplay.Managers;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    public class SmartContainerTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps folders apart; xUnit builds a new instance for each test and calls
        /// Dispose after it, which deletes the folder and everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rr-tests-" + Guid.NewGuid().ToString("N"));

        public SmartContainerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SavedFileLandsInTheFolderAndReadsBack()
        {
            SmartContainer container = new SmartContainer(folder);
            container.OpenFileWrite("Profile.sav");
            container.Writer.Write("Pilot");
            container.Writer.Write(42);
            container.Close();

            Assert.True(File.Exists(Path.Combine(folder, "Profile.sav")));
            // OpenFileRead returns whether the file opened; values must be read in the same order
            // and types they were written.
            Assert.True(container.OpenFileRead("Profile.sav"));
            Assert.Equal("Pilot", container.Reader.ReadString());
            Assert.Equal(42, container.Reader.ReadInt32());
            container.Close();
        }

        [Fact]
        public void ClosingAPartlyReadFileThrowsUnlessAllowed()
        {
            SmartContainer container = new SmartContainer(folder);
            container.OpenFileWrite("Options.sav");
            container.Writer.Write(1);
            container.Writer.Write(2);
            container.Close();

            container.OpenFileRead("Options.sav");
            container.Reader.ReadInt32();
            // Only one of the two ints was read, so the plain Close throws IOException;
            // Close(false) below accepts the unread bytes.
            Assert.Throws<IOException>(() => container.Close());

            container.OpenFileRead("Options.sav");
            container.Reader.ReadInt32();
            container.Close(false);
            Assert.False(container.OpenFileRead("Missing.sav"));
        }

        [Fact]
        public void CopyToTakesOnlyTheNamedFiles()
        {
            SmartContainer source = new SmartContainer(folder);
            foreach (string name in new[] { "A.sav", "B.sav" })
            {
                source.OpenFileWrite(name);
                source.Writer.Write(name);
                source.Close();
            }
            string other = Path.Combine(folder, "copy");
            Directory.CreateDirectory(other);
            SmartContainer target = new SmartContainer(other);

            // The differently cased name still picks out A.sav, and B.sav is left behind.
            source.CopyTo(target, "a.SAV");

            Assert.True(target.FileExists("A.sav"));
            Assert.False(target.FileExists("B.sav"));
        }
    }
}
