/*
 * List extensions that add or insert an item and then return the same list, so calls can be
 * chained.
 */
using System.Collections.Generic;


namespace Raldavan.Common
{
    public static class CollectionHelper
    {
        public static List<T> AddAndReturn<T>(this List<T> list, T itemToAdd)
        {
            list.Add(itemToAdd);
            return list;
        }

        public static List<T> InsertAndReturn<T>(this List<T> list, int index, T itemToAdd)
        {
            // Insert throws when index is outside 0 to Count.
            list.Insert(index, itemToAdd);
            return list;
        }
    }
}
