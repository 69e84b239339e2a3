using System;

namespace Alrovia.Foundation.Locationing
{
    /// <summary>
    /// Coordinates as the services take them: whole numbers of 1e-5 degree (60.17 is 6017000).
    /// </summary>
    public static class BasicGeoMath
    {
        public const double CoordinateScale = 100000;

        public static int ConvertCoordinate2Int(double coordinate)
        {
            return (int)Math.Round(coordinate * CoordinateScale);
        }
    }
}
