using System;
using Nokia.NMAA;

namespace Drive.Controls
{
    /// <summary>
    /// The position the user picked on the map.
    /// </summary>
    public class PickFromMapEventArgs : EventArgs
    {
        public PickFromMapEventArgs(IGeoCoordinates position)
        {
            Position = position;
        }

        public IGeoCoordinates Position { get; private set; }
    }
}
