// Stand-in for the phone's Windows.ApplicationModel.SuspendingEventArgs (Windows Runtime).
namespace Windows.ApplicationModel
{
    public sealed class SuspendingEventArgs
    {
    }
}
