// Stand-in for the phone's Windows.Phone.Media.Capture.CaptureFailedEventArgs (Windows Runtime).
namespace Windows.Phone.Media.Capture
{
    public sealed class CaptureFailedEventArgs
    {
        internal CaptureFailedEventArgs(int hResult)
        {
            HResult = hResult;
        }

        public int HResult { get; private set; }
    }
}
