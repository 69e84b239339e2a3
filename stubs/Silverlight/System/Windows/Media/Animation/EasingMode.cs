// Stands in for the phone's System.Windows.Media.Animation.EasingMode (Silverlight).
namespace System.Windows.Media.Animation
{
    public enum EasingMode
    {
        EaseOut,
        EaseIn,
        EaseInOut
    }
}
