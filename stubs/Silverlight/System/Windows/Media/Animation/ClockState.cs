// Stands in for the phone's System.Windows.Media.Animation.ClockState (Silverlight).
namespace System.Windows.Media.Animation
{
    public enum ClockState
    {
        Active,
        Filling,
        Stopped
    }
}
