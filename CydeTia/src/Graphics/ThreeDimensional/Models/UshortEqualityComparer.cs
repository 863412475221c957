/*
 * Compares ushort keys by value and hashes each to its own integer value, giving collections a
 * shared comparer instance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public class UshortEqualityComparer : IEqualityComparer<ushort>
    {
        private static UshortEqualityComparer _Instance;
        public static UshortEqualityComparer Default
        {
            get
            {
                // Created lazily on first access without locking; the comparer holds no state, so
                // any instance behaves the same.
                if (_Instance == null)
                {
                    _Instance = new UshortEqualityComparer();
                }
                return _Instance;
            }
        }

        public bool Equals(ushort x, ushort y)
        {
            return (x == y);
        }

        public int GetHashCode(ushort obj)
        {
            return (int)obj;
        }
    }
}
