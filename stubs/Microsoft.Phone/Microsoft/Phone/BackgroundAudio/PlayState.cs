// Stands in for the phone's Microsoft.Phone.BackgroundAudio.PlayState (Microsoft.Phone.dll); the parts
// name this namespace only in a using.
namespace Microsoft.Phone.BackgroundAudio
{
    public enum PlayState
    {
        Unknown = 0,
        Stopped = 1,
        Paused = 2,
        Playing = 3
    }
}
