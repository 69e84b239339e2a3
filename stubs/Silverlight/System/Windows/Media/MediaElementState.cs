// Stands in for the phone's System.Windows.Media.MediaElementState (Silverlight).
namespace System.Windows.Media
{
    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Individualizing,
        AcquiringLicense
    }
}
