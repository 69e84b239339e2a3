// Stand-in for the phone's Windows.UI.Core.CoreProcessEventsOption (Windows Runtime).
namespace Windows.UI.Core
{
    public enum CoreProcessEventsOption
    {
        ProcessOneIfPresent = 1,
        ProcessAllIfPresent = 2
    }
}
