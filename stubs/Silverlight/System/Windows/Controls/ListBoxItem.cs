// Stands in for the phone's System.Windows.Controls.ListBoxItem (Silverlight): an item's container; a tap selects it.
namespace System.Windows.Controls
{
    public class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata(false, OnIsSelectedPropertyChanged));

        public ListBoxItem() { }

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        internal ListBox ParentListBox { get { return ItemsControl.ItemsControlFromItemContainer(this) as ListBox; } }

        internal override void OnTapAction()
        {
            ListBox owner = ParentListBox;
            if (owner != null && IsEnabled) owner.OnItemTapped(this);
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)d;
            ListBox owner = item.ParentListBox;
            if (owner != null) owner.OnContainerSelectionChanged(item, (bool)e.NewValue);
        }
    }
}
