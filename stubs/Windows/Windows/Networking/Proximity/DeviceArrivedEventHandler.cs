// Stand-in for the phone's Windows.Networking.Proximity.DeviceArrivedEventHandler (Windows Runtime).
namespace Windows.Networking.Proximity
{
    public delegate void DeviceArrivedEventHandler(ProximityDevice sender);
}
