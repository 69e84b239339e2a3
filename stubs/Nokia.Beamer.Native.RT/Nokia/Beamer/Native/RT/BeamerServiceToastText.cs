// Stand-in for the phone's native Nokia.Beamer.Native.RT.BeamerServiceToastText: the texts of the service's toasts.
namespace Nokia.Beamer.Native.RT
{
    public enum BeamerServiceToastText
    {
        APPNAME,
        SESSIONSTARTED,
        SESSIONSTOPPED,
        SESSIONCHANGED,
        PAYLOAD
    }
}
