using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVERO
{
    /// <summary>
    /// A named group of items, used for grouped lists in Windows Phone 8.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AlphaKeyGroup<T> : List<T>
    {
        private const String GlobeGroupKey = "🌐";

        /// <summary>
        /// The Key of this group.
        /// </summary>
        public String Key { get; private set; }

        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="key">The key for this group.</param>
        public AlphaKeyGroup(String key) : base()
        {
            Key = key;
        }
        /// <summary>
        /// Create one empty group for each header, in the order of the headers.
        /// </summary>
        /// <param name="gList">The group headers.</param>
        /// <returns>The list of empty groups.</returns>
        private static List<AlphaKeyGroup<T>> CreateDefaultGroups(List<String> gList)
        {
            List<AlphaKeyGroup<T>> groups = new List<AlphaKeyGroup<T>>();
         

            // Groups follow header order, one per header, even when header strings repeat.
            foreach (String s in gList)
            {
                groups.Add(new AlphaKeyGroup<T>(s));
            }

            return groups;
        }

        /// <summary>
        /// Create a list of AlphaKeyGroup{T} with
        /// the given list item placed in the group at the index given by the key selector.
        /// Items whose index is out of range are skipped; empty groups are kept.
        /// </summary>
        /// <param name="items">The items to place in the groups.</param>
        /// <param name="keySelector">The items' group index selector.</param>
        /// <param name="headerList">The group headers.</param>
        /// <returns>The list of grouped items.</returns>
        public static List<AlphaKeyGroup<T>> CreateGroups(IEnumerable<T> items,
                                                    Func<T, int> keySelector, List<string> headerList)
        {
            // keySelector returns a position in headerList, not a key string. With headers "A",
            // "B", "#", a result of 2 puts the item under "#".
            List<AlphaKeyGroup<T>> groups = AlphaKeyGroup<T>.CreateDefaultGroups(headerList);
            int key;
            // Within each group, items keep their input order.
            foreach (T item in items)
            {
                key = keySelector(item);
                // A negative or too-large index drops the item silently, and its group stays in
                // the list even if it ends up empty.
                if (key >= 0 && key <groups.Count)
                groups[key].Add(item);
            }
            return groups;
        }
    }
}
