/*
 * Contract for moving work between a main thread and background threads. It offers void Action
 * forms and awaitable AsyncAction forms, plus a check for whether the caller is already on the
 * main thread.
 */
using System;
using System.Threading.Tasks;

namespace Ixnotia.Locker.Api.Threading
{
    public interface IThreadDispatcher
    {
        int MainThreadId { get; set; }

        void DispatchToMainThread(Action action);
        
        Task DispatchToMainThreadAsync(AsyncAction awaitableAction);
        
        void DispatchToBackgroundThread(Action action);
        
        Task DispatchToBackgroundThreadAsync(AsyncAction awaitableAction);
        
        bool IsOnMainThread();
    }
}
