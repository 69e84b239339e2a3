// Stands in for the phone's System.Windows.CornerRadius (Silverlight).
using System.Globalization;

namespace System.Windows
{
    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }

        public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomRight = bottomRight;
            BottomLeft = bottomLeft;
        }

        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }

        public static bool operator ==(CornerRadius a, CornerRadius b) { return a.TopLeft == b.TopLeft && a.TopRight == b.TopRight && a.BottomRight == b.BottomRight && a.BottomLeft == b.BottomLeft; }
        public static bool operator !=(CornerRadius a, CornerRadius b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is CornerRadius && this == (CornerRadius)obj; }
        public override int GetHashCode() { return TopLeft.GetHashCode() ^ TopRight.GetHashCode() ^ BottomRight.GetHashCode() ^ BottomLeft.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", TopLeft, TopRight, BottomRight, BottomLeft); }
    }
}
