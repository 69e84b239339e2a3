// Stand-in for System.WindowsRuntimeSystemExtensions of the phone's .NET: Windows Runtime async objects as Tasks, so that `await op` works.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source)
        {
            return AsTask(source, CancellationToken.None);
        }

        public static Task AsTask(this IAsyncAction source, CancellationToken cancellationToken)
        {
            TaskAsyncAction own = source as TaskAsyncAction;
            if (own != null && !cancellationToken.CanBeCanceled)
            {
                return own.Task;
            }
            TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
            RegisterCancel(source, cancellationToken);
            source.Completed = (info, status) => Finish(completion, info, status, () => { info.GetResults(); return true; });
            return completion.Task;
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return AsTask(source, CancellationToken.None);
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            TaskAsyncOperation<TResult> own = source as TaskAsyncOperation<TResult>;
            if (own != null && !cancellationToken.CanBeCanceled)
            {
                return own.Task;
            }
            TaskCompletionSource<TResult> completion = new TaskCompletionSource<TResult>();
            RegisterCancel(source, cancellationToken);
            source.Completed = (info, status) => Finish(completion, info, status, info.GetResults);
            return completion.Task;
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            return AsTask(source, CancellationToken.None);
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken)
        {
            TaskAsyncOperationWithProgress<TResult, TProgress> own = source as TaskAsyncOperationWithProgress<TResult, TProgress>;
            if (own != null && !cancellationToken.CanBeCanceled)
            {
                return own.Task;
            }
            TaskCompletionSource<TResult> completion = new TaskCompletionSource<TResult>();
            RegisterCancel(source, cancellationToken);
            source.Completed = (info, status) => Finish(completion, info, status, info.GetResults);
            return completion.Task;
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            return AsTask(source).GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return AsTask(source).GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            return AsTask(source).GetAwaiter();
        }

        public static IAsyncAction AsAsyncAction(this Task source)
        {
            return new TaskAsyncAction(source);
        }

        public static IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source)
        {
            return new TaskAsyncOperation<TResult>(source);
        }

        private static void RegisterCancel(IAsyncInfo source, CancellationToken cancellationToken)
        {
            if (cancellationToken.CanBeCanceled)
            {
                cancellationToken.Register(source.Cancel);
            }
        }

        private static void Finish<TResult>(TaskCompletionSource<TResult> completion, IAsyncInfo info, AsyncStatus status, Func<TResult> results)
        {
            switch (status)
            {
                case AsyncStatus.Canceled:
                    completion.TrySetCanceled();
                    break;
                case AsyncStatus.Error:
                    completion.TrySetException(info.ErrorCode ?? new InvalidOperationException("The operation failed."));
                    break;
                default:
                    try
                    {
                        completion.TrySetResult(results());
                    }
                    catch (Exception e)
                    {
                        completion.TrySetException(e);
                    }
                    break;
            }
        }
    }
}
