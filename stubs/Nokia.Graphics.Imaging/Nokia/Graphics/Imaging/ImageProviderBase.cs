// Replaces the Nokia Imaging SDK's image providers' common part (not served): a provider renders its image, at its own
// size, into a new bitmap when asked. Every source and effect of this replacement is one.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public abstract class ImageProviderBase : IImageProvider, IDisposable
    {
        /// <summary>A new bitmap holding the image at its own size.</summary>
        internal abstract Bitmap Render();

        internal virtual Size ImageSize { get { return Render().Dimensions; } }

        internal static Bitmap RenderOf(IImageProvider provider)
        {
            ImageProviderBase own = provider as ImageProviderBase;
            if (own == null) throw new ArgumentException("Not an image provider of this library.", "provider");
            return own.Render();
        }

        internal static Bitmap RenderOf(IImageProvider provider, int width, int height)
        {
            return PixelMath.Stretch(RenderOf(provider), width, height);
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return Task.FromResult(new ImageProviderInfo(ImageSize)).AsAsyncOperation();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            bitmap.CopyDataFrom(Render());
            return Task.FromResult(bitmap).AsAsyncOperation();
        }

        public IAsyncAction PreloadAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public virtual void Dispose()
        {
        }
    }
}
