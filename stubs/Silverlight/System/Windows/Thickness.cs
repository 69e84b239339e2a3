// Stands in for the phone's System.Windows.Thickness (Silverlight).
using System.Globalization;

namespace System.Windows
{
    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static bool operator ==(Thickness a, Thickness b) { return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom; }
        public static bool operator !=(Thickness a, Thickness b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Thickness && this == (Thickness)obj; }
        public override int GetHashCode() { return Left.GetHashCode() ^ Top.GetHashCode() ^ Right.GetHashCode() ^ Bottom.GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom); }
    }
}
