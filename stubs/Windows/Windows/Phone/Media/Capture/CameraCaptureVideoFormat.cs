// Stand-in for the phone's Windows.Phone.Media.Capture.CameraCaptureVideoFormat (Windows Runtime).
namespace Windows.Phone.Media.Capture
{
    public enum CameraCaptureVideoFormat
    {
        H264 = 0,
        H263 = 1,
        Mpeg4 = 2
    }
}
