// Stand-in for the phone's Windows.Graphics.Display.DisplayOrientations (Windows Runtime).
namespace Windows.Graphics.Display
{
    [global::System.Flags]
    public enum DisplayOrientations
    {
        None = 0,
        Landscape = 1,
        Portrait = 2,
        LandscapeFlipped = 4,
        PortraitFlipped = 8
    }
}
