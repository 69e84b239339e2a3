// Replaces the Nokia Imaging SDK's gradients' common part (not served): the colour at a place of the image from the
// stops, by the place's offset along the gradient.
using System.Collections.Generic;
using System.Linq;
using Windows.UI;

namespace Nokia.Graphics.Imaging
{
    public abstract class GradientBase
    {
        public IEnumerable<GradientStop> Stops { get; set; }

        /// <summary>The offset (0 at the start, 1 at the end) of the place x, y (fractions of the width and height).</summary>
        internal abstract double OffsetAt(double x, double y);

        internal Color ColorAt(double x, double y)
        {
            GradientStop[] stops = Stops.OrderBy(s => s.Offset).ToArray();
            double t = OffsetAt(x, y);
            if (t <= stops[0].Offset) return stops[0].Color;
            for (int i = 1; i < stops.Length; i++)
            {
                if (t <= stops[i].Offset)
                {
                    GradientStop from = stops[i - 1], to = stops[i];
                    double k = to.Offset > from.Offset ? (t - from.Offset) / (to.Offset - from.Offset) : 1;
                    return Color.FromArgb(PixelMath.Clamp(from.Color.A + (to.Color.A - from.Color.A) * k), PixelMath.Clamp(from.Color.R + (to.Color.R - from.Color.R) * k),
                        PixelMath.Clamp(from.Color.G + (to.Color.G - from.Color.G) * k), PixelMath.Clamp(from.Color.B + (to.Color.B - from.Color.B) * k));
                }
            }
            return stops[stops.Length - 1].Color;
        }
    }
}
