// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.BitmapRenderer (not served): renders the source into the
// bitmap, stretched to its size.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class BitmapRenderer : IDisposable
    {
        public BitmapRenderer()
        {
        }

        public BitmapRenderer(IImageProvider source, Bitmap bitmap)
        {
            Source = source;
            Bitmap = bitmap;
        }

        public IImageProvider Source { get; set; }

        public Bitmap Bitmap { get; set; }

        /// <summary>The size to render at; the bitmap's own size is what is filled.</summary>
        public Size Size { get; set; }

        public IAsyncOperation<Bitmap> RenderAsync()
        {
            Bitmap.CopyDataFrom(ImageProviderBase.RenderOf(Source));
            return Task.FromResult(Bitmap).AsAsyncOperation();
        }

        public void Dispose()
        {
        }
    }
}
