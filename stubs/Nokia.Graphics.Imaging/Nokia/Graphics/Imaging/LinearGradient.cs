// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.LinearGradient (not served): offset 0 at the start point, 1
// at the end point (fractions of the image's width and height), along the line between them.
using Windows.Foundation;

namespace Nokia.Graphics.Imaging
{
    public sealed class LinearGradient : GradientBase
    {
        private readonly Point _start;
        private readonly Point _end;

        public LinearGradient(Point start, Point end)
        {
            _start = start;
            _end = end;
        }

        internal override double OffsetAt(double x, double y)
        {
            double dx = _end.X - _start.X, dy = _end.Y - _start.Y;
            return ((x - _start.X) * dx + (y - _start.Y) * dy) / (dx * dx + dy * dy);
        }
    }
}
