// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.AutoEnhanceFilter (not served): the automatic fix. Grey-world
// white balance (each channel scaled so that the three averages meet) and the levels stretched from the darkest to the
// lightest 0.5 % of the pixels.
using System;
using System.Linq;
using Windows.UI;

namespace Nokia.Graphics.Imaging
{
    public sealed class AutoEnhanceFilter : FilterBase
    {
        private readonly bool _balanceWhite;
        private readonly bool _stretchLevels;

        public AutoEnhanceFilter(bool balanceWhite, bool stretchLevels, Color whiteColor)
        {
            _balanceWhite = balanceWhite;
            _stretchLevels = stretchLevels;
        }

        public WhiteBalanceMode WhiteBalanceMode { get; set; }

        internal override Bitmap Process(Bitmap image)
        {
            Bitmap result = image;
            int pixels = Math.Max(1, image.Width * image.Height);
            if (_balanceWhite)
            {
                double[] mean = new double[3];
                for (int p = 0; p < image.Data.Length; p += 4)
                    for (int c = 0; c < 3; c++) mean[c] += image.Data[p + c];
                double gray = mean.Sum() / 3;
                result = PixelMath.Map(result, (r, g, b) => Tuple.Create(r * Gain(gray, mean[2]), g * Gain(gray, mean[1]), b * Gain(gray, mean[0])));
            }
            if (_stretchLevels)
            {
                int[] histogram = new int[256];
                for (int p = 0; p < result.Data.Length; p += 4) histogram[(int)PixelMath.Luminance(result.Data, p)]++;
                int low = 0, high = 255, count = 0;
                while (low < 255 && (count += histogram[low]) < pixels / 200) low++;
                count = 0;
                while (high > 0 && (count += histogram[high]) < pixels / 200) high--;
                if (high > low)
                {
                    double scale = 255.0 / (high - low);
                    result = PixelMath.Map(result, (r, g, b) => Tuple.Create((r - low) * scale, (g - low) * scale, (b - low) * scale));
                }
            }
            return result;
        }

        private static double Gain(double gray, double sum)
        {
            return sum > 0 ? gray / sum : 1;
        }
    }
}
