// Stand-in for the phone's Windows.Networking.Proximity.MessageTransmittedHandler (Windows Runtime).
namespace Windows.Networking.Proximity
{
    public delegate void MessageTransmittedHandler(ProximityDevice sender, long messageId);
}
