/*
 * Orders ButtonType values by their byte value, through one shared comparer instance that is
 * created on first use.
 */
namespace CydeTia.Gameplay.Input
{
    using System.Collections.Generic;
    /// <summary>
    /// Compares two button types.
    /// </summary>
    public class ButtonTypeComparer : IComparer<ButtonType>
    {
        private static ButtonTypeComparer _Instance;
        public static ButtonTypeComparer Default
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ButtonTypeComparer();
                return _Instance;
            }
        }
        public int Compare(ButtonType x, ButtonType y)
        {
            // Byte difference: negative when x sorts first and zero when equal, so 3 and 5 give
            // -2.
            return ((byte)x - (byte)y);
        }
    }
}
