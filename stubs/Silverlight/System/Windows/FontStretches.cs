// Stands in for the phone's System.Windows.FontStretches (Silverlight).
namespace System.Windows
{
    public static class FontStretches
    {
        public static FontStretch Condensed { get { return new FontStretch(3); } }
        public static FontStretch Normal { get { return new FontStretch(5); } }
        public static FontStretch Expanded { get { return new FontStretch(7); } }
    }
}
