// Stands in for the phone's Microsoft.Phone.Controls.Primitives.TemplatedItemsControl<T> (Microsoft.Phone.dll):
// an items control whose item containers are T, with the selected item kept in step with the items
// (the first item is selected once there is one), as Pivot and Panorama use it.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls.Primitives
{
    public class TemplatedItemsControl<T> : ItemsControl where T : FrameworkElement, new()
    {
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(TemplatedItemsControl<T>), new PropertyMetadata(-1, OnSelectedIndexChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(TemplatedItemsControl<T>), new PropertyMetadata(null, OnSelectedItemChanged));

        private bool updating;

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new T();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is T;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            object selected = SelectedItem;
            int index = selected != null ? Items.IndexOf(selected) : -1;
            if (index < 0)
            {
                Select(Items.Count > 0 ? 0 : -1);
            }
            else if (index != SelectedIndex)
            {
                SetQuietly(index, selected);
            }
        }

        // The container (a T) that shows the item at the index, or null.
        internal T ContainerAt(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return null;
            }
            return Items[index] as T ?? ItemContainerGenerator.ContainerFromIndex(index) as T;
        }

        // Called between the old item's leaving and the new item's arrival, before SelectionChanged.
        internal virtual void OnSelecting(int oldIndex, int newIndex)
        {
        }

        internal virtual void OnSelected(int oldIndex, int newIndex)
        {
        }

        // Raises the subclass's SelectionChanged: Pivot's and Panorama's events have different delegate types.
        internal virtual void RaiseSelectionChanged(SelectionChangedEventArgs e)
        {
        }

        private void Select(int index)
        {
            int oldIndex = SelectedIndex;
            object oldItem = SelectedItem;
            object newItem = index >= 0 ? Items[index] : null;
            if (oldIndex == index && Equals(oldItem, newItem))
            {
                return;
            }
            OnSelecting(oldIndex, index);
            SetQuietly(index, newItem);
            IList removed = oldItem != null ? new List<object> { oldItem } : new List<object>();
            IList added = newItem != null ? new List<object> { newItem } : new List<object>();
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(removed, added) { OriginalSource = this };
            if (IsLoaded)
            {
                RaiseSelectionChanged(args);
            }
            else
            {
                // As on the phone, a selection made while the page is built is announced once the control is loaded.
                RoutedEventHandler raise = null;
                raise = (s, e) => { Loaded -= raise; RaiseSelectionChanged(args); };
                Loaded += raise;
            }
            OnSelected(oldIndex, index);
        }

        private void SetQuietly(int index, object item)
        {
            updating = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = item;
            }
            finally
            {
                updating = false;
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TemplatedItemsControl<T> control = (TemplatedItemsControl<T>)d;
            if (control.updating)
            {
                return;
            }
            int index = (int)e.NewValue;
            control.SetQuietly((int)e.OldValue, control.SelectedItem);
            if (index < -1 || index >= control.Items.Count)
            {
                throw new System.ArgumentOutOfRangeException("value");
            }
            control.Select(index);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TemplatedItemsControl<T> control = (TemplatedItemsControl<T>)d;
            if (control.updating)
            {
                return;
            }
            int index = e.NewValue != null ? control.Items.IndexOf(e.NewValue) : -1;
            control.SetQuietly(control.SelectedIndex, e.OldValue);
            if (e.NewValue == null || index >= 0)
            {
                control.Select(index);
            }
        }
    }
}
