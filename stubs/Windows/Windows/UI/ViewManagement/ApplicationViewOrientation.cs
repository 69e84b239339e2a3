// Stand-in for the phone's Windows.UI.ViewManagement.ApplicationViewOrientation (Windows Runtime); present so
// the parts' using directive for this namespace resolves.
namespace Windows.UI.ViewManagement
{
    public enum ApplicationViewOrientation
    {
        Landscape = 0,
        Portrait = 1
    }
}
