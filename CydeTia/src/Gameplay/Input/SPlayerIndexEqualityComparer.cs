/*
 * Compares SPlayerIndex values with == and hashes them by their int value, through one shared
 * instance.
 */
using System.Collections.Generic;

namespace CydeTia.Gameplay.Input
{
    public class SPlayerIndexEqualityComparer : IEqualityComparer<SPlayerIndex>
    {
        private static SPlayerIndexEqualityComparer _Instance;
        /// <summary>
        /// The instance is created on first access and then reused.
        /// </summary>
        public static SPlayerIndexEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                    _Instance = new SPlayerIndexEqualityComparer();

                return _Instance;
            }
        }

        #region IEqualityComparer<SPlayerIndex> Members

        public bool Equals(SPlayerIndex x, SPlayerIndex y)
        {
            return x == y;
        }

        public int GetHashCode(SPlayerIndex obj)
        {
            // Equal values give equal ints, which keeps GetHashCode consistent with Equals.
            return (int)obj;
        }

        #endregion
    }
}
