/*
 * Value type pairing an IGeoCoordinates position with a DateTime time stamp.
 */
using System;
using Nokia.NMAA;

namespace Drive.Services.Debug
{
    public struct GpsFixInfo
    {
        public IGeoCoordinates Position;
        public DateTime TimeStamp;
    }
}
