using System;
using Drive.Common.Controls;

namespace Drive.Entities
{
    /// <summary>
    /// What the commute tile in the menu shows: the destination, the times and the warnings.
    /// </summary>
    public class MyRouteMenuTileInfo
    {
        public bool HasCommute { get; set; }
        public string DestinationName { get; set; }
        public TimeSpan EstimatedTime { get; set; }
        public TimeSpan TravelTime { get; set; }
        public WarningLevel Warning { get; set; }
        public bool IsOnline { get; set; }
        public bool GPSEnabled { get; set; }
        public bool IsUserEnabled { get; set; }
    }
}
