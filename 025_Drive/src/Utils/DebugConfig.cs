using System.Collections.Generic;
using System.Windows.Media.Animation;
using Drive.Services;
using Drive.Services.Interfaces;

namespace Drive.Utils
{
    /// <summary>
    /// Debug switches are kept in settings storage under "debug.*" keys, so their values persist
    /// between runs.
    /// </summary>
    public class DebugConfig
    {
        /// <summary>
        /// The storage service is read once, when the class is first used, so
        /// ApplicationContext.Services must already be set up by then.
        /// </summary>
        private static ISettingsStorageService settingsStorage = ApplicationContext.Services.Storage;

        /// <summary>
        /// Gets or sets whether NMAA logging is enabled
        /// </summary>
        public static bool NMAALoggingEnabled
        {
            get { return settingsStorage.GetValueOrDefault<bool>("debug.loggingEnabled", false); }
            set { settingsStorage.AddOrUpdateValue("debug.loggingEnabled", value); }
        }

        /// <summary>
        /// Gets or sets whether map matcher logging is enabled
        /// </summary>       
        public static bool MapMatcherLogging
        {
            get
            {
                // The getter ignores storage and always returns false. The setter writes
                // "debug.gpsPositionLogging", but reading this property never picks that value up.
                var minutesToKeepLogs = 0;  //Change only here to enable map matcher logging and set how many minutes to keep the logs
                bool isEnabled = minutesToKeepLogs > 0;

                return isEnabled;
            }
            set { settingsStorage.AddOrUpdateValue("debug.gpsPositionLogging", value); }
        }

        /// <summary>
        /// Gets or sets whether device's power and remaining percent are simulated
        /// </summary>
        public static bool SimulateRemainingChargePercent
        {
            get { return settingsStorage.GetValueOrDefault<bool>("debug.simulateRemainingChargePercent", false); }
            set { settingsStorage.AddOrUpdateValue("debug.simulateRemainingChargePercent", value); }
        }

        /// <summary>
        /// Gets or sets whether the reference position icon is shown
        /// </summary>
        public static bool ShowReferencePositionIcon
        {
            get { return settingsStorage.GetValueOrDefault<bool>("debug.showReferenceIcon", false); }
            set { settingsStorage.AddOrUpdateValue("debug.showReferenceIcon", value); }
        }

        /// <summary>
        /// Gets or sets whether the rerouting debug info is shown
        /// </summary>
        public static bool ShowReroutingDebugInfo
        {
            get { return settingsStorage.GetValueOrDefault<bool>("debug.showReroutingDebugInfo", false); }
            set { settingsStorage.AddOrUpdateValue("debug.showReroutingDebugInfo", value); }
        }

        /// <summary>
        /// The value is read from storage once and then cached. The setter refreshes both the
        /// storage and the cache, but a change made straight to storage under this key is not seen
        /// afterwards.
        /// </summary>
        private static bool? pageCounterEnabled = null;
        /// <summary>
        /// Gets or sets whether page counter is enabled
        /// </summary>
        public static bool PageCounterEnabled
        {
            get
            {
                if (pageCounterEnabled == null)
                {
                    pageCounterEnabled = settingsStorage.GetValueOrDefault<bool>("debug.pageCounterEnabled", false);
                }

                return (bool)pageCounterEnabled;
            }
            set
            {
                settingsStorage.AddOrUpdateValue("debug.pageCounterEnabled", value);
                pageCounterEnabled = value;
            }

        }

        /// <summary>
        /// Gets or sets whether the backup MyRoute catalog is enforced
        /// </summary>
        public static bool MyRouteForceBackupCatalogEnabled
        {
            get { return settingsStorage.GetValueOrDefault<bool>("debug.myRouteForceBackupCatalogEnabled", false); }
            set { settingsStorage.AddOrUpdateValue("debug.myRouteForceBackupCatalogEnabled", value); }
        }

        /// <summary>
        /// Gets or sets the easing function for drawer menu animation
        /// </summary>
        public static IEasingFunction DrawerMenuEasingFunction
        {
            // The default is null, which means no easing function has been configured.
            get { return settingsStorage.GetValueOrDefault<IEasingFunction>("debug.DrawerMenuEasingFunction", null); }
            set { settingsStorage.AddOrUpdateValue("debug.DrawerMenuEasingFunction", value); }
        }

        /// <summary>
        /// Gets or sets the minimal duration for drawer menu animation
        /// </summary>
        public static double DrawerMenuMinDuration
        {
            // The value is in milliseconds if it is used as an animation duration. The default
            // minimum is 200 and the default maximum is 600.
            get { return settingsStorage.GetValueOrDefault<double>("debug.DrawerMenuMinDuration", 200.0); }
            set { settingsStorage.AddOrUpdateValue("debug.DrawerMenuMinDuration", value); }
        }

        /// <summary>
        /// Gets or sets the maximal duration for drawer menu animation
        /// </summary>
        public static double DrawerMenuMaxDuration
        {
            get { return settingsStorage.GetValueOrDefault<double>("debug.DrawerMenuMaxDuration", 600.0); }
            set { settingsStorage.AddOrUpdateValue("debug.DrawerMenuMaxDuration", value); }
        }

        /// <summary>
        /// Gets or sets whether logging is enabled for the background agent
        /// </summary>
        public static bool EnableBackgroundAgentLog
        {
            get { return settingsStorage.GetValueOrDefault<bool>("debug.EnableBackgroundAgentLog", false); }
            set { settingsStorage.AddOrUpdateValue("debug.EnableBackgroundAgentLog", value); }
        }

        /// <summary>
        /// Gets or sets whether the background agent should run continuously
        /// </summary>
        public static bool RunBackgroundAgentContinuously
        {
            get { return settingsStorage.GetValueOrDefault<bool>("debug.RunBackgroundAgentContinuously", false); }
            set { settingsStorage.AddOrUpdateValue("debug.RunBackgroundAgentContinuously", value); }
        }
    }
}
