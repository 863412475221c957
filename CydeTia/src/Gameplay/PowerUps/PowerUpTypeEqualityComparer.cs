/*
 * Compares PowerUpType values by plain equality and hashes them by their byte value, using one
 * lazily created shared instance.
 */
using System.Collections.Generic;

namespace CydeTia.Gameplay.PowerUps
{
    public class PowerUpTypeEqualityComparer : IEqualityComparer<PowerUpType>
    {
        private static PowerUpTypeEqualityComparer _Instance;
        public static PowerUpTypeEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new PowerUpTypeEqualityComparer();
                }
                return _Instance;
            }
        }
        #region IEqualityComparer<PowerUpType> Members

        public bool Equals(PowerUpType x, PowerUpType y)
        {
            return x == y;
        }

        public int GetHashCode(PowerUpType obj)
        {
            // Equal types always get equal hashes, because the hash is only the value cast to
            // byte.
            return (byte)obj;
        }

        #endregion
    }
}
