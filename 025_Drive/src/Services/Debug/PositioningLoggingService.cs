/*
 * Writes raw and map-matched positions from three sources to separate NMEA log files through
 * GPSLogger, each tagged with a source label that becomes the file name. The two positioning
 * services are fetched once at construction. Start must receive a non-null map matcher and
 * subscribes to all three sources, and Stop detaches them and stops the watcher. Of the two
 * services, only the watcher is started and stopped here.
 */
using System;
using System.Device.Location;
using System.Runtime.InteropServices.WindowsRuntime;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Services.Debug
{
    public class PositioningLoggingService : IPositioningLoggingService
    {
        ISimplePositioningService geoWatcherService;
        ISimplePositioningService sensorsPositionService;
        IMapMatcherObserver mapMatcher;

        public PositioningLoggingService()
        {
            geoWatcherService = ApplicationContext.Services.GeoWatcherPositionService;
            sensorsPositionService = ApplicationContext.Services.SensorsPositionService;
        }

        /// <summary>
        /// Calling Start twice without Stop attaches each handler twice, so every position is
        /// logged twice.
        /// </summary>
        public void Start(IMapMatcherObserver mapMatcher)
        {
            this.mapMatcher = mapMatcher;
            mapMatcher.PropertyChanged += OnMapMatcherPropertyChanged;

            sensorsPositionService.PositionChanged += OnSensorsPositionChanged;
            geoWatcherService.PositionChanged += OnGeoWatcherPositionChanged;
            geoWatcherService.Start();
        }

        public void Stop()
        {
            if (mapMatcher != null)
                mapMatcher.PropertyChanged -= OnMapMatcherPropertyChanged;
            sensorsPositionService.PositionChanged -= OnSensorsPositionChanged;
            geoWatcherService.PositionChanged -= OnGeoWatcherPositionChanged;
            geoWatcherService.Stop();
        }

        /// <summary>
        /// Only the Location and InputLocation property names are logged; any other change is
        /// ignored.
        /// </summary>
        private void OnMapMatcherPropertyChanged(string propName)
        {
            if (propName == "Location")
            {
                GPSLogger.LogLocation(mapMatcher.Location.ToSystemCoordinates(), "MapMatchedPosition");
            }
            else if (propName == "InputLocation")
            {
                GPSLogger.LogLocation(mapMatcher.InputLocation.ToSystemCoordinates(), "MapMatcherInputPosition");
            }
        }

        private void OnSensorsPositionChanged(object sender, EventArgs<GeoCoordinate> e)
        {
            GPSLogger.LogLocation(e.Value, "NMAASensorPosition");
        }

        private void OnGeoWatcherPositionChanged(object sender, EventArgs<GeoCoordinate> e)
        {
            GPSLogger.LogLocation(e.Value, "GeoCoordinateWatcher");
        }
    }
}
