// Replaces the Nokia Imaging SDK's Nokia.Graphics.Imaging.EllipseRadius (not served): the radii of an ellipse, as
// fractions of the image's width and height.
namespace Nokia.Graphics.Imaging
{
    public struct EllipseRadius
    {
        public EllipseRadius(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
