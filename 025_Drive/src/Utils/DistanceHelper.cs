/*
 * Formats a distance given in meters as a value string plus a localised unit string, for metric,
 * UK imperial or US imperial display. GetReadableDistanceMeasure first converts the meters to
 * yards or feet where needed. It then passes the distance to one rounding routine per unit system,
 * and each routine picks a short or long unit by size and rounds to coarser steps as the distance
 * grows.
 */
using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.Services;
using Drive.Services.Interfaces;
using System;

namespace Drive.Utils
{
    public static class DistanceHelper
    {
        /// <summary>
        /// METER_IN_FEET and METER_IN_YARDS are the reciprocals of FOOT_IN_METERS and
        /// YARD_IN_METERS. FOOT_IN_MILES and YARD_IN_MILES are 1/5280 and 1/1760.
        /// </summary>
        public const double FOOT_IN_METERS = 0.3048;
        public const double METER_IN_FEET = 3.280839895013123;
        public const double MILE_IN_FEET = 5280;

        public const double FOOT_IN_MILES = 0.0001893939393939394;

        public const double YARD_IN_METERS = 0.9144;
        public const double METER_IN_YARDS = 1.0936132983377078;
        public const double MILE_IN_YARDS = 1760;
        public const double YARD_IN_MILES = 0.0005681818181818182;

        public const double KILOMETERS_IN_MILE = 1.6093;

        public static string UNIT_METERS = StringResources.wp7_drive_unit_meters;
        public static string UNIT_YARDS = StringResources.wp7_drive_unit_yards;
        public static string UNIT_FEET = StringResources.wp7_drive_unit_feet;
        public static string UNIT_KILOMETERS = StringResources.wp7_drive_unit_kilometers;
        public static string UNIT_MILES = StringResources.wp7_drive_unit_miles;


        public static string GetReadableDistance(double distance, UnitSystem unitSystem)
        {
            GenericMeasure info = GetReadableDistanceMeasure(distance, unitSystem);
            // Value and unit are joined with no separator, so any spacing must come from the unit
            // resource.
            return info.Value + info.Unit;
        }

        public static GenericMeasure GetReadableDistanceMeasure(double distance)
        {
            // Reads the unit system from the settings service on every call and applies no minimal
            // resolution.
            IAppSettingsService appSettings = ApplicationContext.Services.AppSettings;
            return GetReadableDistanceMeasure(distance, appSettings.Unit, 0);
        }


        public static GenericMeasure GetReadableDistanceMeasure(double distance, UnitSystem unitSystem, int minimalUnitResolution = 0)
        {
            GenericMeasure ret = null;
            // Negative input yields the placeholder " - " with the short unit of the chosen
            // system. Zero is formatted normally, for example as "0" meters. Any unit system other
            // than Metric and ImperialUK takes the US path in feet.
            if (distance >= 0)
            {
                if (unitSystem == UnitSystem.Metric)
                {
                    ret = RoundMetric(distance, unitSystem, minimalUnitResolution);
                }
                else if (unitSystem == UnitSystem.ImperialUK)
                {
                    //convert from meters to yards
                    distance *= METER_IN_YARDS;
                    ret = RoundImperialUK(distance);
                }
                else
                {
                    //convert from meters to feet
                    distance *= METER_IN_FEET;
                    ret = RoundImperialUS(distance);
                }
            }
            else
            {
                ret = new GenericMeasure()
                {
                    Value = " - ",
                    Unit = GetCurrentShortDistanceUnit(unitSystem)
                };
            }

            return ret;
        }


        private static string GetCurrentShortDistanceUnit(UnitSystem unit)
        {
            switch (unit)
            {
                case UnitSystem.ImperialUS:
                    return UNIT_FEET;
                case UnitSystem.ImperialUK:
                    return UNIT_YARDS;
                case UnitSystem.Metric:
                default:
                    return UNIT_METERS;
            }
        }

        private static string GetCurrentLongDistanceUnit(UnitSystem unitSystem)
            {
            switch (unitSystem)
            {
                case UnitSystem.ImperialUK:
                case UnitSystem.ImperialUS:
                    return UNIT_MILES;
                case UnitSystem.Metric:
                default:
                    return UNIT_KILOMETERS;
            }
        }

