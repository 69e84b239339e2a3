// Stand-in for the phone's Windows.Storage.Streams.IOutputStream (Windows Runtime).
using System;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public interface IOutputStream : IDisposable
    {
        IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer);
        IAsyncOperation<bool> FlushAsync();
    }
}
