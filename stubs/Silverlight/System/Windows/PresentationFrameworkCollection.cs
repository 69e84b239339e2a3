// Stands in for the phone's System.Windows.PresentationFrameworkCollection<T> (Silverlight): a list that tells its
// owner about each item put in or taken out.
using System;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public abstract class PresentationFrameworkCollection<T> : Collection<T>
    {
        internal PresentationFrameworkCollection() { }

        internal Action<T> ItemAdded { get; set; }
        internal Action<T> ItemRemoved { get; set; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (ItemAdded != null) ItemAdded(item);
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            if (ItemRemoved != null) ItemRemoved(old);
            if (ItemAdded != null) ItemAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            T old = this[index];
            base.RemoveItem(index);
            if (ItemRemoved != null) ItemRemoved(old);
        }

        protected override void ClearItems()
        {
            T[] old = new T[Count];
            CopyTo(old, 0);
            base.ClearItems();
            if (ItemRemoved != null) foreach (T item in old) ItemRemoved(item);
        }
    }
}
