/*
 * Equality comparer for the PlayerIndex enum, exposed as a shared instance created on first use.
 * It compares values directly and hashes each value by the enum's integer value.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CydeTia.Gameplay
{
    public class PlayerIndexEqualityComparer : IEqualityComparer<PlayerIndex>
    {
        #region Defaults

        /// <summary>
        /// Created on the first read of Default and reused on every read after that.
        /// </summary>
        private static PlayerIndexEqualityComparer _Instance;

        public static PlayerIndexEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new PlayerIndexEqualityComparer();
                }

                return _Instance;
            }
        }

        #endregion Defaults

        #region Methods

        public bool Equals(PlayerIndex x, PlayerIndex y)
        {
            return x == y;
        }

        public int GetHashCode(PlayerIndex obj)
        {
            // The enum's underlying value serves as its hash, so distinct player indices never
            // share a hash.
            return (int)obj;
        }

        #endregion Methods
    }
}
