// Replaces the Nokia Imaging SDK's pixel work (not served): the operations its sources, filters and effects share,
// on BGRA pixels. JPEG decoding and encoding hand on to StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace Nokia.Graphics.Imaging
{
    internal static class PixelMath
    {
        internal static byte Clamp(double value)
        {
            return value <= 0 ? (byte)0 : value >= 255 ? (byte)255 : (byte)(value + 0.5);
        }

        internal static Bitmap Decode(byte[] file)
        {
            ImageResult image = ImageResult.FromMemory(file, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            byte[] data = image.Data;
            for (int i = 0; i < data.Length; i += 4)
            {
                byte red = data[i];
                data[i] = data[i + 2];
                data[i + 2] = red;
            }
            return new Bitmap(image.Width, image.Height, ColorMode.Bgra8888, data);
        }

        internal static byte[] EncodeJpeg(Bitmap bitmap, int quality)
        {
            byte[] rgb = new byte[bitmap.Width * bitmap.Height * 3];
            for (int p = 0, q = 0; q < rgb.Length; p += 4, q += 3)
            {
                rgb[q] = bitmap.Data[p + 2];
                rgb[q + 1] = bitmap.Data[p + 1];
                rgb[q + 2] = bitmap.Data[p];
            }
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(rgb, bitmap.Width, bitmap.Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }

        /// <summary>The bitmap at another size, sampled bilinearly; the same bitmap when the size is its own.</summary>
        internal static Bitmap Stretch(Bitmap source, int width, int height)
        {
            if (source.Width == width && source.Height == height) return source;
            var target = new Bitmap(width, height);
            if (source.Width == 0 || source.Height == 0) return target;
            double scaleX = (double)source.Width / width, scaleY = (double)source.Height / height;
            for (int y = 0; y < height; y++)
            {
                double sy = Math.Max(0, (y + 0.5) * scaleY - 0.5);
                int y0 = Math.Min((int)sy, source.Height - 1), y1 = Math.Min(y0 + 1, source.Height - 1);
                double fy = sy - y0;
                for (int x = 0; x < width; x++)
                {
                    double sx = Math.Max(0, (x + 0.5) * scaleX - 0.5);
                    int x0 = Math.Min((int)sx, source.Width - 1), x1 = Math.Min(x0 + 1, source.Width - 1);
                    double fx = sx - x0;
                    for (int c = 0; c < 4; c++)
                    {
                        double top = source.Data[(y0 * source.Width + x0) * 4 + c] * (1 - fx) + source.Data[(y0 * source.Width + x1) * 4 + c] * fx;
                        double bottom = source.Data[(y1 * source.Width + x0) * 4 + c] * (1 - fx) + source.Data[(y1 * source.Width + x1) * 4 + c] * fx;
                        target.Data[(y * width + x) * 4 + c] = Clamp(top * (1 - fy) + bottom * fy);
                    }
                }
            }
            return target;
        }

        /// <summary>A box blur of the radius run twice over rows and columns (close to a Gaussian blur).</summary>
        internal static Bitmap Blur(Bitmap source, int radius)
        {
            Bitmap result = source.Clone();
            if (radius < 1) return result;
            for (int pass = 0; pass < 2; pass++)
            {
                BoxPass(result.Data, result.Width, result.Height, radius, true);
                BoxPass(result.Data, result.Width, result.Height, radius, false);
            }
            return result;
        }

        private static void BoxPass(byte[] data, int width, int height, int radius, bool horizontal)
        {
            int lines = horizontal ? height : width, length = horizontal ? width : height;
            int step = horizontal ? 4 : width * 4;
            int[] line = new int[length * 4];
            for (int l = 0; l < lines; l++)
            {
                int start = horizontal ? l * width * 4 : l * 4;
                for (int i = 0; i < length; i++)
                    for (int c = 0; c < 4; c++) line[i * 4 + c] = data[start + i * step + c];
                for (int c = 0; c < 4; c++)
                {
                    int sum = 0;
                    for (int i = -radius; i <= radius; i++) sum += line[Math.Max(0, Math.Min(length - 1, i)) * 4 + c];
                    for (int i = 0; i < length; i++)
                    {
                        data[start + i * step + c] = (byte)(sum / (2 * radius + 1));
                        sum += line[Math.Min(length - 1, i + radius + 1) * 4 + c] - line[Math.Max(0, i - radius) * 4 + c];
                    }
                }
            }
        }

        /// <summary>
        /// The layer blended over the background by the function, mixed in by the factor and, where a mask is given, by
        /// its brightness (white shows the layer). The layer and the mask are stretched to the background's size.
        /// </summary>
        internal static Bitmap Blend(Bitmap background, Bitmap layer, BlendFunction function, double factor, Bitmap mask)
        {
            layer = Stretch(layer, background.Width, background.Height);
            if (mask != null) mask = Stretch(mask, background.Width, background.Height);
            var result = new Bitmap(background.Width, background.Height, background.ColorMode);
            for (int p = 0; p < result.Data.Length; p += 4)
            {
                double weight = factor * (mask == null ? 1 : Luminance(mask.Data, p) / 255.0);
                for (int c = 0; c < 3; c++)
                {
                    double a = background.Data[p + c] / 255.0, b = layer.Data[p + c] / 255.0;
                    result.Data[p + c] = Clamp(255 * (a + (Blend(function, a, b) - a) * weight));
                }
                result.Data[p + 3] = background.Data[p + 3];
            }
            return result;
        }

        private static double Blend(BlendFunction function, double a, double b)
        {
            switch (function)
            {
                case BlendFunction.Overlay: return a < 0.5 ? 2 * a * b : 1 - 2 * (1 - a) * (1 - b);
                case BlendFunction.Softlight: return (1 - 2 * b) * a * a + 2 * b * a;
                case BlendFunction.Hardlight: return b < 0.5 ? 2 * a * b : 1 - 2 * (1 - a) * (1 - b);
                case BlendFunction.Difference: return Math.Abs(a - b);
                default: return b;
            }
        }

        internal static double Luminance(byte[] data, int p)
        {
            return 0.114 * data[p] + 0.587 * data[p + 1] + 0.299 * data[p + 2];
        }

        /// <summary>Each pixel's colour replaced by the function of (red, green, blue), all 0-255.</summary>
        internal static Bitmap Map(Bitmap source, Func<double, double, double, Tuple<double, double, double>> function)
        {
            var result = source.Clone();
            for (int p = 0; p < result.Data.Length; p += 4)
            {
                Tuple<double, double, double> rgb = function(result.Data[p + 2], result.Data[p + 1], result.Data[p]);
                result.Data[p + 2] = Clamp(rgb.Item1);
                result.Data[p + 1] = Clamp(rgb.Item2);
                result.Data[p] = Clamp(rgb.Item3);
            }
            return result;
        }

        /// <summary>Moves the colour away from (positive amount) or towards (negative) its grey by the amount.</summary>
        internal static Tuple<double, double, double> Saturate(double r, double g, double b, double amount)
        {
            double gray = 0.299 * r + 0.587 * g + 0.114 * b, k = 1 + amount;
            return Tuple.Create(gray + (r - gray) * k, gray + (g - gray) * k, gray + (b - gray) * k);
        }

        /// <summary>Hue in degrees (0-360), saturation (0-1) of the colour.</summary>
        internal static void HueAndSaturation(double r, double g, double b, out double hue, out double saturation)
        {
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), delta = max - min;
            saturation = max <= 0 ? 0 : delta / max;
            if (delta == 0) hue = 0;
            else if (max == r) hue = 60 * (((g - b) / delta + 6) % 6);
            else if (max == g) hue = 60 * ((b - r) / delta + 2);
            else hue = 60 * ((r - g) / delta + 4);
        }
    }
}