        private static GenericMeasure RoundMetric(double meters, UnitSystem unitSystem, int minimalUnitResolution = 0)
        {
            string distanceValueString;
            string distanceUnitString;

            // Below 300 m the result is in whole meters, below 995 m in tens of meters, up to 100
            // km in tenths of a kilometer, and beyond that in whole kilometers. The 995 boundary
            // keeps values that would round to 1000 m out of the meter tiers: 997 m prints "1" km.
            if (meters < 300)
            {
                if (minimalUnitResolution != 0)
                {
                    // Truncates down to a multiple of the resolution before rounding. For example,
                    // 137 m with a resolution of 25 gives (int)5.48 = 5, so 125 m.
                    meters = ((int)(meters / minimalUnitResolution)) * minimalUnitResolution;
                }
                distanceValueString = Math.Round(meters).ToString();
                distanceUnitString = GetCurrentShortDistanceUnit(unitSystem);
            }
            else if (meters < 995)
            {
                distanceValueString = (Math.Round(meters / 10.0) * 10.0).ToString();
                distanceUnitString = GetCurrentShortDistanceUnit(unitSystem);
            }
            else if (meters <= 100000)
            {
                // For 1234 m, 12.34 rounds to 12, and dividing by 10 gives 1.2 km. Math.Round
                // rounds halves to even, and ToString uses the current culture's decimal
                // separator.
                distanceValueString = (Math.Round(meters / 100.0) / 10.0).ToString();
                distanceUnitString = GetCurrentLongDistanceUnit(unitSystem);
            }
            else
            {
                distanceValueString = (Math.Round(meters / 1000.0)).ToString();
                distanceUnitString = GetCurrentLongDistanceUnit(unitSystem);
            }
            return new GenericMeasure()
            {
                Value = distanceValueString,
                Unit = distanceUnitString
            };
        }

        private static GenericMeasure RoundImperialUS(double feet)
        {
            string distanceValueString;
            string distanceUnitString;

            var miles = feet * FOOT_IN_MILES;
            // The switch to miles happens at 0.1 mile, which is 528 feet. For example, 100 m is
            // 328.08 ft, shown as 330 ft, and 400 m is 0.249 mi, shown as 0.2 mi.
            if (miles <= 0.1)
            {
                distanceValueString = (Math.Round(feet / 10) * 10.0).ToString();
                distanceUnitString = GetCurrentShortDistanceUnit(UnitSystem.ImperialUS);
            }
            else if (miles <= 100)
            {
                distanceValueString = (Math.Round(miles * 10.0) / 10.0).ToString();
                distanceUnitString = GetCurrentLongDistanceUnit(UnitSystem.ImperialUS);
            }
            else
            {
                distanceValueString = Math.Round(miles).ToString();
                distanceUnitString = GetCurrentLongDistanceUnit(UnitSystem.ImperialUS);
            }
            return new GenericMeasure()
            {
                Value = distanceValueString,
                Unit = distanceUnitString
            };

        }

        private static GenericMeasure RoundImperialUK(double yards)
        {
            string distanceValueString;
            string distanceUnitString;

            // Yards are rounded to steps of 5 up to 300 and to steps of 10 up to 900. Above that
            // the distance is shown in miles, to one decimal up to 100 miles and as whole miles
            // beyond. For example, 200 m is 218.7 yd, shown as 220 yd, and 2000 m is 1.243 mi,
            // shown as 1.2 mi.
            if (yards <= 300)
            {
                distanceValueString = (Math.Round(yards / 5.0) * 5.0).ToString();
                distanceUnitString = GetCurrentShortDistanceUnit(UnitSystem.ImperialUK);
            }
            else if (yards <= 900)
            {
                distanceValueString = (Math.Round(yards / 10.0) * 10.0).ToString();
                distanceUnitString = GetCurrentShortDistanceUnit(UnitSystem.ImperialUK);
            }
            else
            {
                var miles = yards * YARD_IN_MILES;

                if (miles <= 100)
                {
                    distanceValueString = (Math.Round(miles * 10.0) / 10.0).ToString();
                    ;
                    distanceUnitString = GetCurrentLongDistanceUnit(UnitSystem.ImperialUK);
                }
                else
                {
                    distanceValueString = Math.Round(miles).ToString();
                    distanceUnitString = GetCurrentLongDistanceUnit(UnitSystem.ImperialUK);
                }
            }

            return new GenericMeasure()
            {
                Value = distanceValueString,
                Unit = distanceUnitString
            };
        }
    }
}
