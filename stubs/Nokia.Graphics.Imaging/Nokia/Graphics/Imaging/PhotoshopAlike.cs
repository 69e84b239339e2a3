// Replaces the photo editor's PhotoshopAlike helpers (not served): hue-range adjustments as a curve over the hue, and
// a noise layer.
using System;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public static class PhotoshopAlike
    {
        /// <summary>A change for a range of hues: 0 all of them; 1 reds, 2 yellows, 3 greens, 4 cyans, 5 blues, 6 magentas.</summary>
        public sealed class HueRangeAdjustment
        {
            public HueRangeAdjustment(int range, int amount)
            {
                Range = range;
                Amount = amount;
            }

            public int Range { get; private set; }

            public int Amount { get; private set; }
        }

        /// <summary>
        /// The curve of the changes over the hue (0-255 for 0-360 degrees): a range's change is full at its hue and fades
        /// out 60 degrees away; the changes of all ranges add up.
        /// </summary>
        public static Curve CreateCurveFromHueRangeAdjustments(params HueRangeAdjustment[] adjustments)
        {
            var points = new Point[256];
            for (int i = 0; i < 256; i++)
            {
                double hue = i * 360.0 / 256, value = 0;
                foreach (HueRangeAdjustment adjustment in adjustments)
                {
                    if (adjustment.Range == 0)
                    {
                        value += adjustment.Amount;
                        continue;
                    }
                    double distance = Math.Abs(hue - (adjustment.Range - 1) * 60);
                    distance = Math.Min(distance, 360 - distance);
                    value += adjustment.Amount * Math.Max(0, 1 - distance / 60);
                }
                points[i] = new Point(i, value);
            }
            return new Curve(CurveInterpolation.Linear, points);
        }

        /// <summary>Grey noise around middle grey, up to the intensity either way (the same noise each time).</summary>
        public static IImageProvider CreateNoiseLayer(int intensity, Size size)
        {
            var bitmap = new Bitmap(size, ColorMode.Bgra8888);
            var random = new Random(intensity);
            for (int p = 0; p < bitmap.Data.Length; p += 4)
            {
                byte value = PixelMath.Clamp(128 + random.Next(-intensity, intensity + 1));
                bitmap.Data[p] = bitmap.Data[p + 1] = bitmap.Data[p + 2] = value;
                bitmap.Data[p + 3] = 255;
            }
            return new BitmapImageSource(bitmap);
        }
    }
}
