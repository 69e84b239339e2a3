/*
 * Disposes an object through an extension call, skipping the call when the reference is null.
 */
using System;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    static class DisposableExtensions
    {
        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
