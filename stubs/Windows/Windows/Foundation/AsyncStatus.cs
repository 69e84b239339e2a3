// Stand-in for the phone's Windows.Foundation.AsyncStatus (Windows Runtime).
namespace Windows.Foundation
{
    public enum AsyncStatus
    {
        Started = 0,
        Completed = 1,
        Canceled = 2,
        Error = 3,
    }
}
