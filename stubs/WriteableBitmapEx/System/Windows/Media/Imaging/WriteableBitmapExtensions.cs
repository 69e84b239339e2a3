// Replaces WriteableBitmapEx's WriteableBitmapExtensions: a new bitmap cropped from a rectangle, or resized (each pixel
// taken from its nearest source pixel).
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public enum Interpolation
        {
            NearestNeighbor,
            Bilinear,
        }

        public static WriteableBitmap Crop(this WriteableBitmap bmp, int x, int y, int width, int height)
        {
            x = Math.Max(0, x);
            y = Math.Max(0, y);
            width = Math.Max(0, Math.Min(width, bmp.PixelWidth - x));
            height = Math.Max(0, Math.Min(height, bmp.PixelHeight - y));
            var result = new WriteableBitmap(width, height);
            for (int row = 0; row < height; row++)
            {
                Array.Copy(bmp.Pixels, (y + row) * bmp.PixelWidth + x, result.Pixels, row * width, width);
            }
            return result;
        }

        public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
        {
            var result = new WriteableBitmap(width, height);
            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    result.Pixels[row * width + column] = bmp.Pixels[row * bmp.PixelHeight / height * bmp.PixelWidth + column * bmp.PixelWidth / width];
                }
            }
            return result;
        }
    }
}
