// Stands in for the phone's System.Windows.Controls.ItemCollection (Silverlight): an ItemsControl's items, its own
// or, with ItemsSource set, a read-only view of the source that follows its collection-changed notices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Windows.Controls
{
    public sealed class ItemCollection : PresentationFrameworkCollection<object>, INotifyCollectionChanged
    {
        private IEnumerable source;

        internal ItemCollection() { }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal bool UsesSource { get { return source != null; } }

        internal void SetSource(IEnumerable newSource)
        {
            INotifyCollectionChanged old = source as INotifyCollectionChanged;
            if (old != null) old.CollectionChanged -= OnSourceCollectionChanged;
            source = newSource;
            INotifyCollectionChanged n = source as INotifyCollectionChanged;
            if (n != null) n.CollectionChanged += OnSourceCollectionChanged;
            Reload();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { Reload(); }

        private void Reload()
        {
            Items.Clear();
            if (source != null) foreach (object item in source) Items.Add(item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void CheckWritable()
        {
            if (source != null) throw new InvalidOperationException("Operation not supported on read-only collection.");
        }

        protected override void InsertItem(int index, object item)
        {
            CheckWritable();
            base.InsertItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void SetItem(int index, object item)
        {
            CheckWritable();
            object old = this[index];
            base.SetItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old, index));
        }

        protected override void RemoveItem(int index)
        {
            CheckWritable();
            object old = this[index];
            base.RemoveItem(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, index));
        }

        protected override void ClearItems()
        {
            CheckWritable();
            base.ClearItems();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null) handler(this, e);
        }
    }
}
