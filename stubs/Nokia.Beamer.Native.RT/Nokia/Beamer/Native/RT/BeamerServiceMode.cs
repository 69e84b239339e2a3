// Stand-in for the phone's native Nokia.Beamer.Native.RT.BeamerServiceMode: the screen-sharing service's modes.
namespace Nokia.Beamer.Native.RT
{
    public enum BeamerServiceMode
    {
        NONE,
        Idle,
        Beaming,
        BEAMER_SERVICE_MODE_REMOTE,
        BEAMER_SERVICE_MODE_LOCAL,
        BEAMER_SERVICE_MODE_STOP,
        RecentImage,
        Live
    }
}
