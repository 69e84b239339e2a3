// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.GradientStop (not served): a colour at an offset (0-1) of a gradient.
using Windows.UI;

namespace Nokia.Graphics.Imaging
{
    public sealed class GradientStop
    {
        public Color Color { get; set; }

        public double Offset { get; set; }
    }
}
