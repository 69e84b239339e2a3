using System;
using System.Collections.Generic;
using Drive.NoA;
using Drive.Services.Debug;
using Drive.Services.Settings;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// Makes the app's services: each property makes its service on first use and keeps it; the
    /// Create methods make a new one each call.
    /// </summary>
    public class ServiceFactory : IServiceFactory
    {
        private readonly Dictionary<string, object> instances = new Dictionary<string, object>();

        private T Get<T>(string name, Func<T> create)
        {
            object instance;
            if (!instances.TryGetValue(name, out instance))
                instances[name] = instance = create();
            return (T)instance;
        }

        public bool HasSingletonInstanceOf(string dependencyProperty)
        {
            return instances.ContainsKey(dependencyProperty);
        }

        private PositioningService PositioningImplementation
        {
            get { return Get("Positioning", () => new PositioningService(GeoWatcherPositionService, AppSettings)); }
        }

        public IPositioningService Positioning { get { return PositioningImplementation; } }
        public ISimplePositioningService GeoWatcherPositionService { get { return Get<ISimplePositioningService>("GeoWatcherPositionService", () => new SimplePositioningService()); } }
        public ISimplePositioningService SensorsPositionService { get { return Get<ISimplePositioningService>("SensorsPositionService", () => new SimplePositioningService()); } }
        public IPositioningLoggingService PositioningLogger { get { return Get<IPositioningLoggingService>("PositioningLogger", () => new PositioningLoggingService()); } }
        public IGuidanceService Guidance { get { return Get<IGuidanceService>("Guidance", () => new GuidanceService(Positioning, GuidanceSettings, CreateRouting, CreateRouteSimulator)); } }
        public ISettingsStorageService Storage { get { return Get<ISettingsStorageService>("Storage", () => new SettingsStorageService()); } }
        public IAppSettingsService AppSettings { get { return Get<IAppSettingsService>("AppSettings", () => new AppSettingsService(Storage)); } }
        public IDaylightInfoService DaylightInfo { get { return Get<IDaylightInfoService>("DaylightInfo", () => new DaylightInfoService()); } }
        public IMapSettingsService MapSettings { get { return Get<IMapSettingsService>("MapSettings", () => new MapSettingsService(Storage, DaylightInfo)); } }
        public IAnalyticsService Analytics { get { return Get<IAnalyticsService>("Analytics", () => new AnalyticsService()); } }
        public ISearchService Search { get { return Get<ISearchService>("Search", () => new SearchService(this)); } }
        public IVoiceService Voice { get { return Get<IVoiceService>("Voice", () => new VoiceService()); } }
        public IGuidanceSettingsService GuidanceSettings { get { return Get<IGuidanceSettingsService>("GuidanceSettings", () => new GuidanceSettingsService(Storage)); } }
        public ISpeedLevelService SpeedLevelObserver { get { return Get<ISpeedLevelService>("SpeedLevelObserver", () => new SpeedLevelService(Positioning)); } }
        public IRecentDestinationsDB RecentsStorage { get { return Get<IRecentDestinationsDB>("RecentsStorage", () => new RecentDestinationsDB()); } }
        public IFavoritesService FavoritesService { get { return Get<IFavoritesService>("FavoritesService", () => new FavoritesService()); } }
        public INetworkInfoService NetworkInfo { get { return Get<INetworkInfoService>("NetworkInfo", () => new NetworkInfoService()); } }
        public IRouteSettingsService RouteSettings { get { return Get<IRouteSettingsService>("RouteSettings", () => new RouteSettingsService(Storage)); } }
        public IMapSensorsService MapSensors { get { return Get<IMapSensorsService>("MapSensors", () => new MapSensorsService(SensorsPositionService)); } }
        public ICountryCodeService CountryCode { get { return Get<ICountryCodeService>("CountryCode", () => new CountryCodeService(this)); } }
        public IBatteryStatusService BatteryStatus { get { return Get<IBatteryStatusService>("BatteryStatus", () => new BatteryStatusService()); } }
        public INoAService NoAService { get { return Get<INoAService>("NoAService", () => new NoAService()); } }
        public ILicenseService LicenseService { get { return Get<ILicenseService>("LicenseService", () => new LicenseService(MccStorage)); } }
        public IMccStorage MccStorage { get { return Get<IMccStorage>("MccStorage", () => new MccStorage(Storage)); } }
        public IMyRouteService MyRoute { get { return Get<IMyRouteService>("MyRoute", () => new MyRouteService(ApplicationContext.Nmaa.GetMyRoute(), Positioning)); } }
        public IMyRouteStorageService MyRouteStorage { get { return Get<IMyRouteStorageService>("MyRouteStorage", () => new MyRouteStorageService()); } }
        public IMyRouteAvailabilityService MyRouteAvailability { get { return Get<IMyRouteAvailabilityService>("MyRouteAvailability", () => new MyRouteAvailabilityService(AppSettings, NetworkInfo, Positioning)); } }
        public IDateTimeService DateTimeService { get { return Get<IDateTimeService>("DateTimeService", () => new DateTimeService()); } }
        public IGpsSimulationService GpsSimulation { get { return Get<IGpsSimulationService>("GpsSimulation", () => new GpsSimulationService(PositioningImplementation)); } }
        public IInAppPurchaseService InAppPurchaser { get { return Get<IInAppPurchaseService>("InAppPurchaser", () => new InAppPurchaseService()); } }
        public ICarLocationAutoSaverService CarLocationAutoSaver { get { return Get<ICarLocationAutoSaverService>("CarLocationAutoSaver", () => new CarLocationAutoSaverService(Positioning, new MyCarLocationStore())); } }
        public ITrafficSettingsService TrafficSettings { get { return Get<ITrafficSettingsService>("TrafficSettings", () => new TrafficSettingsService(Storage)); } }
        public ITrafficService Traffic { get { return Get<ITrafficService>("Traffic", () => new TrafficService(AppSettings, TrafficSettings)); } }

        public IReverseGeoCoder CreateReverseGeoCoder()
        {
            return new ReverseGeoCoder(this);
        }

        public IRoutePositioningSimulator CreateRouteSimulator()
        {
            return new RoutePositioningSimulator(PositioningImplementation);
        }

        public IRoutingService CreateRouting()
        {
            return new RoutingService();
        }
    }
}
