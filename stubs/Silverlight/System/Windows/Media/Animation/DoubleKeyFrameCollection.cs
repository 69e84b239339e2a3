// Stands in for the phone's System.Windows.Media.Animation.DoubleKeyFrameCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows.Media.Animation
{
    public sealed class DoubleKeyFrameCollection : Collection<DoubleKeyFrame>
    {
    }
}
