// Stands in for the phone's System.Windows.Size (Silverlight).
using System.Globalization;

namespace System.Windows
{
    public struct Size
    {
        private double width;
        private double height;

        public Size(double width, double height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Width and Height cannot be negative.");
            this.width = width;
            this.height = height;
        }

        public static Size Empty { get { Size s = new Size(); s.width = double.NegativeInfinity; s.height = double.NegativeInfinity; return s; } }
        public bool IsEmpty { get { return width < 0; } }

        public double Width
        {
            get { return width; }
            set { if (value < 0) throw new ArgumentException("Width cannot be negative."); width = value; }
        }

        public double Height
        {
            get { return height; }
            set { if (value < 0) throw new ArgumentException("Height cannot be negative."); height = value; }
        }

        public static bool operator ==(Size a, Size b) { return a.width == b.width && a.height == b.height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
        public override bool Equals(object o) { return o is Size && this == (Size)o; }
        public bool Equals(Size value) { return this == value; }
        public override int GetHashCode() { return width.GetHashCode() ^ height.GetHashCode(); }
        public override string ToString() { return IsEmpty ? "Empty" : string.Format(CultureInfo.InvariantCulture, "{0},{1}", width, height); }
    }
}
