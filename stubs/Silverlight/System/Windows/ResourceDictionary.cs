// Stands in for the phone's System.Windows.ResourceDictionary (Silverlight): keyed resources; a key not found here
// is looked up in the merged dictionaries, the last merged first, then in the phone's theme resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public class ResourceDictionary : DependencyObject, IDictionary<object, object>, IDictionary
    {
        private readonly Dictionary<object, object> entries = new Dictionary<object, object>();
        private readonly Collection<ResourceDictionary> mergedDictionaries = new Collection<ResourceDictionary>();
        private FrameworkElement owner;

        public ResourceDictionary() { }

        public Collection<ResourceDictionary> MergedDictionaries { get { return mergedDictionaries; } }

        /// <summary>The XAML the dictionary came from; the loader fills the entries.</summary>
        public Uri Source { get; set; }

        public object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { entries[key] = value; Adopt(value); }
        }

        /// <summary>The element whose Resources this is: storyboards put here look up their TargetName from it.</summary>
        internal FrameworkElement OwnerElement
        {
            get { return owner; }
            set { owner = value; foreach (object v in entries.Values) Adopt(v); }
        }

        private void Adopt(object value)
        {
            System.Windows.Media.Animation.Storyboard storyboard = value as System.Windows.Media.Animation.Storyboard;
            if (storyboard != null && storyboard.Owner == null && owner != null) storyboard.Owner = owner;
        }

        public bool Contains(object key)
        {
            object value;
            return TryGetValue(key, out value);
        }

        public bool TryGetValue(object key, out object value)
        {
            return TryGetOwnValue(key, out value) || (this != ThemeResources.Dark && ThemeResources.Dark.TryGetOwnValue(key, out value));
        }

        /// <summary>The dictionary's own and merged entries, without the theme.</summary>
        internal bool TryGetOwnValue(object key, out object value)
        {
            if (key != null && entries.TryGetValue(key, out value)) return true;
            for (int i = mergedDictionaries.Count - 1; i >= 0; i--)
            {
                if (mergedDictionaries[i].TryGetOwnValue(key, out value)) return true;
            }
            value = null;
            return false;
        }

        public void Add(object key, object value) { entries.Add(key, value); Adopt(value); }
        public bool ContainsKey(object key) { return Contains(key); }
        public bool Remove(object key) { return entries.Remove(key); }
        public void Clear() { entries.Clear(); }
        public int Count { get { return entries.Count; } }
        public ICollection<object> Keys { get { return entries.Keys; } }
        public ICollection<object> Values { get { return entries.Values; } }
        public bool IsReadOnly { get { return false; } }

        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> item) { Add(item.Key, item.Value); }
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item) { return ((ICollection<KeyValuePair<object, object>>)entries).Contains(item); }
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] array, int arrayIndex) { ((ICollection<KeyValuePair<object, object>>)entries).CopyTo(array, arrayIndex); }
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item) { return ((ICollection<KeyValuePair<object, object>>)entries).Remove(item); }
        IEnumerator<KeyValuePair<object, object>> IEnumerable<KeyValuePair<object, object>>.GetEnumerator() { return entries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return entries.GetEnumerator(); }

        bool IDictionary.IsFixedSize { get { return false; } }
        ICollection IDictionary.Keys { get { return entries.Keys; } }
        ICollection IDictionary.Values { get { return entries.Values; } }
        void IDictionary.Remove(object key) { entries.Remove(key); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return entries.GetEnumerator(); }
        void ICollection.CopyTo(Array array, int index) { ((ICollection)entries).CopyTo(array, index); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return entries; } }
    }
}
