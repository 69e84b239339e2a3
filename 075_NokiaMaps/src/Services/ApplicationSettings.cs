namespace Nokia.Maps.Services
{
    using Nokia.Maps.OneWorld;
    using System;
    using System.ComponentModel;
    using System.Device.Location;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization.Json;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Application settings
    /// </summary>    
    public class ApplicationSettings : INotifyPropertyChanged
    {        
        /// <summary>
        /// Every storage key starts with this prefix. Renaming the prefix or any key string leaves
        /// values saved under the old key unreachable, and the getter falls back to its default.
        /// </summary>
        private const string SettingsKey = "AppSettings.";

        public const string FavoritesOnMapEnabledProperty = "FavoritesOnMapEnabled";
        public const string AutoSyncFavoritesEnabledProperty = "AutoSyncFavoritesEnabled";

        public const string SimulateGpsProperty = "SimulateGps";
        
        /// <summary>
        /// This is only the change-notification name. The value itself is stored under
        /// UsageAcceptedKey, not under a key built from this string.
        /// </summary>
        public const string FTUAcceptedProperty = "FTUAccepted";

        #region Private member variables.
        private const string ConfigurationFileKey = SettingsKey + "ConfigurationFile";
        private const string DebugFpsCounterKey = SettingsKey + "DebugFpsCounter";
        private const string DebugRedrawRegionsKey = SettingsKey + "DebugRedrawRegions";
        private const string DebugCacheVisualisationKey = SettingsKey + "DebugCacheVisualisation";
        private const string DebugMemoryCounterKey = SettingsKey + "DebugMemoryCounter";
        private const string DebugNumberARFavoritesKey = SettingsKey + "DebugNumberARFavorites";
        private const string DebugAroundResultsCountKey = SettingsKey + "DebugAroundResultsCount";
        
        private const string SimulateGuidanceKey = SettingsKey + "SimulateGuidance";
        private const string GuidanceMapMatcherKey = SettingsKey + "GuidanceMapMatcher";

        private const string IgnoreNPSDateKey = SettingsKey + "IgnoreNPSDate";
        private const string NPSBackendTypeKey = SettingsKey + "NPSBackendType";

        /// <summary>
        /// This key backs FTUAccepted even though the key text says "UsageAccepted". Keep the
        /// string as it is, or existing acceptance is lost and the terms show again.
        /// </summary>
        private const string UsageAcceptedKey = SettingsKey + "UsageAccepted";
        private const string LastAbroadNotificationKey = SettingsKey + "LastAbroadNotification";
        /// <summary>
        /// These keys are built from the public property-name constants. Renaming either constant
        /// also changes where the value is stored.
        /// </summary>
        private const string FavoritesOnMapEnabledKey = SettingsKey + FavoritesOnMapEnabledProperty;
        private const string AutoSyncFavoritesEnabledKey = SettingsKey + AutoSyncFavoritesEnabledProperty;
        private const string MapThemeColorKey = SettingsKey + "MapThemeColor";
        private const string DebugDeleteStorageKey = SettingsKey + "DebugDeleteStorage";
        private const string DebugDeleteStorageSettingsKey = SettingsKey + "DebugDeleteStorageSettings";
        /// <summary>
        /// The stored key text ("DisableSCBEenabler") differs in case from the constant name. Only
        /// the string matters for stored data.
        /// </summary>
        private const string DisableMELSANOREnablerKey = SettingsKey + "DisableSCBEenabler";
		private const string LastWhatsNewVersionKey = SettingsKey + "LastWhatsNewVersion";
        private const string LastFTUVersionKey = SettingsKey + "LastFTUVersion";
        
        private const string LastPlacesAssetsVersionKey = SettingsKey + "LastPlacesAssetsVersion";
        private const string OfflineDataTravelTipShownKey = SettingsKey + "OfflineDataTravelTipShown";

        /// <summary>
        /// The key text uses "Ar" while the constant uses "AR". Keep the string unchanged to keep
        /// existing values.
        /// </summary>
        private const string ShowARInfobubbleAtStartupKey = SettingsKey + "ShowArInfobubbleAtStartup";

        private const string ShowCollectionsFTUKey = SettingsKey + "ShowCollectionsFTU";        

        private const string SortCollectionsByKey = SettingsKey + "SortCollectionsBy";
        
        private const string UserPositioningEnabledKey = SettingsKey + "UserPositioningEnabled";

        private const string UnsortedCollectionLastModificationDateKey = SettingsKey + "UnsortedCollectionLastModificationDate";

        private const string AdsUserIdKey = SettingsKey + "AdsUserId";

        private readonly SerializableSettings serializableSettings;               
        #endregion

        public ApplicationSettings(byte[] bytes)
        {
            this.serializableSettings = new SerializableSettings(bytes);
        }

        public ApplicationSettings()
        {
            this.serializableSettings = new SerializableSettings();
        }

        #region public properties
        /// <summary>
        /// Raised when a propert changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is not persisted, unlike LastWhatsNewVersion. It resets to 0 on each new instance
        /// and is not included in Serialize().
        /// </summary>
        public int WhatsNewPageVersion { get; set; }


        public bool ShowArInfobubbleAtStartup
        {
            // Each getter returns its second argument only when nothing is stored under the key.
            get { return serializableSettings.GetValue(ShowARInfobubbleAtStartupKey, true); }
            set { serializableSettings.SetValue(ShowARInfobubbleAtStartupKey, value); }
        }

        /// <summary>
        /// Specifies if on guidance, if simulated route must be used instead of
        /// navigating using GPS signal. 
        /// </summary>
        public bool SimulateGuidance
        {
            get { return serializableSettings.GetValue(SimulateGuidanceKey, false); }
            set { serializableSettings.SetValue(SimulateGuidanceKey, value); }
        }

        /// <summary>
        /// Specifies if map matching must be applied to
        /// live route info
        /// </summary>
        public bool GuidanceMapMatcher
        {
            get { return serializableSettings.GetValue(GuidanceMapMatcherKey, true); }
            set { serializableSettings.SetValue(GuidanceMapMatcherKey, value); }
        }

        /// <summary>
        /// Specifies the map theme color. 
        /// </summary>
        public Color MapThemeColor
        {
            get { return serializableSettings.GetValue(MapThemeColorKey, Colors.Black); }
            set
            {
                serializableSettings.SetValue(MapThemeColorKey, value);
                // The name is passed explicitly, so it must match the property name exactly. Bound
                // views refresh only for the few properties that raise this. The event fires even
                // when the new value equals the old one.
                OnPropertyChanged("MapThemeColor");
            }
        }

        /// <summary>
        /// Specifies the number of results to be displayed in DiscoverHereView 
        /// </summary>
        public int DebugAroundResultsCount
        {
            get
            {
                // The default depends on the device: 25 on low-memory devices, 40 otherwise. Once
                // any value is set, the stored number wins on every device.
                int defaultValue = Helper.IsLowMemoryDevice() ? 25 : 40;
                return serializableSettings.GetValue(DebugAroundResultsCountKey, defaultValue);
            }
            set { serializableSettings.SetValue(DebugAroundResultsCountKey, value);}
        }
      
        /// <summary>
        /// Debug setting designed to enable/disable the display of map tiles loaded from network.
        /// </summary>
        public bool DebugCacheVisualisation
        {
            get { return serializableSettings.GetValue(DebugCacheVisualisationKey, false); }
            set { serializableSettings.SetValue(DebugCacheVisualisationKey, value); }
        }
        
        /// <summary>
        /// Debug setting designed to enable/disable redraw regions display.
        /// </summary>
        public bool DebugRedrawRegions
        { 
            get { return serializableSettings.GetValue(DebugRedrawRegionsKey, false); }
            set { serializableSettings.SetValue(DebugRedrawRegionsKey, value); }
        }

        /// <summary>
        /// Debug setting designed to enable/disable the frame counter.
        /// </summary>
        public bool DebugFpsCounter
        { 
            // Unlike the other debug flags, the frame counter defaults to on.
            get { return serializableSettings.GetValue(DebugFpsCounterKey, true); }
            set { serializableSettings.SetValue(DebugFpsCounterKey, value); }
        }

        /// <summary>
        /// Debug setting designed to enable/disable the application memory usage counter.
        /// </summary>
        public bool DebugMemoryCounter
        {
            get { return serializableSettings.GetValue(DebugMemoryCounterKey, false); }
            set { serializableSettings.SetValue(DebugMemoryCounterKey, value); }
        }
        
        /// <summary>
        /// Sets/gets the xml file with the application configuration.
        /// When the value is read from the serializable settings, the default
        /// value points to 'AppSettingsProduction', the release configuration file.
        /// </summary>
        public string ConfigurationFile
        {
            get
            {
                // This production configuration name is used until another file name is stored.
                string defaultValue = "AppSettingsProduction";
                return serializableSettings.GetValue(ConfigurationFileKey, defaultValue);
            }
            set { serializableSettings.SetValue(ConfigurationFileKey, value); }
        }

        /// <summary>
        /// Debug setting designed to erase all locally stored persisted data
        /// </summary>
        public bool DebugDeleteStorage
        {
            get { return serializableSettings.GetValue(DebugDeleteStorageKey, false); }
            set { serializableSettings.SetValue(DebugDeleteStorageKey, value); }
        }

        /// <summary>
        /// Debug setting designed to delete the application settings on the next app startup
        /// </summary>
        public bool DebugDeleteStorageSettings
        {
            get { return serializableSettings.GetValue(DebugDeleteStorageSettingsKey, false); }
            set { serializableSettings.SetValue(DebugDeleteStorageSettingsKey, value); }
        }

        /// <summary>
        /// Gets/Sets the number of Favorites to be displayed in AR
        /// </summary>
        public int DebugNumberARFavorites
        {
            get { return serializableSettings.GetValue(DebugNumberARFavoritesKey, 25); }
            set { serializableSettings.SetValue(DebugNumberARFavoritesKey, value); }
        }

        /// <summary>
        /// Returns a bool indicating if the usage terms are accepted
        /// </summary>
        public bool FTUAccepted
        {
            get{ return serializableSettings.GetValue(UsageAcceptedKey, false);}
            set 
            {
                serializableSettings.SetValue(UsageAcceptedKey, value);
                // The public constant is raised here, so subscribers can compare the changed name
                // against FTUAcceptedProperty.
                OnPropertyChanged(FTUAcceptedProperty);
            }
        }

        /// <summary>
        /// Returns the time of the last notification when user location is detected abroad
        /// </summary>
        public DateTime LastAbroadNotification
        {

            get
            {
                // DateTime.MinValue means no abroad notification has been recorded yet.
                return serializableSettings.GetValue(LastAbroadNotificationKey, DateTime.MinValue);
            }
            set
            {
                serializableSettings.SetValue(LastAbroadNotificationKey, value);
            }
        }

        /// <summary>
        /// Set to true to ignore nps date check
        /// </summary>
        public bool IgnoreNPSDate
        {
            get { return serializableSettings.GetValue(IgnoreNPSDateKey, false); }
            set { serializableSettings.SetValue(IgnoreNPSDateKey, value); }
        }

        /// <summary>
        /// Set to 0 for getting the location from the old NPS, 1 for the new NPS.
        /// </summary>
        public int NPSBackendType
        {
            // When nothing is stored, the value is 1.
            get { return serializableSettings.GetValue(NPSBackendTypeKey, 1); }
            set { serializableSettings.SetValue(NPSBackendTypeKey, value); }
        }

        /// <summary>
        /// Disable the melsanor enabler application 
        /// </summary>
        public bool DisableSCBEenabler
        {
            get { return serializableSettings.GetValue(DisableMELSANOREnablerKey, false); }
            set { serializableSettings.SetValue(DisableMELSANOREnablerKey, value); }
        }

        /// <summary>
        /// Specifies if favorites are displayed on map or not
        /// </summary>
        public bool FavoritesOnMapEnabled
        {
            get { return serializableSettings.GetValue(FavoritesOnMapEnabledKey, true); }
            set 
            {
                serializableSettings.SetValue(FavoritesOnMapEnabledKey, value);
                OnPropertyChanged(FavoritesOnMapEnabledProperty);
            }
        }

        /// <summary>
        /// Specifies if automatic sync with remote favorites is enabled
        /// </summary>
        public bool AutoSyncFavoritesEnabled
        {
            get { return serializableSettings.GetValue(AutoSyncFavoritesEnabledKey, true); }
            set 
            { 
                serializableSettings.SetValue(AutoSyncFavoritesEnabledKey, value);
                OnPropertyChanged(AutoSyncFavoritesEnabledProperty);
            }
        }

		/// <summary>
        /// Gets or sets the last shown version of the What's New Page
        /// </summary>
        public int LastWhatsNewVersion
        {
            // The default of -1 is below any non-negative page version, so a fresh install treats
            // every version as not yet shown.
            get { return serializableSettings.GetValue(LastWhatsNewVersionKey, -1); }
            set
            {
                serializableSettings.SetValue(LastWhatsNewVersionKey, value);
                OnPropertyChanged("LastWhatsNewVersion");
            }
        }

        /// <summary>
        /// Gets or sets the last shown version of the FTU page
        /// </summary>
        public int LastFTUVersion
        {
            get { return serializableSettings.GetValue(LastFTUVersionKey, -1); }
            set { serializableSettings.SetValue(LastFTUVersionKey, value); }
        }
        
        /// <summary>
        /// Gets or sets the version of the asset loaded on memory.
        /// </summary>
        public string LastPlacesAssetInstalled
        {
            // An empty string means no places asset version has been recorded.
            get { return serializableSettings.GetValue(LastPlacesAssetsVersionKey, string.Empty); }
            set { serializableSettings.SetValue(LastPlacesAssetsVersionKey, value); }
        }

        /// <summary>
        /// A unique ID generated from the hardware suite
        /// </summary>
        public string DeviceUniqueIndentifier
        {
            get
            {
                // This is computed on every read and never cached or stored. The empty string is
                // what callers get whenever the id cannot be read.
                string id = string.Empty;

                try
                {
                    // A null result makes the Select below throw, and the catch turns that into
                    // the empty id as well.
                    byte[] rawId = (byte[])Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceUniqueId");

                    // Each byte becomes two uppercase hex digits joined by dashes. For example,
                    // bytes 0x0A, 0xFF, 0x03 give "0A-FF-03".
                    id = string.Join("-", rawId.Select(x => x.ToString("X2")));
                }
                catch (Exception)
                {
                }

                return id;
            }
        }

        /// <summary>
        /// Gets or sets whether the user was already informed. 
        /// </summary>
        public bool OfflineDataTravelTipShown
        {
            get { return serializableSettings.GetValue(OfflineDataTravelTipShownKey, false); }
            set { serializableSettings.SetValue(OfflineDataTravelTipShownKey, value); }
        }

        /// <summary>
        /// Gets or sets whether or not collection ftu is shown
        /// </summary>
        public bool ShowCollectionsFTU
        {
            get { return serializableSettings.GetValue(ShowCollectionsFTUKey, true); }
            set { serializableSettings.SetValue(ShowCollectionsFTUKey, value); }
        }        

        /// <summary>
        ///  Gets or sets the value by how sort the collections document
        /// </summary>
        public int SortCollectionsBy
        {
            get { return serializableSettings.GetValue(SortCollectionsByKey, 0); }
            set { serializableSettings.SetValue(SortCollectionsByKey, value); }
        }
        
        /// <summary>
        /// Gets or sets whether user positioning is enabled/disable
        /// </summary>
        public bool IsUserPositioningEnabled
        {
            get { return serializableSettings.GetValue(UserPositioningEnabledKey, true); }
            set { serializableSettings.SetValue(UserPositioningEnabledKey, value); }
        }

        /// <summary>
        /// Gets or sets the "Unsorted" collection group last modification date
        /// </summary>
        public DateTime UnsortedCollectionLastModificationDate
        {
            // DateTime.MinValue means no modification date has been stored for the "Unsorted"
            // group.
            get { return serializableSettings.GetValue(UnsortedCollectionLastModificationDateKey, DateTime.MinValue); }
            set { serializableSettings.SetValue(UnsortedCollectionLastModificationDateKey, value); }
        }

        /// <summary>
        /// Gets or sets the audience user id
        /// </summary>
        public string AdsUserId
        {
            // This class never generates an id, so the value stays empty until one is set.
            get { return serializableSettings.GetValue(AdsUserIdKey, string.Empty); }
            set { serializableSettings.SetValue(AdsUserIdKey, value); }
        }

        #endregion

        /// <summary>
        /// The returned bytes are meant for the ApplicationSettings(byte[]) constructor to restore
        /// these values. WhatsNewPageVersion and the device id are not part of them.
        /// </summary>
        public virtual byte[] Serialize()
        {
            return serializableSettings.Serialize();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot cause a NullReferenceException.
            var propertyChangedLocal = PropertyChanged;
            if (propertyChangedLocal != null)
            {
                propertyChangedLocal(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
