/*
 * Sorts items into alphabetic buckets for a culture, such as the letter groups of a jump list. The
 * public CreateGroups first asks SortedLocaleGrouping for the culture's group display names and
 * makes one empty group for each name. It then adds each item to the group at the index returned
 * for that item's key string. Items whose index falls outside the groups are left out. If sorting
 * is on, the items inside each group are ordered by their keys.
 */
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Phone.Globalization;

namespace Nokia.Maps
{
    public class AlphaKeyGroup<T> : List<T>
    {
        public delegate string GetKeyDelegate(T item);

        public AlphaKeyGroup(string key)
        {
            Key = key;
        }

        #region GroupMemers

        public string Key { get; private set; }

        #endregion GroupMembers

        #region Create Code

        private static List<AlphaKeyGroup<T>> CreateGroups(SortedLocaleGrouping slg)
        {
            var list = new List<AlphaKeyGroup<T>>();
            foreach (string glyph in slg.GroupDisplayNames)
            {
                list.Add(new AlphaKeyGroup<T>(glyph));
            }

            return list;
        }

        public static List<AlphaKeyGroup<T>> CreateGroups(IEnumerable<T> items, CultureInfo ci,
            GetKeyDelegate getKey, bool sort)
        {
            // A null source gives null, not an empty list, so callers must check for it.
            if (items == null)
            {
                return null;
            }

            var slg = new SortedLocaleGrouping(ci);
            var list = CreateGroups(slg);

            foreach (T item in items)
            {
                // When sort is false, getKey is never called and every item lands in the first
                // group.
                int index = sort ? slg.GetGroupIndex(getKey(item)) : 0;
                if (index >= 0 && index < list.Count)
                {
                    list[index].Add(item);
                }
            }

            if (sort)
            {
                foreach (var g in list)
                {
                    g.Sort((c0, c1) => ci.CompareInfo.Compare(getKey(c0), getKey(c1),
                        CompareOptions.OrdinalIgnoreCase));
                }
            }

            return list;
        }

        #endregion Create Code
    }
}
