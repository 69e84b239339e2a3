using System.Collections.Generic;

namespace Telnezo.Common.Model
{
    /// <summary>
    /// A list of items grouped under a single key, for example one letter of a contacts list.
    /// </summary>
    public class ContactsModel<K, I> : List<I>
    {
        public K Key { get; set; }

        public ContactsModel(K key, IEnumerable<I> items) : base(items)
        {
            Key = key;          
        }

    }
}
