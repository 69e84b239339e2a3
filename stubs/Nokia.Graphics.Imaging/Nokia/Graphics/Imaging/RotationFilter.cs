// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.RotationFilter (not served): the picture turned clockwise by
// the angle in degrees about its centre, at its own size; what falls outside it is black.
using System;

namespace Nokia.Graphics.Imaging
{
    public sealed class RotationFilter : FilterBase
    {
        private readonly double _angle;

        public RotationFilter(double angle)
        {
            _angle = angle;
        }

        internal override Bitmap Process(Bitmap image)
        {
            var result = new Bitmap(image.Width, image.Height, image.ColorMode);
            double radians = _angle * Math.PI / 180, cos = Math.Cos(radians), sin = Math.Sin(radians);
            double cx = image.Width / 2.0, cy = image.Height / 2.0;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    double dx = x + 0.5 - cx, dy = y + 0.5 - cy;
                    int sx = (int)Math.Floor(cx + dx * cos + dy * sin), sy = (int)Math.Floor(cy - dx * sin + dy * cos);
                    if (sx >= 0 && sy >= 0 && sx < image.Width && sy < image.Height)
                        Array.Copy(image.Data, (sy * image.Width + sx) * 4, result.Data, (y * image.Width + x) * 4, 4);
                }
            }
            return result;
        }
    }
}
