// Stand-in for the phone's Windows.Devices.Geolocation.PositionStatus (Windows Runtime).
namespace Windows.Devices.Geolocation
{
    public enum PositionStatus
    {
        Ready = 0,
        Initializing = 1,
        NoData = 2,
        Disabled = 3,
        NotInitialized = 4,
        NotAvailable = 5,
    }
}
