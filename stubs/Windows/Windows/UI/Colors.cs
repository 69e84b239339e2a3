// Stand-in for the phone's Windows.UI.Colors (Windows Runtime): the named colours the parts use.
namespace Windows.UI
{
    public static class Colors
    {
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }
}
