using System;
using System.Device.Location;

namespace Drive.Controls
{
    /// <summary>
    /// The position the user picked on the map.
    /// </summary>
    public class PickFromMapEventArgs : EventArgs
    {
        public PickFromMapEventArgs(GeoCoordinate position)
        {
            Position = position;
        }

        public GeoCoordinate Position { get; private set; }
    }
}
