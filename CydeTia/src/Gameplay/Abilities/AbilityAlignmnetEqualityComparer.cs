/*
 * Compares AbilityAlignment values with plain equality and hashes each one as its integer value;
 * Default creates one shared instance on first use and returns it after that.
 */
using System.Collections.Generic;

namespace CydeTia.Gameplay.Abilities
{
    public class AbilityAlignmnetEqualityComparer : IEqualityComparer<AbilityAlignment>
    {
        private static AbilityAlignmnetEqualityComparer _Instance;
        public static AbilityAlignmnetEqualityComparer Default { get { if (_Instance == null) { _Instance = new AbilityAlignmnetEqualityComparer(); } return _Instance; } }

        public bool Equals(AbilityAlignment x, AbilityAlignment y)
        {
            return x == y;
        }

        public int GetHashCode(AbilityAlignment obj)
        {
            // Equal alignments cast to equal integers, so the hash always agrees with Equals.
            return (int)obj;
        }
    }
}
