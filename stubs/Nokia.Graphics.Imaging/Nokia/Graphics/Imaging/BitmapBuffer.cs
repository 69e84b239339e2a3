// Replaces the Nokia Imaging SDK's bitmap buffer (not served): one plane of a bitmap's pixels and its row length.
using Windows.Storage.Streams;

namespace Nokia.Graphics.Imaging
{
    public sealed class BitmapBuffer
    {
        internal BitmapBuffer(IBuffer buffer, uint pitch)
        {
            Buffer = buffer;
            Pitch = pitch;
        }

        public IBuffer Buffer { get; private set; }

        public uint Pitch { get; private set; }
    }
}
