// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.Bitmap (not served): pixels in memory. Whatever colour mode
// is asked for, the pixels are kept as BGRA, 4 bytes each, rows packed (pitch = width * 4).
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Nokia.Graphics.Imaging
{
    public sealed class Bitmap : IDisposable
    {
        internal readonly int Width;
        internal readonly int Height;
        internal readonly byte[] Data;

        public Bitmap(Size dimensions, ColorMode colorMode)
            : this((int)dimensions.Width, (int)dimensions.Height, colorMode, null)
        {
        }

        /// <summary>A bitmap over the buffer's pixels (BGRA rows of the given pitch).</summary>
        public Bitmap(Size dimensions, ColorMode colorMode, uint pitch, IBuffer buffer)
            : this((int)dimensions.Width, (int)dimensions.Height, colorMode, null)
        {
            byte[] source = buffer.ToArray();
            for (int y = 0; y < Height; y++)
            {
                Array.Copy(source, y * (int)pitch, Data, y * Width * 4, Math.Min(Width * 4, source.Length - y * (int)pitch));
            }
        }

        internal Bitmap(int width, int height, ColorMode colorMode = ColorMode.Bgra8888, byte[] data = null)
        {
            Width = Math.Max(0, width);
            Height = Math.Max(0, height);
            ColorMode = colorMode;
            Data = data ?? new byte[Width * Height * 4];
            Buffers = new[] { new BitmapBuffer(Data.AsBuffer(), (uint)Width * 4) };
        }

        public Size Dimensions { get { return new Size(Width, Height); } }

        public ColorMode ColorMode { get; private set; }

        public BitmapBuffer[] Buffers { get; private set; }

        /// <summary>Copies the other bitmap's pixels, stretched to this one's size.</summary>
        public void CopyDataFrom(Bitmap other)
        {
            Bitmap source = PixelMath.Stretch(other, Width, Height);
            Array.Copy(source.Data, Data, Data.Length);
        }

        internal Bitmap Clone()
        {
            return new Bitmap(Width, Height, ColorMode, (byte[])Data.Clone());
        }

        public void Dispose()
        {
        }
    }
}
