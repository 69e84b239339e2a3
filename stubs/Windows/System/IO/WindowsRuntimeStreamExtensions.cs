// Stand-in for System.IO.WindowsRuntimeStreamExtensions of the phone's .NET: Windows Runtime streams as .NET streams and back.
using Windows.Storage.Streams;

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream)
        {
            return AsStream(windowsRuntimeStream);
        }

        // The buffer size only tunes the phone's read-ahead; the .NET stream below reads directly.
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream, int bufferSize)
        {
            return AsStream(windowsRuntimeStream);
        }

        public static Stream AsStreamForWrite(this IOutputStream windowsRuntimeStream)
        {
            return AsStream(windowsRuntimeStream);
        }

        public static Stream AsStream(this IRandomAccessStream windowsRuntimeStream)
        {
            return AsStream((IInputStream)windowsRuntimeStream);
        }

        public static IInputStream AsInputStream(this Stream stream)
        {
            return new StreamRandomAccess(stream, null);
        }

        public static IOutputStream AsOutputStream(this Stream stream)
        {
            return new StreamRandomAccess(stream, null);
        }

        public static IRandomAccessStream AsRandomAccessStream(this Stream stream)
        {
            return new StreamRandomAccess(stream, null);
        }

        private static Stream AsStream(IDisposable windowsRuntimeStream)
        {
            if (windowsRuntimeStream == null)
            {
                throw new ArgumentNullException("windowsRuntimeStream");
            }
            return ((IStreamBacked)windowsRuntimeStream).Stream;
        }
    }
}
