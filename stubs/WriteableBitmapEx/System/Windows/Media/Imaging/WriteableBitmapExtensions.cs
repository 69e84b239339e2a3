// Replaces the WriteableBitmapEx library's extensions that 136 calls (Resize, Crop, ToByteArray) on the Silverlight
// stand-in's WriteableBitmap: plain pixel copies; Resize samples the nearest pixel whatever the interpolation.
using System;

namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public enum Interpolation
        {
            NearestNeighbor = 0,
            Bilinear
        }

        public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
        {
            WriteableBitmap result = new WriteableBitmap(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result.Pixels[y * width + x] = bmp.Pixels[(y * bmp.PixelHeight / height) * bmp.PixelWidth + x * bmp.PixelWidth / width];
            return result;
        }

        public static WriteableBitmap Crop(this WriteableBitmap bmp, int x, int y, int width, int height)
        {
            width = Math.Max(0, Math.Min(width, bmp.PixelWidth - x));
            height = Math.Max(0, Math.Min(height, bmp.PixelHeight - y));
            WriteableBitmap result = new WriteableBitmap(width, height);
            for (int row = 0; row < height; row++)
                Array.Copy(bmp.Pixels, (y + row) * bmp.PixelWidth + x, result.Pixels, row * width, width);
            return result;
        }

        public static byte[] ToByteArray(this WriteableBitmap bmp)
        {
            byte[] bytes = new byte[bmp.Pixels.Length * 4];
            Buffer.BlockCopy(bmp.Pixels, 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
