// Stand-in for the phone's Windows.Phone.Media.Capture.CameraCapturePropertyRange (Windows Runtime).
namespace Windows.Phone.Media.Capture
{
    public sealed class CameraCapturePropertyRange
    {
        internal CameraCapturePropertyRange(object min, object max)
        {
            Min = min;
            Max = max;
        }

        public object Min { get; private set; }
        public object Max { get; private set; }
    }
}
