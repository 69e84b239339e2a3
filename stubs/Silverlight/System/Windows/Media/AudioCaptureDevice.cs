// Stands in for the phone's System.Windows.Media.AudioCaptureDevice (Silverlight).
namespace System.Windows.Media
{
    public sealed class AudioCaptureDevice : CaptureDevice
    {
        internal AudioCaptureDevice() { }
    }
}
