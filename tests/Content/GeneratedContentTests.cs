using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using RingRunner.ContentGenerator;

using Xunit;

namespace CydeTia.Tests.Content
{
    public class GeneratedContentTests
    {
        [Fact]
        public void GeneratedDataFileLoadsThroughTheGamesReaderAsAnEmptyStream()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Assets.WriteAll(root);
            ContentManager content = new ContentManager(new GameServiceContainer(), root);

            // A rooted content folder is opened as is, so the name uses the host's separator.
            BinaryReader reader = content.Load<BinaryReader>("Data/abilityNames");

            Assert.Equal(0, reader.BaseStream.Length);
            Directory.Delete(root, true);
        }
    }
}
