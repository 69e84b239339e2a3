// Stands in for the phone's Microsoft.Phone.Maps.Controls.GeoCoordinateCollection (Microsoft.Phone.Maps.dll).
using System.Collections.ObjectModel;
using System.Device.Location;

namespace Microsoft.Phone.Maps.Controls
{
    public class GeoCoordinateCollection : Collection<GeoCoordinate>
    {
    }
}
