/*
 * Extends IList with AddRange for adding many items at once, in an untyped form and a generic
 * form.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ixnotia.Locker.WP8.Common.GroupedLists
{
    public interface IOptimizedList : IList
    {
        void AddRange(IEnumerable items);
    }

    public interface IOptimizedList<TItem> : IOptimizedList, IList
    {
        void AddRange(IEnumerable<TItem> items);
    }
}
