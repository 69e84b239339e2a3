/*
 * Central access point for the app's services. Most services are exposed as properties, including
 * three positioning sources: the full IPositioningService and two ISimplePositioningService
 * providers. Reverse geocoding, route simulation and routing are obtained through Create methods
 * instead. HasSingletonInstanceOf lets callers ask by name whether an instance already exists.
 */
using Drive.NoA;
using Microsoft.Xna.Framework.GamerServices;

namespace Drive.Services.Interfaces
{
    public interface IServiceFactory
    {
        IPositioningService Positioning { get; }
        ISimplePositioningService GeoWatcherPositionService { get; }
        ISimplePositioningService SensorsPositionService { get; }

        IPositioningLoggingService PositioningLogger { get; }

        IGuidanceService Guidance { get; }
        ISettingsStorageService Storage { get; }
        IAppSettingsService AppSettings { get; }
        IDaylightInfoService DaylightInfo { get; }

        IMapSettingsService MapSettings { get; }
        IAnalyticsService Analytics { get; }

        ISearchService Search { get; }

        IVoiceService Voice { get; }

        IGuidanceSettingsService GuidanceSettings { get; }

        ISpeedLevelService SpeedLevelObserver { get; }

        IRecentDestinationsDB RecentsStorage { get; }
        IFavoritesService FavoritesService { get; }

        INetworkInfoService NetworkInfo { get; }

        IRouteSettingsService RouteSettings { get; }
        IMapSensorsService MapSensors { get; }

        ICountryCodeService CountryCode { get; }

        IBatteryStatusService BatteryStatus { get; }
        INoAService NoAService { get; }

        ILicenseService LicenseService { get; }

        IMccStorage MccStorage { get; }

        IMyRouteService MyRoute { get; }

        IMyRouteStorageService MyRouteStorage { get; }

        IMyRouteAvailabilityService MyRouteAvailability { get; }

        IDateTimeService DateTimeService { get; }

        IGpsSimulationService GpsSimulation { get; }

        IInAppPurchaseService InAppPurchaser { get; }

        ICarLocationAutoSaverService CarLocationAutoSaver { get; }

        ITrafficSettingsService TrafficSettings { get; }

        ITrafficService Traffic { get; }

        IReverseGeoCoder CreateReverseGeoCoder();
        IRoutePositioningSimulator CreateRouteSimulator();
        IRoutingService CreateRouting();

        /// <summary>
        /// Takes a string name rather than a type, so callers must pass the name the factory uses
        /// for that service.
        /// </summary>
        bool HasSingletonInstanceOf(string dependencyProperty);
    }
}
