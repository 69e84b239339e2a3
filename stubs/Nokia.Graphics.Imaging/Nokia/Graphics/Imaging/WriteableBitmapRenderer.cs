// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.WriteableBitmapRenderer (not served): renders the source
// into the writeable bitmap's pixels, stretched to its size.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class WriteableBitmapRenderer : IDisposable
    {
        private readonly IImageProvider _source;
        private readonly WriteableBitmap _bitmap;

        public WriteableBitmapRenderer(IImageProvider source, WriteableBitmap bitmap)
        {
            _source = source;
            _bitmap = bitmap;
        }

        public IAsyncOperation<WriteableBitmap> RenderAsync()
        {
            Bitmap image = ImageProviderBase.RenderOf(_source, _bitmap.PixelWidth, _bitmap.PixelHeight);
            Buffer.BlockCopy(image.Data, 0, _bitmap.Pixels, 0, image.Data.Length);
            return Task.FromResult(_bitmap).AsAsyncOperation();
        }

        public void Dispose()
        {
        }
    }
}
