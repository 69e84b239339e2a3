// Stands in for the phone's System.Windows.Rect (Silverlight).
using System.Globalization;

namespace System.Windows
{
    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this()
        {
            if (width < 0 || height < 0) throw new ArgumentException("Width and Height cannot be negative.");
            X = x; Y = y; Width = width; Height = height;
        }

        public Rect(Point point1, Point point2) : this()
        {
            X = Math.Min(point1.X, point2.X);
            Y = Math.Min(point1.Y, point2.Y);
            Width = Math.Abs(point2.X - point1.X);
            Height = Math.Abs(point2.Y - point1.Y);
        }

        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }

        public static Rect Empty { get { Rect r = new Rect(); r.X = double.PositiveInfinity; r.Y = double.PositiveInfinity; r.Width = double.NegativeInfinity; r.Height = double.NegativeInfinity; return r; } }
        public bool IsEmpty { get { return Width < 0; } }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return IsEmpty ? double.NegativeInfinity : X + Width; } }
        public double Bottom { get { return IsEmpty ? double.NegativeInfinity : Y + Height; } }

        public bool Contains(Point point)
        {
            return !IsEmpty && point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }

        public void Intersect(Rect rect)
        {
            if (IsEmpty || rect.IsEmpty) { this = Empty; return; }
            double left = Math.Max(X, rect.X), top = Math.Max(Y, rect.Y);
            double right = Math.Min(X + Width, rect.X + rect.Width), bottom = Math.Min(Y + Height, rect.Y + rect.Height);
            if (right < left || bottom < top) { this = Empty; return; }
            X = left; Y = top; Width = right - left; Height = bottom - top;
        }

        public void Union(Rect rect)
        {
            if (IsEmpty) { this = rect; return; }
            if (rect.IsEmpty) return;
            double left = Math.Min(X, rect.X), top = Math.Min(Y, rect.Y);
            double right = Math.Max(X + Width, rect.X + rect.Width), bottom = Math.Max(Y + Height, rect.Y + rect.Height);
            X = left; Y = top; Width = right - left; Height = bottom - top;
        }

        public static bool operator ==(Rect a, Rect b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object o) { return o is Rect && this == (Rect)o; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Width.GetHashCode() ^ Height.GetHashCode(); }
        public override string ToString() { return IsEmpty ? "Empty" : string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height); }
    }
}
