// Stands in for the phone's System.Windows.Media.Animation.ObjectAnimationUsingKeyFrames (Silverlight): ends on the
// value of its last key frame by time (as XAML visual states use it for Visibility and brushes).
namespace System.Windows.Media.Animation
{
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        private readonly ObjectKeyFrameCollection keyFrames = new ObjectKeyFrameCollection();

        public ObjectAnimationUsingKeyFrames() { }

        public ObjectKeyFrameCollection KeyFrames { get { return keyFrames; } }

        internal override object FinalValue(object current)
        {
            ObjectKeyFrame last = null;
            foreach (ObjectKeyFrame frame in keyFrames)
            {
                if (last == null || frame.KeyTime.TimeSpan >= last.KeyTime.TimeSpan) last = frame;
            }
            return last == null ? DependencyProperty.UnsetValue : last.Value;
        }
    }
}
