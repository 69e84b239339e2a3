// Stands in for the phone's System.Windows.Media.Animation.LinearDoubleKeyFrame (Silverlight).
namespace System.Windows.Media.Animation
{
    public sealed class LinearDoubleKeyFrame : DoubleKeyFrame
    {
        public LinearDoubleKeyFrame() { }

    }
}
