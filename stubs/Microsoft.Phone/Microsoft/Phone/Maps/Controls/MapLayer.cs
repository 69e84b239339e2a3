// Stands in for the phone's Microsoft.Phone.Maps.Controls.MapLayer (Microsoft.Phone.Maps.dll).
using System.Collections.ObjectModel;

namespace Microsoft.Phone.Maps.Controls
{
    public class MapLayer : Collection<MapOverlay>
    {
    }
}
