// Stands in for the phone's System.Windows.Media.PointCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
    public sealed class PointCollection : Collection<Point>
    {
    }
}
