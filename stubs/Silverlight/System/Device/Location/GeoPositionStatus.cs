// Stands in for the phone's System.Device.Location.GeoPositionStatus (System.Device.dll).
namespace System.Device.Location
{
    public enum GeoPositionStatus
    {
        Ready,
        Initializing,
        NoData,
        Disabled
    }
}
