// Stand-in for the phone's Windows.UI.Popups.Placement (Windows Runtime); present so the parts' using
// directive for this namespace resolves.
namespace Windows.UI.Popups
{
    public enum Placement
    {
        Default = 0,
        Above = 1,
        Below = 2,
        Left = 3,
        Right = 4
    }
}
