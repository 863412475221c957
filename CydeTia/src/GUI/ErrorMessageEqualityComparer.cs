/*
 * Compares ErrorMessage values for hashed collections. Default returns one shared instance,
 * created the first time it is read. Equality uses the == operator, and the hash code is the value
 * cast to int.
 */
using System.Collections;
using System.Collections.Generic;

namespace CydeTia.GUI
{
    public class ErrorMessageEqualityComparer : IEqualityComparer<ErrorMessage>
    {
        // Create singleton instance.
        private static ErrorMessageEqualityComparer _Instance;
        public static ErrorMessageEqualityComparer Default
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ErrorMessageEqualityComparer();
                }
                return _Instance;
            }
        }

        public bool Equals(ErrorMessage x, ErrorMessage y)
        {
            return (x == y);
        }

        public int GetHashCode(ErrorMessage obj)
        {
            return (int)obj;
        }
    }
}
