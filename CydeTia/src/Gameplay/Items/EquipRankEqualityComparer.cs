/*
 * Compares EquipRank values by direct equality and hashes each one by its byte value. A single
 * shared instance is available through Default.
 */
using System.Collections.Generic;

using CydeTia.Gameplay.Items.Enums;

namespace CydeTia.Gameplay.Items
{
    public class EquipRankEqualityComparer : IEqualityComparer<EquipRank>
    {
        private static EquipRankEqualityComparer _Instance;
        public static EquipRankEqualityComparer Default
        {
            get
            {
                // The shared instance is created on first access.
                if (_Instance == null)
                {
                    _Instance = new EquipRankEqualityComparer();
                }
                return _Instance;
            }
        }

        public bool Equals(EquipRank x, EquipRank y)
        {
            return x == y;
        }

        public int GetHashCode(EquipRank obj)
        {
            return (byte)obj;
        }
    }
}
