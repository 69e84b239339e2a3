// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.BufferImageSource (not served): an image from an encoded
// file in memory (JPEG or PNG), decoded once.
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;

namespace Nokia.Graphics.Imaging
{
    public sealed class BufferImageSource : ImageProviderBase
    {
        private readonly IBuffer _buffer;
        private Bitmap _decoded;

        public BufferImageSource(IBuffer buffer)
        {
            _buffer = buffer;
        }

        internal override Bitmap Render()
        {
            lock (this)
            {
                if (_decoded == null) _decoded = PixelMath.Decode(_buffer.ToArray());
                return _decoded.Clone();
            }
        }
    }
}
