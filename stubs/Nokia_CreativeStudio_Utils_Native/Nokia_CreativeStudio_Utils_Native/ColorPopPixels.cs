// Stands in for the photo editor's native component: what its colour pop effects share. A mask holds a byte a
// pixel, 1 where the picture is shown grey; a colour map holds a byte a pixel, the index of its dominant colour.
using System;

namespace Nokia_CreativeStudio_Utils_Native
{
    internal static class ColorPopPixels
    {
        /// <summary>The source with the pixels grey where the mask (of the given width, stretched to the image) is 1.</summary>
        internal static void Render(byte[] source, byte[] target, int width, int height, byte[] mask, int maskWidth)
        {
            int maskHeight = maskWidth > 0 ? mask.Length / maskWidth : 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int p = (y * width + x) * 4;
                    int m = maskHeight == 0 ? -1 : (y * maskHeight / height) * maskWidth + x * maskWidth / width;
                    if (m >= 0 && mask[m] == 1)
                    {
                        byte gray = (byte)Math.Min(255, 0.114 * source[p] + 0.587 * source[p + 1] + 0.299 * source[p + 2] + 0.5);
                        target[p] = target[p + 1] = target[p + 2] = gray;
                    }
                    else
                    {
                        target[p] = source[p];
                        target[p + 1] = source[p + 1];
                        target[p + 2] = source[p + 2];
                    }
                    target[p + 3] = source[p + 3];
                }
            }
        }
    }
}
