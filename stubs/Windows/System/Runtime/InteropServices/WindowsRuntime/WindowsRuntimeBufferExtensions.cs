// Stand-in for System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions of the phone's .NET: Windows Runtime buffers over .NET arrays.
using System.IO;
using Windows.Storage.Streams;
using WinBuffer = Windows.Storage.Streams.Buffer;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return new WinBuffer(source, 0, source.Length, source.Length);
        }

        public static IBuffer AsBuffer(this byte[] source, int offset, int length)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (offset < 0 || length < 0 || offset + length > source.Length)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            return new WinBuffer(source, offset, length, length);
        }

        public static byte[] ToArray(this IBuffer source)
        {
            WinBuffer buffer = Own(source);
            byte[] result = new byte[buffer.Length];
            Array.Copy(buffer.Data, buffer.Offset, result, 0, result.Length);
            return result;
        }

        public static void CopyTo(this IBuffer source, IBuffer destination)
        {
            WinBuffer from = Own(source);
            WinBuffer to = Own(destination);
            if (from.Length > to.Capacity)
            {
                throw new ArgumentException("The destination buffer is too small.");
            }
            Array.Copy(from.Data, from.Offset, to.Data, to.Offset, from.Length);
            if (to.Length < from.Length)
            {
                to.Length = from.Length;
            }
        }

        public static Stream AsStream(this IBuffer source)
        {
            WinBuffer buffer = Own(source);
            return new MemoryStream(buffer.Data, buffer.Offset, (int)buffer.Capacity, true);
        }

        private static WinBuffer Own(IBuffer source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return (WinBuffer)source;
        }
    }
}
