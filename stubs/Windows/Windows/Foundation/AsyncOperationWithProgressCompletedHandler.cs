// Stand-in for the phone's Windows.Foundation.AsyncOperationWithProgressCompletedHandler<TResult, TProgress> (Windows Runtime).
namespace Windows.Foundation
{
    public delegate void AsyncOperationWithProgressCompletedHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, AsyncStatus asyncStatus);
}
