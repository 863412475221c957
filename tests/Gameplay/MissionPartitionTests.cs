using CydeTia.Gameplay;
using CydeTia.Util;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    public class MissionPartitionTests
    {
        // Rise and Shine is made with a cell size of 0; its level setup must get one cell.
        [Fact]
        public void CellSizeZeroGivesOneCell()
        {
            ClientManager.InitializePartitions(new RectangleF(1000, 1000), 0);
            Assert.Equal(1, ClientManager.EntityByPartition.Partitions.Length);
        }
    }
}
