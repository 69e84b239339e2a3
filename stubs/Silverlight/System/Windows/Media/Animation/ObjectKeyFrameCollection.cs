// Stands in for the phone's System.Windows.Media.Animation.ObjectKeyFrameCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows.Media.Animation
{
    public sealed class ObjectKeyFrameCollection : Collection<ObjectKeyFrame>
    {
    }
}
