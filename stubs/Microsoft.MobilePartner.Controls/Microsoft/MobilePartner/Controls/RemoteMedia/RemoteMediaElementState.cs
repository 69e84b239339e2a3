// Replaces the partner controls' RemoteMediaElementState: the states of the RTSP player element.
namespace Microsoft.MobilePartner.Controls
{
    public enum RemoteMediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped
    }
}
