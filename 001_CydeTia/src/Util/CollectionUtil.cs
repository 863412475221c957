using System;
using System.Collections.Generic;

namespace CydeTia.Util
{
    public static class CollectionUtil
    {
        /// <summary>
        /// Adds the value only when the list does not already hold it.
        /// </summary>
        public static void AddUnique<T>(this List<T> list, T value)
        {
            if (!list.Contains(value))
            {
                list.Add(value);
            }
        }

        /// <summary>
        /// Sorts a list of IDs by the items those IDs index in itemsByID.
        /// </summary>
        public static void SortIDList<T>(List<ushort> ids, List<T> itemsByID, Comparison<T> comparison)
        {
            ids.Sort((a, b) => comparison(itemsByID[a], itemsByID[b]));
        }
    }
}
