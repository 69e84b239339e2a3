/*
 * A list of items labelled with a key. The second constructor builds one straight from a LINQ
 * grouping, taking its key and its items.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telnezo.Common.Model
{
    public class ContactsModel<K, I> : List<I>
    {
        public K Key { get; set; }

        public ContactsModel(K key, IEnumerable<I> items) : base(items)
        {
            Key = key;          
        }

        public ContactsModel(IGrouping<K, I> group) : this(group.Key, group)
        {
        }

    }
}
