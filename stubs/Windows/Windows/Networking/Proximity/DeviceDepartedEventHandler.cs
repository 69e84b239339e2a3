// Stand-in for the phone's Windows.Networking.Proximity.DeviceDepartedEventHandler (Windows Runtime).
namespace Windows.Networking.Proximity
{
    public delegate void DeviceDepartedEventHandler(ProximityDevice sender);
}
