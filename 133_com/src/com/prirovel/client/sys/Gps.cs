/*
 * Location service. Each location request returns a Task that can be cancelled and reports fixes
 * or error codes to GpsNotification. The long overload adds a delay, a loop delay, a repeat count
 * and options, and gps() returns a flag array.
 */
namespace com.prirovel.client.sys
{
    public interface Gps
    {
        bool[] gps();
        Task location(GpsNotification callback, int delay, int loopDelay, int repeatCount, GpsOptions options);
        Task location(GpsNotification callback);
    }

    public interface GpsNotification
    {
        void onLocation(double lat, double lon, double accuracy, long timestamp);
        void onLocationError(int error);
    }

    public struct Gps_Fields
    {
        public const int LOCATION_DISABLED = 1;
        public const int LOCATION_ERROR = 2;
        public const int GPS = 1;
        public const int AGPS = 2;
        public const int CELL = 3;
    }
}
