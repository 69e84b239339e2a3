using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Drive.Common.Utils;

namespace Drive.Utils
{
    /// <summary>
    /// Bitmaps as PNG bytes (the map engine takes icons so).
    /// </summary>
    public static class BitmapHelper
    {
        public static byte[] GetPngPixels(WriteableBitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                new LowMemoryPngEncoder().Encode(bitmap, stream, new Size(bitmap.PixelWidth, bitmap.PixelHeight));
                return stream.ToArray();
            }
        }
    }
}
