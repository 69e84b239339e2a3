// Stand-in for the phone's Windows.Networking.Proximity.MessageReceivedHandler (Windows Runtime).
namespace Windows.Networking.Proximity
{
    public delegate void MessageReceivedHandler(ProximityDevice sender, ProximityMessage message);
}
