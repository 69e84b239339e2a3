// Stand-in for the phone's Windows.Devices.Geolocation.Geoposition (Windows Runtime).
namespace Windows.Devices.Geolocation
{
    public sealed class Geoposition
    {
        internal Geoposition(Geocoordinate coordinate)
        {
            Coordinate = coordinate;
        }

        public Geocoordinate Coordinate { get; private set; }
    }
}
