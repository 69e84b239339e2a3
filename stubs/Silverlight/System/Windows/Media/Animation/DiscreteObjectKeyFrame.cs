// Stands in for the phone's System.Windows.Media.Animation.DiscreteObjectKeyFrame (Silverlight).
namespace System.Windows.Media.Animation
{
    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame
    {
        public DiscreteObjectKeyFrame() { }
    }
}
