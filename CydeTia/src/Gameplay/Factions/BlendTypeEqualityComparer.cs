/*
 * Equality comparer for BlendType that compares values directly and uses each value's integer form
 * as its hash code. A single shared instance is created on first access through Default.
 */
using System.Collections.Generic;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Util;

namespace CydeTia.Gameplay.Factions
{
    public class BlendTypeEqualityComparer : IEqualityComparer<BlendType>
    {
        private static BlendTypeEqualityComparer _Instance;
        public static BlendTypeEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                    _Instance = new BlendTypeEqualityComparer();
                return _Instance;
            }
        }

        public bool Equals(BlendType x, BlendType y)
        {
            return x == y;
        }
        public int GetHashCode(BlendType obj)
        {
            // Equal values give equal integers, so the hash agrees with Equals.
            return (int)obj;
        }
    }
}
