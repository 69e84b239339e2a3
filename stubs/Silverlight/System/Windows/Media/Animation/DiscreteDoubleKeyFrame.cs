// Stands in for the phone's System.Windows.Media.Animation.DiscreteDoubleKeyFrame (Silverlight).
namespace System.Windows.Media.Animation
{
    public sealed class DiscreteDoubleKeyFrame : DoubleKeyFrame
    {
        public DiscreteDoubleKeyFrame() { }

    }
}
