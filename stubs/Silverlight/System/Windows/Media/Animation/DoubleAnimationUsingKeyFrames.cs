// Stands in for the phone's System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames (Silverlight): ends on the
// value of its last key frame by time.
namespace System.Windows.Media.Animation
{
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        private readonly DoubleKeyFrameCollection keyFrames = new DoubleKeyFrameCollection();

        public DoubleAnimationUsingKeyFrames() { }

        public DoubleKeyFrameCollection KeyFrames { get { return keyFrames; } }

        internal override object FinalValue(object current)
        {
            DoubleKeyFrame last = null;
            foreach (DoubleKeyFrame frame in keyFrames)
            {
                if (last == null || frame.KeyTime.TimeSpan >= last.KeyTime.TimeSpan) last = frame;
            }
            if (last == null) return DependencyProperty.UnsetValue;
            return AutoReverse ? current : last.Value;
        }
    }
}
