// Stands in for the phone's System.Windows.Media.Color (Silverlight): an ARGB colour.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color c = new Color();
            c.A = a; c.R = r; c.G = g; c.B = b;
            return c;
        }

        public static bool operator ==(Color a, Color b) { return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public bool Equals(Color color) { return this == color; }
        public override bool Equals(object o) { return o is Color && this == (Color)o; }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }
}
