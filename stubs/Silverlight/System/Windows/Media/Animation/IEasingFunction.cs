// Stands in for the phone's System.Windows.Media.Animation.IEasingFunction (Silverlight).
namespace System.Windows.Media.Animation
{
    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }
}
