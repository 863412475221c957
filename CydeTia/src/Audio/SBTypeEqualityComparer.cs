/*
 * Compares SBType values with == and hashes each one by its byte cast; Default creates one shared
 * instance the first time it is read.
 */
namespace CydeTia.Audio
{
    using System.Collections.Generic;

    // Custom IEqualityComparer(Of SBType) comparer class
    public class SBTypeEqualityComparer : IEqualityComparer<SBType>
    {
        private static SBTypeEqualityComparer _Instance;
        public static SBTypeEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SBTypeEqualityComparer();
                }
                return _Instance;
            }
        }

        public bool Equals(SBType x, SBType y)
        {
            return x == y;
        }

        public int GetHashCode(SBType obj)
        {
            // Values with equal byte casts only share a bucket; Equals still tells them apart.
            return (byte)obj;
        }
    }
}
