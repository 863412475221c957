/*
 * Orders Keys values by their numeric enum values, using one lazily created shared instance.
 */
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace CydeTia.Gameplay.Input
{
    public class KeysComparer : IComparer<Keys>
    {
        private static KeysComparer _Instance;
        public static KeysComparer Default
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new KeysComparer();
                }
                return _Instance;
            }
        }

        public int Compare(Keys x, Keys y)
        {
            // Subtraction yields the sign: A (65) against B (66) gives −1.
            return (int)x - (int)y;
        }
    }
}
