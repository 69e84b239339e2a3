// Stand-in for the phone's Windows.Devices.Geolocation.PositionChangedEventArgs (Windows Runtime).
namespace Windows.Devices.Geolocation
{
    public sealed class PositionChangedEventArgs
    {
        internal PositionChangedEventArgs(Geoposition position)
        {
            Position = position;
        }

        public Geoposition Position { get; private set; }
    }
}
