// Stand-in for the phone's Windows.Foundation.IAsyncOperation<TResult> (Windows Runtime).
namespace Windows.Foundation
{
    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
        AsyncOperationCompletedHandler<TResult> Completed { get; set; }
        TResult GetResults();
    }
}
