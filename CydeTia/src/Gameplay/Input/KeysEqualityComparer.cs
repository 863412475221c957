/*
 * Compares XNA Keys values by equality and hashes each key to its integer value. A single shared
 * instance is created on the first access to Default.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace CydeTia.Gameplay.Input
{
    public class KeysEqualityComparer : IEqualityComparer<Keys>
    {
        #region Backing Fields

        private static KeysEqualityComparer _Instance;

        #endregion

        #region Properties

        public static KeysEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new KeysEqualityComparer();
                }
                return _Instance;
            }
        }

        #endregion

        #region Methods

        public bool Equals(Keys x, Keys y)
        {
            return x == y;
        }

        public int GetHashCode(Keys obj)
        {
            return (int)obj;
        }

        #endregion
    }
}
