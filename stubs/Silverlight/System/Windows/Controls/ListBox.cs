// Stands in for the phone's System.Windows.Controls.ListBox (Silverlight): a selector with ListBoxItem containers,
// single or multiple selection (SelectedItems).
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
    public class ListBox : System.Windows.Controls.Primitives.Selector
    {
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ListBox), new PropertyMetadata(SelectionMode.Single));

        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();
        private bool syncing;

        public ListBox() { }

        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public IList SelectedItems { get { return selectedItems; } }

        public void ScrollIntoView(object item) { }

        public void SelectAll()
        {
            if (SelectionMode == SelectionMode.Single) throw new System.InvalidOperationException("Can only call SelectAll when SelectionMode is Multiple or Extended.");
            foreach (object item in Items) if (!selectedItems.Contains(item)) AddSelected(item);
        }

        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }

        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ListBoxItem container = element as ListBoxItem;
            if (container != null)
            {
                syncing = true;
                try { container.IsSelected = selectedItems.Contains(item) || Equals(SelectedItem, item); }
                finally { syncing = false; }
            }
        }

        internal void OnItemTapped(ListBoxItem container)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue) return;
            if (SelectionMode == SelectionMode.Single) SelectedItem = item;
            else container.IsSelected = !container.IsSelected;
        }

        internal void OnContainerSelectionChanged(ListBoxItem container, bool selected)
        {
            if (syncing) return;
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue) return;
            if (SelectionMode == SelectionMode.Single)
            {
                if (selected) SelectedItem = item;
                else if (Equals(SelectedItem, item)) SelectedItem = null;
                return;
            }
            if (selected && !selectedItems.Contains(item)) AddSelected(item);
            else if (!selected && selectedItems.Contains(item))
            {
                selectedItems.Remove(item);
                if (Equals(SelectedItem, item)) SelectSilently(selectedItems.Count > 0 ? selectedItems[0] : null);
                OnSelectionChanged(new SelectionChangedEventArgs(new List<object> { item }, new List<object>()) { OriginalSource = this });
            }
        }

        private void AddSelected(object item)
        {
            selectedItems.Add(item);
            SetContainerSelected(item, true);
            if (SelectedItem == null) SelectSilently(item);
            OnSelectionChanged(new SelectionChangedEventArgs(new List<object>(), new List<object> { item }) { OriginalSource = this });
        }

        private void SelectSilently(object item)
        {
            SetSelectionSilently(item);
        }

        internal override void OnSelectedItemChanged(object oldItem, object newItem)
        {
            if (syncing || SelectionMode != SelectionMode.Single) return;
            selectedItems.Clear();
            if (newItem != null) selectedItems.Add(newItem);
            if (oldItem != null) SetContainerSelected(oldItem, false);
            if (newItem != null) SetContainerSelected(newItem, true);
        }

        private void SetContainerSelected(object item, bool selected)
        {
            ListBoxItem container = ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            if (container == null) return;
            syncing = true;
            try { container.IsSelected = selected; }
            finally { syncing = false; }
        }
    }
}
