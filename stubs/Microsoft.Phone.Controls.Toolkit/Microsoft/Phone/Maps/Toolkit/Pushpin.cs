// Replaces the phone toolkit's Microsoft.Phone.Maps.Toolkit.Pushpin: a pin placed at a coordinate on a map, holding
// content (nothing is drawn).
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Maps.Toolkit
{
    public class Pushpin : ContentControl
    {
        public static readonly DependencyProperty GeoCoordinateProperty =
            DependencyProperty.Register("GeoCoordinate", typeof(GeoCoordinate), typeof(Pushpin), null);

        public GeoCoordinate GeoCoordinate
        {
            get { return (GeoCoordinate)GetValue(GeoCoordinateProperty); }
            set { SetValue(GeoCoordinateProperty, value); }
        }
    }
}
