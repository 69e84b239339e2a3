// Stand-in for the phone's Windows.Phone.Media.Capture.CameraCaptureAudioFormat (Windows Runtime).
namespace Windows.Phone.Media.Capture
{
    public enum CameraCaptureAudioFormat
    {
        AAC = 0,
        Amr = 1,
        Wma = 2
    }
}
