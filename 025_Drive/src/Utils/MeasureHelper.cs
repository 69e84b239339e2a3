using System;
using System.Globalization;
using Drive.Common.Assets.i18n;
using Drive.Entities;

namespace Drive.Utils
{
    /// <summary>
    /// The dashboard's figures: distances in the user's units, times to and of arrival, speeds.
    /// </summary>
    public static class MeasureHelper
    {
        public static GenericMeasure GetReadableDistanceToDestination(int meters, UnitSystem unit)
        {
            return DistanceHelper.GetReadableDistanceMeasure(Math.Max(0, meters), unit);
        }

        public static GenericMeasure GetReadableElapsedDistance(int meters, UnitSystem unit)
        {
            return DistanceHelper.GetReadableDistanceMeasure(Math.Max(0, meters), unit);
        }

        /// <summary>Seconds to go, as minutes or hours and minutes.</summary>
        public static GenericMeasure GetReadableTimeToDestination(double seconds)
        {
            return TimeHelper.GetReadableMeasure(seconds);
        }

        /// <summary>The clock time after the given seconds from now.</summary>
        public static GenericMeasure GetReadableTimeOfArrival(double seconds, bool fromNow)
        {
            DateTime arrival = (fromNow ? DateTime.Now : DateTime.Today).AddSeconds(Math.Max(0, seconds));
            return TimeFormatter.GetReadableTimeMeasure(arrival);
        }

        /// <summary>A speed given in metres per second, as km/h or mph.</summary>
        public static GenericMeasure GetReadableSpeedMeasure(double metersPerSecond, bool isMetric)
        {
            double value = isMetric ? metersPerSecond * 3.6 : metersPerSecond * 2.236936;
            return new GenericMeasure
            {
                Value = Math.Round(value).ToString(CultureInfo.CurrentCulture),
                Unit = isMetric ? StringResources.wp7_drive_unit_kilometersperhour : StringResources.wp7_drive_unit_milesperhour
            };
        }
    }
}
