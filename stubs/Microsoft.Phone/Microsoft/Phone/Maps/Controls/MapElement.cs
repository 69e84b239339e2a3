// Stands in for the phone's Microsoft.Phone.Maps.Controls.MapElement (Microsoft.Phone.Maps.dll).
using System.Windows;

namespace Microsoft.Phone.Maps.Controls
{
    public abstract class MapElement : DependencyObject
    {
    }
}
