// Stand-in for the phone's Windows.UI.Xaml.Media.Imaging.RenderTargetBitmap (Windows Runtime XAML): takes
// the element's size; nothing is rendered here, so its BGRA pixels stay blank (all zero).
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class RenderTargetBitmap : ImageSource
    {
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }

        public IAsyncAction RenderAsync(UIElement element)
        {
            FrameworkElement framework = element as FrameworkElement;
            PixelWidth = framework == null ? 0 : (int)framework.ActualWidth;
            PixelHeight = framework == null ? 0 : (int)framework.ActualHeight;
            return global::System.WindowsRuntimeSystemExtensions.AsAsyncAction(Task.CompletedTask);
        }

        public IAsyncOperation<IBuffer> GetPixelsAsync()
        {
            Buffer pixels = new Buffer((uint)(PixelWidth * PixelHeight * 4));
            pixels.Length = pixels.Capacity;
            return global::System.WindowsRuntimeSystemExtensions.AsAsyncOperation(Task.FromResult<IBuffer>(pixels));
        }
    }
}
