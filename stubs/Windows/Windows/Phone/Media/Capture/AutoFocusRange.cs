// Stand-in for the phone's Windows.Phone.Media.Capture.AutoFocusRange (Windows Runtime).
namespace Windows.Phone.Media.Capture
{
    public enum AutoFocusRange
    {
        Normal = 0,
        Macro = 1,
        Full = 2,
        Hyperfocal = 3,
        Infinity = 4
    }
}
