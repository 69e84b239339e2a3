/*
 * Provides static map geometry helpers. They cover tile-pyramid scaling (256 pixels at level 0,
 * doubling with each level), ground resolution, microdegree fixed-point conversion, and
 * great-circle bearing and destination-point formulas. CalculateBearing and
 * CalculateDerivedPosition are the building blocks behind the angle helpers and CreateCircle. The
 * private constructor prevents instances.
 */
using System;
using System.Linq;
using Microsoft.Phone.Maps.Controls;
using System.Device.Location;


namespace CyvoTro
{
    public class MapUtils
    {
        public const int MaxZoom = 20;
        public const int MinZoom = 2;
        /// <summary>
        /// This is the equatorial radius of Earth in metres, so every distance passed to these
        /// helpers is in metres.
        /// </summary>
        private const double EarthRadius = 6378137;
        /// <summary>
        /// The bounds of ±85.05112878 are where the square Web Mercator map ends, and latitudes are
        /// clipped to them.
        /// </summary>
        private const double MinLatitude = -85.05112878;
        private const double MaxLatitude = 85.05112878;
        private const double MinLongitude = -180;
        private const double MaxLongitude = 180;
        public const int WidthFactor = 4;

        private MapUtils() { }
        /// <summary>
        /// Clamps n into the range; for example, GClip(90, MinLatitude, MaxLatitude) gives
        /// 85.05112878.
        /// </summary>
        private static double GClip(double n, double minValue, double maxValue)
        {
            return Math.Min(Math.Max(n, minValue), maxValue);
        }

        /// <summary>
        /// Level 1 gives 512 and level 10 gives 262144. Level 23 is the highest that fits in a
        /// uint; at 24 the bits shift out and the result is 0.
        /// </summary>
        public static uint MapSize(int levelOfDetail)
        {
            return (uint)256 << levelOfDetail;
        }
        /// <summary>
        /// Metres per pixel at that latitude. At the equator and level 1 this is 40075016.7 / 512,
        /// about 78271.5.
        /// </summary>
        public static double GroundResolution(double latitude, int levelOfDetail)
        {
            latitude = GClip(latitude, MinLatitude, MaxLatitude);
            return Math.Cos(latitude * Math.PI / 180) * 2 * Math.PI * EarthRadius / MapSize(levelOfDetail);
        }


        /// <summary>
        /// Reads fixed-point microdegrees, so 47123456 becomes 47.123456.
        /// </summary>
        public static double GetDoubleFromLatAndLog(long value)
        {
            return ((double)value) / 1000000;

        }
        /// <summary>
        /// The cast truncates toward zero: -1.2345678 becomes -1234567.8, which becomes -1234567.
        /// </summary>
        public static long GetLongFromDouble(double value)
        {
            return ((long)(value * 1000000));

        }

        public static double DegToRad(double x)
        {
            return (x * Math.PI) / 180;
        }

        public static double RadToDeg(double x)
        {
            return (x * 180) / Math.PI;
        }

        /// <summary>
        /// Both bearings lie in [0, 360), so adding 360 keeps the difference non-negative. For
        /// example, bearings of 90 and 30 give 60, while 30 and 90 give 300.
        /// </summary>
        public static double AngleBetweenCoordinates(GeoCoordinate firstCoord ,GeoCoordinate midCoord ,GeoCoordinate secondCoord)
        {
            double angle1 = CalculateBearing(midCoord, firstCoord);

            double angle2 = CalculateBearing(midCoord, secondCoord);

            double angle = (angle1 - angle2 + 360) % 360;

            return angle;

        }


        /// <summary>
        /// The reference point lies 1000 m away at bearing 90, which is due east under
        /// CalculateDerivedPosition's formula. The result is therefore about (bearing to coord − 90
        /// + 360) % 360: a coord due north gives about 270, and one due south gives about 90.
        /// </summary>
        public static double AngleBetweenMidpointAndCoordinate(GeoCoordinate midCoord, GeoCoordinate coord)
        {
            GeoCoordinate northCoord = MapUtils.CalculateDerivedPosition(midCoord, 1000, 90);


            return AngleBetweenCoordinates(coord , midCoord, northCoord );
            
        }


