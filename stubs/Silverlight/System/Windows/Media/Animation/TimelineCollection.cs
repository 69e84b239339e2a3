// Stands in for the phone's System.Windows.Media.Animation.TimelineCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows.Media.Animation
{
    public sealed class TimelineCollection : Collection<Timeline>
    {
    }
}
