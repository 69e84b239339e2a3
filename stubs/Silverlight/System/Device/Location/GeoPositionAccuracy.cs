// Stands in for the phone's System.Device.Location.GeoPositionAccuracy (System.Device.dll).
namespace System.Device.Location
{
    public enum GeoPositionAccuracy
    {
        Default,
        High
    }
}
