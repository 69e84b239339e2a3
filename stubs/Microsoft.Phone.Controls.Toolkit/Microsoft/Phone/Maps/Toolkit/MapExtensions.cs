// Replaces the phone toolkit's Microsoft.Phone.Maps.Toolkit.MapExtensions: the children (pushpins, item lists) that
// the toolkit adds to a map.
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Phone.Maps.Toolkit
{
    public static class MapExtensions
    {
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.RegisterAttached("Children", typeof(ObservableCollection<DependencyObject>), typeof(MapExtensions), null);

        public static ObservableCollection<DependencyObject> GetChildren(this DependencyObject map)
        {
            ObservableCollection<DependencyObject> children = (ObservableCollection<DependencyObject>)map.GetValue(ChildrenProperty);
            if (children == null)
            {
                children = new ObservableCollection<DependencyObject>();
                map.SetValue(ChildrenProperty, children);
            }
            return children;
        }
    }
}
