// Replaces the Nokia Imaging SDK's Nokia.InteropServices.WindowsRuntime extensions (not served): a writeable bitmap's
// pixels as an imaging bitmap.
using System;
using System.Windows.Media.Imaging;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.InteropServices.WindowsRuntime
{
    public static class WriteableBitmapExtensions
    {
        public static Bitmap AsBitmap(this WriteableBitmap bitmap)
        {
            var result = new Bitmap(new Size(bitmap.PixelWidth, bitmap.PixelHeight), ColorMode.Bgra8888);
            Buffer.BlockCopy(bitmap.Pixels, 0, result.Data, 0, result.Data.Length);
            return result;
        }
    }
}
