// Stand-in for the phone's Windows.UI.Xaml.Media.Animation.ClockState (Windows Runtime XAML).
namespace Windows.UI.Xaml.Media.Animation
{
    public enum ClockState
    {
        Active = 0,
        Filling = 1,
        Stopped = 2
    }
}
