// Stand-in for the phone's Windows.Foundation.AsyncOperationCompletedHandler<TResult> (Windows Runtime).
namespace Windows.Foundation
{
    public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);
}
