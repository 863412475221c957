/*
 * Checks QuadTree.Filter on a 100 by 100 area with two nearby objects: a query close to both
 * returns each once, in insertion order, and a FilterLogic predicate then drops the object it
 * rejects.
 */
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Util.DataStructures;

using Microsoft.Xna.Framework;

using Xunit;

namespace CydeTia.Tests.Util
{
    public class QuadTreeTests
    {
        private class Item : IQuadTreeObject
        {
            /// <summary>
            /// Partition placement is not checked here, so the item ignores it.
            /// </summary>
            public void AddToPartition(ushort x, ushort y) { }
        }

        [Fact]
        public void FilterReturnsEachObjectOnceAndAppliesFilterLogic()
        {
            QuadTree<Item> tree = new QuadTree<Item>(new RectangleF(0, 100, 100, 100), 10);
            Item a = new Item();
            Item b = new Item();
            tree.Add(a, new Vector2(15, 85), 2);
            tree.Add(b, new Vector2(20, 80), 3);

            tree.Filter(new Vector2(16, 84), 1);
            Assert.Equal(new[] { a, b }, tree.FilteredResult);

            tree.FilterLogic = o => o != a;
            tree.Filter(new Vector2(16, 84), 1);
            Assert.Equal(new[] { b }, tree.FilteredResult);
        }
    }
}
