// Stand-in for the phone's Windows.Devices.Sensors.SimpleOrientationSensorOrientationChangedEventArgs (Windows Runtime).
namespace Windows.Devices.Sensors
{
    public sealed class SimpleOrientationSensorOrientationChangedEventArgs
    {
        public SimpleOrientation Orientation { get; internal set; }
        public global::System.DateTimeOffset Timestamp { get; internal set; }
    }
}
