// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.RadialGradient (not served): offset 0 at the centre, 1 on
// the ellipse (centre and radii as fractions of the image's width and height).
using System;
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class RadialGradient : GradientBase
    {
        private readonly Point _center;
        private readonly EllipseRadius _radius;

        public RadialGradient(Point center, EllipseRadius radius)
        {
            _center = center;
            _radius = radius;
        }

        internal override double OffsetAt(double x, double y)
        {
            double dx = (x - _center.X) / _radius.X, dy = (y - _center.Y) / _radius.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
