// Stands in for the phone's System.Windows.Media.Imaging.Extensions (Microsoft.Phone.dll): SaveJpeg writes a
// WriteableBitmap's pixels as a real JPEG file, resampled to the size asked for; the text rendered into the bitmap
// is recorded with the file's name for the host to print (isostore:/... for a file of the isolated store).
using System;
using System.IO;
using StbImageWriteSharp;

namespace System.Windows.Media.Imaging
{
    public static class Extensions
    {
        /// <summary>Encodes the bitmap as a JPEG of targetWidth x targetHeight (nearest pixel) at quality 0-100;
        /// orientation is not used, as on the phone.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap == null) throw new ArgumentNullException("bitmap");
            if (targetStream == null) throw new ArgumentNullException("targetStream");
            if (targetWidth <= 0 || targetHeight <= 0) throw new ArgumentOutOfRangeException("targetWidth");
            if (quality < 0 || quality > 100) throw new ArgumentOutOfRangeException("quality");
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            if (width == 0 || height == 0) throw new InvalidOperationException("The bitmap has no pixels.");
            int[] pixels = bitmap.Pixels;
            byte[] rgb = new byte[targetWidth * targetHeight * 3];
            for (int y = 0; y < targetHeight; y++)
            {
                int sourceRow = (int)((long)y * height / targetHeight) * width;
                for (int x = 0; x < targetWidth; x++)
                {
                    int argb = pixels[sourceRow + (int)((long)x * width / targetWidth)];
                    int a = (argb >> 24) & 0xFF;
                    int i = (y * targetWidth + x) * 3;
                    // The pixels are premultiplied by their alpha; JPEG keeps the plain colour.
                    rgb[i] = Unpremultiply((argb >> 16) & 0xFF, a);
                    rgb[i + 1] = Unpremultiply((argb >> 8) & 0xFF, a);
                    rgb[i + 2] = Unpremultiply(argb & 0xFF, a);
                }
            }
            new ImageWriter().WriteJpg(rgb, targetWidth, targetHeight, ColorComponents.RedGreenBlue, targetStream, Math.Max(1, quality));
            FileStream file = targetStream as FileStream;
            if (bitmap.RenderedText != null && file != null) bitmap.ReportText(file.Name);
        }

        private static byte Unpremultiply(int channel, int alpha)
        {
            return alpha == 0 ? (byte)0 : (byte)Math.Min(255, channel * 255 / alpha);
        }
    }
}
