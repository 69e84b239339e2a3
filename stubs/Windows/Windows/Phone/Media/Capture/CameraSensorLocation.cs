// Stand-in for the phone's Windows.Phone.Media.Capture.CameraSensorLocation (Windows Runtime).
namespace Windows.Phone.Media.Capture
{
    public enum CameraSensorLocation
    {
        Back = 0,
        Front = 1
    }
}
