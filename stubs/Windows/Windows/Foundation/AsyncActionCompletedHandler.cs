// Stand-in for the phone's Windows.Foundation.AsyncActionCompletedHandler (Windows Runtime).
namespace Windows.Foundation
{
    public delegate void AsyncActionCompletedHandler(IAsyncAction asyncInfo, AsyncStatus asyncStatus);
}
