// Stands in for the phone's Microsoft.Phone.Controls.Pivot (Microsoft.Phone.dll): its pages are its items;
// changing the selection unloads the old page and loads the new one, with the events the phone raises.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public class Pivot : TemplatedItemsControl<PivotItem>
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Pivot), new PropertyMetadata(null));

        public event SelectionChangedEventHandler SelectionChanged;

        public event EventHandler<PivotItemEventArgs> UnloadingPivotItem;

        public event EventHandler<PivotItemEventArgs> LoadingPivotItem;

        public event EventHandler<PivotItemEventArgs> UnloadedPivotItem;

        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        internal override void OnSelecting(int oldIndex, int newIndex)
        {
            Raise(UnloadingPivotItem, ContainerAt(oldIndex));
            Raise(LoadingPivotItem, ContainerAt(newIndex));
        }

        internal override void OnSelected(int oldIndex, int newIndex)
        {
            Raise(UnloadedPivotItem, ContainerAt(oldIndex));
            Raise(LoadedPivotItem, ContainerAt(newIndex));
        }

        internal override void RaiseSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChangedEventHandler handler = SelectionChanged;
            if (handler != null) handler(this, e);
        }

        private void Raise(EventHandler<PivotItemEventArgs> handler, PivotItem item)
        {
            if (handler != null && item != null)
            {
                handler(this, new PivotItemEventArgs(item));
            }
        }
    }
}