        /// <summary>
        /// Spherical destination-point formula with distance in metres and bearing in degrees
        /// clockwise from north. For example, 111319.5 m from (0,0) at bearing 90 lands at about
        /// (0,1). The longitude is not wrapped, so it can come out above 180.
        /// </summary>
        public static GeoCoordinate CalculateDerivedPosition(GeoCoordinate source, double distance, double bearing)
        {

            double lat = DegToRad(source.Latitude);
            double lng = DegToRad(source.Longitude);
            double deg = DegToRad(bearing);
            double radianDist = distance / EarthRadius;

            double latitude = Math.Asin(Math.Sin(lat) * Math.Cos(radianDist) + Math.Cos(lat) * Math.Sin(radianDist) * Math.Cos(deg));
            double longitude = lng + Math.Atan2(Math.Sin(deg) * Math.Sin(radianDist) * Math.Cos(lat), Math.Cos(radianDist) - Math.Sin(lat) * Math.Sin(latitude));

            latitude = RadToDeg(latitude);
            longitude = RadToDeg(longitude);

            return new GeoCoordinate(latitude, longitude);

        }

        /// <summary>
        /// Gives the initial great-circle bearing in [0, 360). Only the longitude difference is
        /// converted to radians. From (0,0) to (0,1), y is sin 1° and x is 0, giving 90. Two
        /// identical points give atan2(0,0), which is 0.
        /// </summary>
        public static double CalculateBearing(GeoCoordinate latLong1, GeoCoordinate latLong2)
        {


            double lat1 = DegToRad(latLong1.Latitude);
            double lon1 = latLong1.Longitude;
            double lat2 = DegToRad(latLong2.Latitude);
            double lon2 = latLong2.Longitude;

            double dLon = DegToRad(lon2 - lon1);

            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            double bearing = (RadToDeg(Math.Atan2(y, x)) + 360) % 360;


            return bearing;
        }

        /// <summary>
        /// An empty collection returns a default rectangle, and a single point returns a zero-size
        /// rectangle at that point. For more points, min and max both start at the first location,
        /// so the else-if cannot miss a maximum. Width is the longitude span, so points at 179 and
        /// -179 give a width of 358.
        /// </summary>
        public static LocationRectangle GetLocationsRect(GeoCoordinateCollection locations)
        {
            LocationRectangle rect = new LocationRectangle();
             // make sure the provided list has at least one item          
             if (locations.Count != 0)
             {

                 if (locations.Count == 1)
                 {
                     rect = new LocationRectangle(locations[0],0,0);
                 }
                 else
                 {

                     double minLat = locations[0].Latitude;
                     double minLon = locations[0].Longitude;
                     double maxLat = locations[0].Latitude;
                     double maxLon = locations[0].Longitude;

                     foreach (GeoCoordinate location in locations)
                     {
                         // check latitudes
                         if (location.Latitude < minLat)
                             minLat = location.Latitude;
                         else if (location.Latitude > maxLat)
                             maxLat = location.Latitude;
 
                         // check longitudes
                         if (location.Longitude < minLon)
                             minLon = location.Longitude;
                         else if (location.Longitude > maxLon)
                             maxLon = location.Longitude;
                     } // foreach


                     double width = maxLon - minLon;
                     double height = maxLat - minLat;
 
                     // center location
                     GeoCoordinate center = new GeoCoordinate((0.5 * (maxLat + minLat)), (0.5 * (maxLon + minLon)));
 
                     // create a rect from the center and coordinates
                    rect = new LocationRectangle(center, width, height);

             	} 
             } 
             return rect; 
        }

        /// <summary>
        /// Angles run from 0 to 360 inclusive, which produces 361 points. The last one repeats the
        /// first and closes the ring.
        /// </summary>
        public static GeoCoordinateCollection CreateCircle(GeoCoordinate center, double radius)
        {

            GeoCoordinateCollection circlePoints = new GeoCoordinateCollection();

            for (int angle = 0; angle <= 360; angle++)
            {
                circlePoints.Add(CalculateDerivedPosition(center, radius, angle));
            }
                 

            return circlePoints;


        }


        /// <summary>
        /// GetDistanceTo returns metres, and the boundary counts as inside: a distance equal to
        /// radius returns true.
        /// </summary>
        public static bool IsGeoGeoCoordinateWithinCircle(GeoCoordinate coordinate, GeoCoordinate center, double radius)
        {
            double dist = coordinate.GetDistanceTo(center);
            

            if (dist > radius)
            {
                
                return false;
            }

            return true;

        }


    }
}
