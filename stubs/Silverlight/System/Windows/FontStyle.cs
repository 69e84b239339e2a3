// Stands in for the phone's System.Windows.FontStyle (Silverlight).
namespace System.Windows
{
    public struct FontStyle
    {
        internal FontStyle(int style) : this() { Style = style; }

        internal int Style { get; private set; }

        public static bool operator ==(FontStyle a, FontStyle b) { return a.Style == b.Style; }
        public static bool operator !=(FontStyle a, FontStyle b) { return a.Style != b.Style; }
        public override bool Equals(object obj) { return obj is FontStyle && this == (FontStyle)obj; }
        public override int GetHashCode() { return Style; }
        public override string ToString() { return Style == 2 ? "Italic" : "Normal"; }
    }
}
