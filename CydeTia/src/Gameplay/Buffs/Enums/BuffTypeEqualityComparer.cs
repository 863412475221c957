/*
 * Compares BuffType values with plain == and hashes them by their byte value; Default lazily
 * creates and then reuses a single instance.
 */
namespace CydeTia.Gameplay.Buffs.Enums {
    using System.Collections.Generic;

    public class BuffTypeEqualityComparer : IEqualityComparer<BuffType> {

        private static BuffTypeEqualityComparer _Instance;

        public static BuffTypeEqualityComparer Default {
            get {
                if(_Instance == null) {
                    _Instance = new BuffTypeEqualityComparer();
                }
                return _Instance;
            }
        }

        public bool Equals(BuffType x, BuffType y) {
            return x == y;
        }

        public int GetHashCode(BuffType obj) {
            // Values that differ only above the low 8 bits share a hash code but still compare
            // unequal.
            return (byte)obj;
        }
    }
}
