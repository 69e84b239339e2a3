// Part of the stand-in for the phone's System.Windows.Data.CollectionViewSource: the view it hands out, over the
// source's items filtered by Filter and ordered by SortDescriptions, with a current item; it follows the source's
// collection-changed notices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    internal sealed class ListCollectionView : ICollectionView
    {
        private readonly IEnumerable source;
        private readonly List<object> items = new List<object>();
        private readonly SortDescriptionCollection sortDescriptions = new SortDescriptionCollection();
        private readonly ObservableCollection<GroupDescription> groupDescriptions = new ObservableCollection<GroupDescription>();
        private Predicate<object> filter;
        private int currentPosition = -1;
        private int deferLevel;

        internal ListCollectionView(IEnumerable source)
        {
            this.source = source ?? new object[0];
            INotifyCollectionChanged n = this.source as INotifyCollectionChanged;
            if (n != null) n.CollectionChanged += (s, e) => Refresh();
            sortDescriptions.CollectionChanged += (s, e) => Refresh();
            Culture = CultureInfo.CurrentCulture;
            Rebuild();
            if (items.Count > 0) currentPosition = 0;
        }

        public bool CanFilter { get { return true; } }
        public bool CanGroup { get { return false; } }
        public bool CanSort { get { return true; } }
        public CultureInfo Culture { get; set; }
        public object CurrentItem { get { return currentPosition >= 0 && currentPosition < items.Count ? items[currentPosition] : null; } }
        public int CurrentPosition { get { return currentPosition; } }
        public ObservableCollection<GroupDescription> GroupDescriptions { get { return groupDescriptions; } }
        public ReadOnlyObservableCollection<object> Groups { get { return null; } }
        public bool IsCurrentAfterLast { get { return currentPosition >= items.Count; } }
        public bool IsCurrentBeforeFirst { get { return currentPosition < 0; } }
        public bool IsEmpty { get { return items.Count == 0; } }
        public SortDescriptionCollection SortDescriptions { get { return sortDescriptions; } }
        public IEnumerable SourceCollection { get { return source; } }

        public Predicate<object> Filter
        {
            get { return filter; }
            set { filter = value; Refresh(); }
        }

        public event EventHandler CurrentChanged;
        public event CurrentChangingEventHandler CurrentChanging;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object item) { return items.Contains(item); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        public IDisposable DeferRefresh()
        {
            deferLevel++;
            return new Deferral(this);
        }

        public void Refresh()
        {
            if (deferLevel > 0) return;
            object current = CurrentItem;
            Rebuild();
            int index = current != null ? items.IndexOf(current) : -1;
            currentPosition = index >= 0 ? index : Math.Min(currentPosition, items.Count);
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null) handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Rebuild()
        {
            items.Clear();
            foreach (object item in source) if (filter == null || filter(item)) items.Add(item);
            if (sortDescriptions.Count == 0) return;
            List<object> ordered = new List<object>(items);
            List<int> positions = new List<int>();
            for (int i = 0; i < ordered.Count; i++) positions.Add(i);
            positions.Sort((a, b) =>
            {
                foreach (SortDescription sort in sortDescriptions)
                {
                    int c = Comparer.Default.Compare(Read(ordered[a], sort.PropertyName), Read(ordered[b], sort.PropertyName));
                    if (c != 0) return sort.Direction == ListSortDirection.Ascending ? c : -c;
                }
                return a.CompareTo(b);
            });
            items.Clear();
            foreach (int p in positions) items.Add(ordered[p]);
        }

        private static object Read(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path)) return item;
            PropertyInfo p = item.GetType().GetProperty(path);
            return p != null ? p.GetValue(item, null) : null;
        }

        public bool MoveCurrentTo(object item)
        {
            if (Equals(CurrentItem, item) && (item != null || currentPosition >= 0)) return item != null;
            int index = item == null ? -1 : items.IndexOf(item);
            return MoveCurrentToPosition(index) && index >= 0;
        }

        public bool MoveCurrentToFirst() { return MoveCurrentToPosition(0); }
        public bool MoveCurrentToLast() { return MoveCurrentToPosition(items.Count - 1); }
        public bool MoveCurrentToNext() { return currentPosition < items.Count && MoveCurrentToPosition(currentPosition + 1); }
        public bool MoveCurrentToPrevious() { return currentPosition >= 0 && MoveCurrentToPosition(currentPosition - 1); }

        public bool MoveCurrentToPosition(int position)
        {
            if (position < -1 || position > items.Count) throw new ArgumentOutOfRangeException("position");
            if (position == currentPosition) return position >= 0 && position < items.Count;
            CurrentChangingEventArgs e = new CurrentChangingEventArgs(true);
            CurrentChangingEventHandler changing = CurrentChanging;
            if (changing != null) changing(this, e);
            if (e.Cancel) return false;
            currentPosition = position;
            EventHandler changed = CurrentChanged;
            if (changed != null) changed(this, EventArgs.Empty);
            return position >= 0 && position < items.Count;
        }

        private sealed class Deferral : IDisposable
        {
            private ListCollectionView view;

            public Deferral(ListCollectionView view) { this.view = view; }

            public void Dispose()
            {
                if (view == null) return;
                view.deferLevel--;
                view.Refresh();
                view = null;
            }
        }
    }
}
