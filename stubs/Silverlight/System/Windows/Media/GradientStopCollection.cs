// Stands in for the phone's System.Windows.Media.GradientStopCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
    public sealed class GradientStopCollection : Collection<GradientStop>
    {
    }
}
