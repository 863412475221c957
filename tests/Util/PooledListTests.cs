/*
 * Checks that PooledList.RemoveAt shifts later items down and returns the removed item to the
 * pool, emptied by the l => l.Clear() delegate, so the next Unpool reuses it instead of calling
 * the factory.
 */
using System.Collections.Generic;

using CydeTia.Util;

using Xunit;

namespace CydeTia.Tests.Util
{
    public class PooledListTests
    {
        [Fact]
        public void RemoveAtKeepsTheOrderAndHandsTheCleanedItemOutAgain()
        {
            // Counts factory calls; ending at 3 proves d was reused, not newly made.
            int made = 0;
            PooledList<List<int>> list = new PooledList<List<int>>(0, () => { made++; return new List<int>(); },
                true, null, null, null, l => l.Clear());
            List<int> a = list.Unpool();
            List<int> b = list.Unpool();
            List<int> c = list.Unpool();
            b.Add(2);

            list.RemoveAt(1);

            Assert.Equal(2, list.Count);
            Assert.Same(a, list[0]);
            Assert.Same(c, list[1]);
            List<int> d = list.Unpool();
            Assert.Same(b, d);
            Assert.Empty(d);
            Assert.Same(d, list[2]);
            Assert.Equal(3, made);
        }
    }
}
