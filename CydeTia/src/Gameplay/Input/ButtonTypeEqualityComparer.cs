/*
 * Compares ButtonType values without boxing, through one lazily created shared instance. Equal
 * values hash alike because the hash is the enum's byte value.
 */
using System.Collections.Generic;

#region Namespaces

#endregion Namespaces

namespace CydeTia.Gameplay.Input
{
    public class ButtonTypeEqualityComparer : IEqualityComparer<ButtonType>
    {
        private static ButtonTypeEqualityComparer _Instance;
        public static ButtonTypeEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ButtonTypeEqualityComparer();
                return _Instance;
            }
        }

        public bool Equals(ButtonType x, ButtonType y)
        {
            return x == y;
        }

        public int GetHashCode(ButtonType obj)
        {
            return (byte)obj;
        }
    }
}
