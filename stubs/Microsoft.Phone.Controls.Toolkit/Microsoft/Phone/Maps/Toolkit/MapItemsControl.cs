// Replaces the phone toolkit's Microsoft.Phone.Maps.Toolkit.MapItemsControl: the items shown on a map through the
// ItemTemplate; Items holds them unless ItemsSource is set.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Phone.Maps.Toolkit
{
    public class MapItemsControl : DependencyObject
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(MapItemsControl), null);
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(MapItemsControl), null);

        private readonly ObservableCollection<object> items = new ObservableCollection<object>();

        public ObservableCollection<object> Items { get { return items; } }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
    }
}
