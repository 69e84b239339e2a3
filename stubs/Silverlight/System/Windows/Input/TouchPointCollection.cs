// Stands in for the phone's System.Windows.Input.TouchPointCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows.Input
{
    public sealed class TouchPointCollection : Collection<TouchPoint>
    {
    }
}
