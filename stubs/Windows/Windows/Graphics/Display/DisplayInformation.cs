// Stand-in for the phone's Windows.Graphics.Display.DisplayInformation (Windows Runtime): fixed plain facts
// of the phone's screen.
namespace Windows.Graphics.Display
{
    public sealed class DisplayInformation
    {
        private static readonly DisplayInformation current = new DisplayInformation();

        private DisplayInformation()
        {
        }

        public static DisplayInformation GetForCurrentView()
        {
            return current;
        }

        public float RawDpiX { get { return 240f; } }
        public float RawDpiY { get { return 240f; } }
        public float LogicalDpi { get { return 96f; } }
        public DisplayOrientations CurrentOrientation { get { return DisplayOrientations.Portrait; } }
    }
}
