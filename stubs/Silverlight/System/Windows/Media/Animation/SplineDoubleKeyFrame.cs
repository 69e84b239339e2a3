// Stands in for the phone's System.Windows.Media.Animation.SplineDoubleKeyFrame (Silverlight).
namespace System.Windows.Media.Animation
{
    public sealed class SplineDoubleKeyFrame : DoubleKeyFrame
    {
        public SplineDoubleKeyFrame() { }

        public KeySpline KeySpline { get; set; }
    }
}
