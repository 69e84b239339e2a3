// Stands in for the phone's System.Windows.FontStretch (Silverlight).
namespace System.Windows
{
    public struct FontStretch
    {
        internal FontStretch(int stretch) : this() { Stretch = stretch; }

        internal int Stretch { get; private set; }

        public static bool operator ==(FontStretch a, FontStretch b) { return a.Stretch == b.Stretch; }
        public static bool operator !=(FontStretch a, FontStretch b) { return a.Stretch != b.Stretch; }
        public override bool Equals(object obj) { return obj is FontStretch && this == (FontStretch)obj; }
        public override int GetHashCode() { return Stretch; }
    }
}
