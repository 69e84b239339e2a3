// Stand-in for System.IO.WindowsRuntimeStorageExtensions of the phone's .NET: Windows Runtime files as .NET streams.
using System.Threading.Tasks;
using Windows.Storage;

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this IStorageFile windowsRuntimeFile)
        {
            return Task.Run(() => (Stream)new FileStream(windowsRuntimeFile.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        // As on the phone, the file is opened at its start and not truncated.
        public static Task<Stream> OpenStreamForWriteAsync(this IStorageFile windowsRuntimeFile)
        {
            return Task.Run(() => (Stream)new FileStream(windowsRuntimeFile.Path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read));
        }
    }
}
