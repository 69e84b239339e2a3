/*
 * Keeps the route options, a route type plus six allow flags, in memory, loaded from settings
 * storage when constructed. The property setters mark HasChanges only when a value really changes.
 * SaveAsDefaults writes the current values back to storage, and RestoreDefaults reloads the stored
 * ones, discarding unsaved edits.
 */
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Services.Settings
{
    public class RouteSettingsService : IRouteSettingsService
    {
        /// <summary>
        /// These key strings identify the stored values; renaming one, including the TUNNELL
        /// spelling, leaves earlier saved values unread, so the load default is used instead.
        /// </summary>
        const string ROUTE_TYPE_KEY = "RouteSettings.RouteType";
        const string FERRY_KEY = "RouteSettings.Ferry";
        const string MOTORWAY_KEY = "RouteSettings.Motorway";
        const string RAIL_FERRY_KEY = "RouteSettings.RailFerry";
        const string TOLL_ROAD_KEY = "RouteSettings.TollRoad";
        const string TUNNELL_KEY = "RouteSettings.Tunnell";
        const string UNPAVED_ROAD_KEY = "RouteSettings.UnpavedRoad";

        TRouteType routeType;
        bool allowFerries;
        bool allowMotorways;
        bool allowRailFerries;
        bool allowTollRoads;
        bool allowTunnels;
        bool allowUnpavedRoads;

        ISettingsStorageService settingsStorage;

        public RouteSettingsService()
            : this(ApplicationContext.Services.Storage)
        { }

        /// <summary>
        /// Loading runs in the constructor, so the storage must be ready before this service is
        /// created.
        /// </summary>
        public RouteSettingsService(ISettingsStorageService settingsStorage)
        {
            this.settingsStorage = settingsStorage;
            LoadSettings();
        }

        public TRouteType RouteType
        {
            get
            {
                return routeType;
            }
            set
            {
                // The equality check keeps HasChanges false when a caller writes the value already
                // held; the same pattern repeats in each setter below.
                if (routeType != value)
                {
                    routeType = value;
                    HasChanges = true;
                }
            }
        }

        public bool AllowFerries
        {
            get
            {
                return allowFerries;
            }
            set
            {
                if (allowFerries != value)
                {
                    allowFerries = value;
                    HasChanges = true;
                }
            }
        }

        public bool AllowMotorways
        {
            get
            {
                return allowMotorways;
            }
            set
            {
                if (allowMotorways != value)
                {
                    allowMotorways = value;
                    HasChanges = true;
                }
            }
        }

        public bool AllowRailFerries
        {
            get
            {
                return allowRailFerries;
            }
            set
            {
                if (allowRailFerries != value)
                {
                    allowRailFerries = value;
                    HasChanges = true;
                }
            }
        }

        public bool AllowTollRoads
        {
            get
            {
                return allowTollRoads;
            }
            set
            {
                if (allowTollRoads != value)
                {
                    allowTollRoads = value;
                    HasChanges = true;
                }
            }
        }

        public bool AllowTunnels
        {
            get
            {
                return allowTunnels;
            }
            set
            {
                if (allowTunnels != value)
                {
                    allowTunnels = value;
                    HasChanges = true;
                }
            }
        }

        public bool AllowUnpavedRoads
        {
            get
            {
                return allowUnpavedRoads;
            }
            set
            {
                if (allowUnpavedRoads != value)
                {
                    allowUnpavedRoads = value;
                    HasChanges = true;
                }
            }
        }

        /// <summary>
        /// True only when all six allow flags are set; the route type plays no part.
        /// </summary>
        public bool AllSettingsOn
        {
            get
            {
                return AllowFerries
                    && AllowMotorways
                    && AllowRailFerries
                    && AllowTollRoads
                    && AllowTunnels
                    && AllowUnpavedRoads;
            }
        }

        /// <summary>
        /// This class only ever sets it to true; neither SaveAsDefaults nor RestoreDefaults clears
        /// it.
        /// </summary>
        public bool HasChanges
        {
            get;
            set;
        }

        public void EnableAll()
        {
            // The chained assignment runs right to left through each setter, so HasChanges becomes
            // true only if at least one flag was false.
            AllowFerries
                = AllowMotorways
                = AllowRailFerries
                = AllowTollRoads
                = AllowTunnels
                = AllowUnpavedRoads
                = true;
        }

        public void SaveAsDefaults()
        {
            // The route type is stored as its int value, matching the int read in LoadSettings.
            settingsStorage.AddOrUpdateValue(ROUTE_TYPE_KEY, (int)RouteType);
            settingsStorage.AddOrUpdateValue(FERRY_KEY, AllowFerries);
            settingsStorage.AddOrUpdateValue(MOTORWAY_KEY, AllowMotorways);
            settingsStorage.AddOrUpdateValue(RAIL_FERRY_KEY, AllowRailFerries);
            settingsStorage.AddOrUpdateValue(TOLL_ROAD_KEY, AllowTollRoads);
            settingsStorage.AddOrUpdateValue(TUNNELL_KEY, AllowTunnels);
            settingsStorage.AddOrUpdateValue(UNPAVED_ROAD_KEY, AllowUnpavedRoads);
        }

        /// <summary>
        /// LoadSettings writes the fields directly and bypasses the setters, so HasChanges keeps
        /// whatever value it had.
        /// </summary>
        public void RestoreDefaults()
        {
            LoadSettings();
        }

        void LoadSettings()
        {
            // Missing keys fall back to defaults: route type 0, toll roads and unpaved roads
            // disallowed, the other four allowed. On a fresh install AllSettingsOn is therefore
            // false.
            routeType = (TRouteType)settingsStorage.GetValueOrDefault<int>(ROUTE_TYPE_KEY, 0);
            allowFerries = settingsStorage.GetValueOrDefault<bool>(FERRY_KEY, true);
            allowMotorways = settingsStorage.GetValueOrDefault<bool>(MOTORWAY_KEY, true);
            allowRailFerries = settingsStorage.GetValueOrDefault<bool>(RAIL_FERRY_KEY, true);
            allowTollRoads = settingsStorage.GetValueOrDefault<bool>(TOLL_ROAD_KEY, false);
            allowTunnels = settingsStorage.GetValueOrDefault<bool>(TUNNELL_KEY, true);
            allowUnpavedRoads = settingsStorage.GetValueOrDefault<bool>(UNPAVED_ROAD_KEY, false);
        }
    }
}
