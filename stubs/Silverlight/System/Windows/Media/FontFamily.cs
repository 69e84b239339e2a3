// Stands in for the phone's System.Windows.Media.FontFamily (Silverlight): a font's name.
namespace System.Windows.Media
{
    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }

        public string Source { get; private set; }

        public override bool Equals(object o) { FontFamily f = o as FontFamily; return f != null && f.Source == Source; }
        public override int GetHashCode() { return Source == null ? 0 : Source.GetHashCode(); }
        public override string ToString() { return Source; }
    }
}
