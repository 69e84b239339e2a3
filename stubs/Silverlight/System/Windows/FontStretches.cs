// Stands in for the phone's System.Windows.FontStretches (Silverlight).
namespace System.Windows
{
    public static class FontStretches
    {
        public static FontStretch UltraCondensed { get { return new FontStretch(1); } }
        public static FontStretch ExtraCondensed { get { return new FontStretch(2); } }
        public static FontStretch Condensed { get { return new FontStretch(3); } }
        public static FontStretch SemiCondensed { get { return new FontStretch(4); } }
        public static FontStretch Normal { get { return new FontStretch(5); } }
        public static FontStretch Medium { get { return new FontStretch(5); } }
        public static FontStretch SemiExpanded { get { return new FontStretch(6); } }
        public static FontStretch Expanded { get { return new FontStretch(7); } }
        public static FontStretch ExtraExpanded { get { return new FontStretch(8); } }
        public static FontStretch UltraExpanded { get { return new FontStretch(9); } }
    }
}
