using System.Windows.Controls;
using Drive.Common.Controls;
using Drive.Entities;

namespace Drive.Controls
{
    /// <summary>
    /// The commute tile as the pin page shows it before it is pinned: the tile image drawn from the given figures.
    /// </summary>
    public class MyRouteFakeLiveTile : ContentControl
    {
        public void Update(MyRouteMenuTileInfo info)
        {
            var tile = new TrafficTileImage();
            tile.Update(info.EstimatedTime, info.DestinationName, null, info.Warning, info.IsOnline, info.GPSEnabled, info.IsUserEnabled);
            tile.SetState(true);
            Content = tile;
        }
    }
}
