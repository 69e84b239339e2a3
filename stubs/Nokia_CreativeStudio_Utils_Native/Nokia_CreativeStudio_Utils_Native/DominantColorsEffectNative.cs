// Stands in for the photo editor's native component: finds the picture's dominant colours. The colours are
// binned (3 bits a channel); the five fullest bins' mean colours are the dominant ones, and each pixel gets the index
// of the one nearest to it. The picture passes through unchanged.
using System;
using System.Linq;
using Nokia.Graphics.Imaging;

namespace Nokia_CreativeStudio_Utils_Native
{
    public sealed class DominantColorsEffectNative : ICustomEffect, IDisposable
    {
        private const int ColorCount = 5;

        /// <summary>The index of each pixel's dominant colour.</summary>
        public byte[] PixelColors { get; private set; }

        /// <summary>The dominant colours, 0xRRGGBB.</summary>
        public int[] Rgbs { get; private set; }

        public void Process(byte[] source, byte[] target, int width, int height)
        {
            Array.Copy(source, target, source.Length);
            long[,] bins = new long[512, 4];
            for (int p = 0; p < source.Length; p += 4)
            {
                int bin = (source[p + 2] >> 5) << 6 | (source[p + 1] >> 5) << 3 | source[p] >> 5;
                bins[bin, 0]++;
                for (int c = 0; c < 3; c++) bins[bin, c + 1] += source[p + c];
            }
            int[] fullest = Enumerable.Range(0, 512).Where(b => bins[b, 0] > 0).OrderByDescending(b => bins[b, 0]).Take(ColorCount).ToArray();
            double[][] colors = fullest.Select(b => new[] { (double)bins[b, 1] / bins[b, 0], (double)bins[b, 2] / bins[b, 0], (double)bins[b, 3] / bins[b, 0] }).ToArray();
            Rgbs = colors.Select(c => (int)c[2] << 16 | (int)c[1] << 8 | (int)c[0]).ToArray();
            PixelColors = new byte[width * height];
            for (int i = 0, p = 0; i < PixelColors.Length; i++, p += 4)
            {
                double best = double.MaxValue;
                for (int k = 0; k < colors.Length; k++)
                {
                    double d0 = source[p] - colors[k][0], d1 = source[p + 1] - colors[k][1], d2 = source[p + 2] - colors[k][2];
                    double distance = d0 * d0 + d1 * d1 + d2 * d2;
                    if (distance < best)
                    {
                        best = distance;
                        PixelColors[i] = (byte)k;
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
