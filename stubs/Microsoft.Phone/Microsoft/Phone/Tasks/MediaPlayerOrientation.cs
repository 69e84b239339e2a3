// Stands in for the phone's Microsoft.Phone.Tasks.MediaPlayerOrientation (Microsoft.Phone.dll).
namespace Microsoft.Phone.Tasks
{
    public enum MediaPlayerOrientation
    {
        Landscape = 0,
        Portrait = 1
    }
}
