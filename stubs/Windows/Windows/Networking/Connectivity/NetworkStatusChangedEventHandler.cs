// Stand-in for the phone's Windows.Networking.Connectivity.NetworkStatusChangedEventHandler (Windows Runtime).
namespace Windows.Networking.Connectivity
{
    public delegate void NetworkStatusChangedEventHandler(object sender);
}
