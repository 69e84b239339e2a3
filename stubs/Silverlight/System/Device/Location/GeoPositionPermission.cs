// Stands in for the phone's System.Device.Location.GeoPositionPermission (System.Device.dll).
namespace System.Device.Location
{
    public enum GeoPositionPermission
    {
        Unknown,
        Granted,
        Denied
    }
}
