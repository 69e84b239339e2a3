// Stands in for the phone's System.Windows.Controls.Primitives.Selector (Silverlight): SelectedIndex and SelectedItem
// kept in step over the items, with SelectionChanged.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(null, OnSelectedItemPropertyChanged));
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(Selector), new PropertyMetadata(string.Empty));

        private bool updating;

        internal Selector() { }

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public string SelectedValuePath { get { return (string)GetValue(SelectedValuePathProperty); } set { SetValue(SelectedValuePathProperty, value); } }

        public object SelectedValue
        {
            get
            {
                object item = SelectedItem;
                if (item == null || string.IsNullOrEmpty(SelectedValuePath)) return item;
                System.Reflection.PropertyInfo p = item.GetType().GetProperty(SelectedValuePath);
                return p != null ? p.GetValue(item, null) : null;
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            object selected = SelectedItem;
            if (selected == null) return;
            int index = Items.IndexOf(selected);
            if (index < 0) Select(-1, null);
            else if (index != SelectedIndex) { updating = true; try { SelectedIndex = index; } finally { updating = false; } }
        }

        internal void Select(int index, object item)
        {
            object oldItem = SelectedItem;
            if (updating) return;
            updating = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = item;
            }
            finally { updating = false; }
            if (Equals(oldItem, item)) return;
            OnSelectedItemChanged(oldItem, item);
            IList removed = oldItem != null ? new List<object> { oldItem } : new List<object>();
            IList added = item != null ? new List<object> { item } : new List<object>();
            OnSelectionChanged(new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        /// <summary>Sets SelectedIndex and SelectedItem without raising SelectionChanged.</summary>
        internal void SetSelectionSilently(object item)
        {
            updating = true;
            try
            {
                SelectedIndex = item != null ? Items.IndexOf(item) : -1;
                SelectedItem = item;
            }
            finally { updating = false; }
        }

        internal virtual void OnSelectedItemChanged(object oldItem, object newItem) { }

        internal void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChangedEventHandler handler = SelectionChanged;
            if (handler != null) handler(this, e);
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = (Selector)d;
            if (selector.updating) return;
            int index = (int)e.NewValue;
            if (index < -1 || index >= selector.Items.Count)
            {
                selector.updating = true;
                try { selector.SelectedIndex = (int)e.OldValue; } finally { selector.updating = false; }
                throw new System.ArgumentOutOfRangeException("value");
            }
            selector.Select(index, index >= 0 ? selector.Items[index] : null);
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = (Selector)d;
            if (selector.updating) return;
            int index = e.NewValue != null ? selector.Items.IndexOf(e.NewValue) : -1;
            if (e.NewValue != null && index < 0)
            {
                selector.updating = true;
                try { selector.SelectedItem = e.OldValue; } finally { selector.updating = false; }
                return;
            }
            selector.updating = true;
            try { selector.SelectedItem = e.OldValue; } finally { selector.updating = false; }
            selector.Select(index, e.NewValue);
        }
    }
}
