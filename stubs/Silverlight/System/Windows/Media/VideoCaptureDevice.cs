// Stands in for the phone's System.Windows.Media.VideoCaptureDevice (Silverlight).
namespace System.Windows.Media
{
    public sealed class VideoCaptureDevice : CaptureDevice
    {
        internal VideoCaptureDevice() { }
    }
}
