// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.ReframingFilter (not served): the area of the image (pixels),
// turned by the angle (degrees, counter-clockwise) about the pivot point, becomes the image; sampled bilinearly, what
// falls outside the image takes its nearest edge.
using System;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class ReframingFilter : FilterBase
    {
        private readonly Rect _area;
        private readonly double _angle;
        private readonly Point _pivot;

        public ReframingFilter(Rect reframingArea, double angle, Point pivotPoint)
        {
            _area = reframingArea;
            _angle = angle;
            _pivot = pivotPoint;
        }

        internal override Bitmap Process(Bitmap image)
        {
            int width = Math.Max(1, (int)Math.Round(_area.Width)), height = Math.Max(1, (int)Math.Round(_area.Height));
            var result = new Bitmap(width, height, image.ColorMode);
            double radians = _angle * Math.PI / 180, cos = Math.Cos(radians), sin = Math.Sin(radians);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double dx = _area.X + (x + 0.5) * _area.Width / width - _pivot.X, dy = _area.Y + (y + 0.5) * _area.Height / height - _pivot.Y;
                    double sx = Math.Max(0, Math.Min(image.Width - 1, _pivot.X + dx * cos - dy * sin - 0.5));
                    double sy = Math.Max(0, Math.Min(image.Height - 1, _pivot.Y + dx * sin + dy * cos - 0.5));
                    int x0 = (int)sx, y0 = (int)sy, x1 = Math.Min(x0 + 1, image.Width - 1), y1 = Math.Min(y0 + 1, image.Height - 1);
                    double fx = sx - x0, fy = sy - y0;
                    for (int c = 0; c < 4; c++)
                    {
                        double top = image.Data[(y0 * image.Width + x0) * 4 + c] * (1 - fx) + image.Data[(y0 * image.Width + x1) * 4 + c] * fx;
                        double bottom = image.Data[(y1 * image.Width + x0) * 4 + c] * (1 - fx) + image.Data[(y1 * image.Width + x1) * 4 + c] * fx;
                        result.Data[(y * width + x) * 4 + c] = PixelMath.Clamp(top * (1 - fy) + bottom * fy);
                    }
                }
            }
            return result;
        }
    }
}
