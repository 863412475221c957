using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using CydeTia.Util.DataStructures;

namespace CydeTia.Util
{
    public static class CollectionUtil
    {
        #region Add / Remove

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

        public static void AddUnique<T>(this List<T> list, T value, DoubleInstanceBool<T, T> equals)
        {
            if (!Contains(list, value, equals))
            {
                list.Add(value);
            }
        }

        /// <summary>
        /// Removes from list every entry that toRemove holds.
        /// </summary>
        public static void RemoveMultiple<T>(List<T> list, List<T> toRemove, IEqualityComparer<T> comparer)
        {
            list.RemoveAll(item => toRemove.Contains(item, comparer));
        }

        #endregion //Add / Remove

        #region Search

        public static bool Contains<T>(List<T> list, T value, DoubleInstanceBool<T, T> equals)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (equals(list[i], value)) return true;
            }

            return false;
        }

        public static bool ContainsAll<T>(IEnumerable<T> collection, IEnumerable<T> values, IEqualityComparer<T> comparer)
        {
            foreach (T value in values)
            {
                if (!collection.Contains(value, comparer)) return false;
            }

            return true;
        }

        /// <summary>
        /// The first key that maps to value, or the key type's default when none does.
        /// </summary>
        public static K GetKey<K, V>(Dictionary<K, V> dictionary, V value)
        {
            foreach (KeyValuePair<K, V> pair in dictionary)
            {
                if (EqualityComparer<V>.Default.Equals(pair.Value, value)) return pair.Key;
            }

            return default(K);
        }

        #endregion //Search

        #region Copy

        public static List<K> Clone<T, K>(this List<T> list, InstanceOut<T, K> copy)
        {
            List<K> output = new List<K>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                output.Add(copy(list[i]));
            }

            return output;
        }

        /// <summary>
        /// Calls set on each pair of entries at the same index of the two lists.
        /// </summary>
        public static void SetData<T, K>(List<T> list, List<K> data, DoubleInstanceMethod<T, K> set)
        {
            int count = Math.Min(list.Count, data.Count);
            for (int i = 0; i < count; i++)
            {
                set(list[i], data[i]);
            }
        }

        /// <summary>
        /// Maps the name that getLegacy gives each entry to the entry's index.
        /// </summary>
        public static Dictionary<string, ushort> CreateLegacyToID<T>(List<T> list, InstanceOut<T, string> getLegacy)
        {
            Dictionary<string, ushort> output = new Dictionary<string, ushort>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                output[getLegacy(list[i])] = (ushort)i;
            }

            return output;
        }

        /// <summary>
        /// One line per distinct entry, in order of first appearance, with " x" and the count
        /// after entries that appear more than once.
        /// </summary>
        public static List<string> CreateCountedList(this List<string> list)
        {
            List<string> output = new List<string>();
            foreach (IGrouping<string, string> group in list.GroupBy(s => s))
            {
                int count = group.Count();
                output.Add(count > 1 ? group.Key + " x" + count : group.Key);
            }

            return output;
        }

        #endregion //Copy

        #region Sort

        /// <summary>
        /// Sorts by the sign of compare's result; a NaN result counts as equal.
        /// </summary>
        public static void FloatSort<T>(List<T> list, DoubleInstanceFloat<T, T> compare)
        {
            list.Sort((a, b) =>
            {
                float dif = compare(a, b);
                return dif < 0 ? -1 : (dif > 0 ? 1 : 0);
            });
        }

        /// <summary>
        /// Sorts a list of IDs by the items those IDs index in itemsByID.
        /// </summary>
        public static void SortIDList<T>(List<ushort> ids, List<T> itemsByID, Comparison<T> comparison)
        {
            ids.Sort((a, b) => comparison(itemsByID[a], itemsByID[b]));
        }

        #endregion //Sort

        #region ToString

        public static string SmartToString<T>(this IList<T> list, int startIndex = 0)
        {
            return SmartToString(list, item => item.ToString(), startIndex);
        }

        public static string SmartToString<T>(this IList<T> list, InstanceOut<T, string> toString, int startIndex = 0)
        {
            if (list == null) return "null";

            string s = "[";
            for (int i = startIndex; i < list.Count; i++)
            {
                s += (i > startIndex ? ", " : "") + toString(list[i]);
            }

            return s + "]";
        }

        #endregion //ToString

        #region Content Folders

        /// <summary>
        /// The names of the assets in a content folder, without folder or extension, in name
        /// order. The pattern matches the asset name, e.g. "*".
        /// </summary>
        public static string[] GetAllAssetNamesInFolder(ContentManager content, string folder, string pattern)
        {
            string path = Path.Combine(AppContext.BaseDirectory, content.RootDirectory, folder.Replace('\\', Path.DirectorySeparatorChar));
            string[] names = Directory.GetFiles(path, pattern + ".xnb");
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = Path.GetFileNameWithoutExtension(names[i]);
            }
            Array.Sort(names, StringComparer.OrdinalIgnoreCase);

            return names;
        }

        public static List<string> GetFilteredAssetNamesInFolder(ContentManager content, string folder, InstanceBool<string> filter, string pattern)
        {
            return GetAllAssetNamesInFolder(content, folder, pattern).Where(s => filter(s)).ToList();
        }

        #endregion //Content Folders
    }
}
