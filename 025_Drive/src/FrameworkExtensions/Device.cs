using System.Device.Location;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// Facts of the phone the app runs on.
    /// </summary>
    public static class Device
    {
        /// <summary>The phone runs Windows Phone 8 (the engine's route element and maneuver data is there).</summary>
        public static bool HasApolloBuild
        {
            get { return true; }
        }

        public static ScreenResolution Resolution
        {
            get { return ScreenResolutionHelper.CurrentResolution; }
        }

        /// <summary>The phone's last known position.</summary>
        public static GeoCoordinate Location
        {
            get { return ApplicationContext.Services.Positioning.Position; }
        }
    }
}
