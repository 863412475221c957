/*
 * Compares AbilityType values with == and hashes them cheaply, so dictionaries keyed by
 * AbilityType can use one shared comparer instance, created on first access through Default.
 */
using System.Collections.Generic;

namespace CydeTia.Gameplay.Abilities
{
    public class AbilityTypeEqualityComparer : IEqualityComparer<AbilityType>
    {
        private static AbilityTypeEqualityComparer _Instance;

        public static AbilityTypeEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                    _Instance = new AbilityTypeEqualityComparer();

                return _Instance;
            }
        }

        public bool Equals(AbilityType x, AbilityType y)
        {
            return x == y;
        }

        public int GetHashCode(AbilityType obj)
        {
            // The hash is the value's low eight bits as a non-negative int; values that differ
            // only above those bits share a hash but still compare unequal.
            return ((int)(((uint)(byte)obj)));
        }
    }
}
