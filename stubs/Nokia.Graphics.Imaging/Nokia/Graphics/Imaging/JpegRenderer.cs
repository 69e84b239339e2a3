// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.JpegRenderer (not served): renders the source at its own
// size into a JPEG file in memory.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Nokia.Graphics.Imaging
{
    public sealed class JpegRenderer : IDisposable
    {
        private readonly IImageProvider _source;

        public JpegRenderer(IImageProvider source)
        {
            _source = source;
            Quality = 0.9;
        }

        public OutputOption OutputOption { get; set; }

        public double Quality { get; set; }

        public IAsyncOperation<IBuffer> RenderAsync()
        {
            byte[] jpeg = PixelMath.EncodeJpeg(ImageProviderBase.RenderOf(_source), (int)Math.Round(Quality * 100));
            return Task.FromResult(jpeg.AsBuffer()).AsAsyncOperation();
        }

        public void Dispose()
        {
        }
    }
}
