// Stand-in for the phone's Windows.Graphics.Display.DisplayProperties (Windows Runtime): the screen is held
// upright here, so the orientation is Portrait.
namespace Windows.Graphics.Display
{
    public static class DisplayProperties
    {
        public static DisplayOrientations CurrentOrientation
        {
            get { return DisplayOrientations.Portrait; }
        }
    }
}
