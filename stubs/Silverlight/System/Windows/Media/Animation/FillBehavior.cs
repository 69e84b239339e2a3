// Stands in for the phone's System.Windows.Media.Animation.FillBehavior (Silverlight).
namespace System.Windows.Media.Animation
{
    public enum FillBehavior
    {
        HoldEnd,
        Stop
    }
}
