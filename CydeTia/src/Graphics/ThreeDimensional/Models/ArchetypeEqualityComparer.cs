/*
 * Equality comparer for Archetype that compares values directly, hashes each value's byte cast,
 * and exposes one instance that is created lazily on first access.
 */
using System.Collections.Generic;
using CydeTia.Util;

namespace CydeTia.Graphics.ThreeDimensional.Models
{
    public class ArchetypeEqualityComparer : IEqualityComparer<Archetype>
    {
        private static ArchetypeEqualityComparer _Instance;
        public static ArchetypeEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ArchetypeEqualityComparer();
                return _Instance;
            }
        }

        public bool Equals(Archetype x, Archetype y)
        {
            return x == y;
        }
        public int GetHashCode(Archetype obj)
        {
            return (byte)obj;
        }
    }
}
