/*
 * Compares SKeys values by equality and uses each key's integer value as its hash code. One shared
 * instance is created on the first read of Default and reused after that.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Input.Keyboards;

namespace CydeTia.Gameplay.Input
{
    public class SKeysEqualityComparer : IEqualityComparer<SKeys>
    {
        #region Backing Fields

        private static SKeysEqualityComparer _Instance;

        #endregion

        #region Properties

        public static SKeysEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SKeysEqualityComparer();
                }
                return _Instance;
            }
        }

        #endregion

        #region Methods

        public bool Equals(SKeys x, SKeys y)
        {
            return x == y;
        }

        public int GetHashCode(SKeys obj)
        {
            return (int)obj;
        }

        #endregion
    }
}
