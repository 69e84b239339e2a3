/*
 * Wraps an analytics handle: it creates the handle with app and license details, reconciles
 * logging consent with the app setting, runs the session, and logs user events tagged with the
 * current page's name. A dispatcher timer also sends the statistics repository's entries on a
 * schedule, every 10 minutes normally and every hour after deactivation while not navigating.
 * Start must be called before any other member, because it creates the handle and the timer the
 * rest use; Stop, Activate and Deactivate follow the app lifecycle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Services.Interfaces;
using Nokia.Analytics;
using Nokia.NMAA;

namespace Drive.Services
{
    public class AnalyticsService : IAnalyticsService
    {
        const int MINIMUM_BUNDLE_SIZE = 25;
        const string UNKNOWN_PAGE_NAME = "unknown";

        private AnalyticsHandle analytics;
        private ILicenseService license;
        /// <summary>
        /// Captures the path segment just before ".xaml", e.g. "/Pages/SettingsPage.xaml?x=1" gives
        /// "SettingsPage"; the lazy match cannot cross a "/".
        /// </summary>
        private Regex pageNameRegex = new Regex(@"([^/]+?)(?=\.xaml)");

        public bool HasCentralizedConsent { get; private set; }

        /// <summary>
        /// Central consent turns logging on whatever the app-specific choice is. The setter stores
        /// an app-specific choice only when there is no central consent, so writes are ignored in
        /// that case. The getter needs the handle created by Start.
        /// </summary>
        public bool LoggingEnabled
        {
            get
            {
                return HasCentralizedConsent || analytics.PrivacyInfo.ApplicationSpecificConsent == AnalyticsConsentStatus.ConsentUserAllowed;
            }
            set
            {
                if (!HasCentralizedConsent && analytics != null && analytics.PrivacyInfo != null)
                {
                    analytics.PrivacyInfo.ApplicationSpecificConsent = value ? AnalyticsConsentStatus.ConsentUserAllowed : AnalyticsConsentStatus.ConsentUserDenied;
                }
            }
        }

        public AnalyticsService()
        {
            license = ApplicationContext.Services.LicenseService;
        }

        /// <summary>
        /// Order matters: the handle must exist before consent is read, and central consent must be
        /// known before the app setting is copied into LoggingEnabled, because the setter ignores
        /// writes under central consent. The page name is taken first and used as the session's
        /// start page.
        /// </summary>
        public void Start()
        {
            string currentPageName = GetCurrentPageName();

            SetupAnalyticsHandle();

            CheckCentralizedConsent();

            var appSettings = ApplicationContext.Services.AppSettings;
            if (LoggingEnabled != appSettings.AnalyticsEnabled)
            {
                LoggingEnabled = appSettings.AnalyticsEnabled;
            }

            analytics.Session.Start(currentPageName);

            analytics.Configuration.MinimumBundleSize = MINIMUM_BUNDLE_SIZE;
            analytics.Configuration.ApplicationLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;

            nmaStatsInit();
        }

        /// <summary>
        /// Stops the timer and sends a final statistics batch before the session ends.
        /// </summary>
        public void Stop()
        {
            nmaStatsStop();

            string currentPageName = GetCurrentPageName();
            analytics.Session.Stop(currentPageName);
        }

        public void Activate()
        {
            string currentPageName = GetCurrentPageName();
            // Static activation call; the timer interval is then set back to the foreground
            // interval.
            AnalyticsHandle.Activate(currentPageName);

            nmaStatsActivate();
        }

        public void Deactivate()
        {
            nmaStatsDeactivate();

            string currentPageName = GetCurrentPageName();
            AnalyticsHandle.Deactivate(currentPageName);
        }

        public void LogEvent(string eventName)
        {
            LogEvent(eventName, null);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentNullException when parameterName is null.
        /// </summary>
        public void LogEvent(string eventName, string parameterName, string parameterValue)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add(parameterName, parameterValue);
            LogEvent(eventName, parameters);
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            var customParameters = new AnalyticsCustomParameters();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    customParameters.Add(parameter.Key, parameter.Value);
                }
            }

            // Each event is attributed to the page that is current when it is logged.
            analytics.Logging.LogUserActivity(
                GetCurrentPageName(),
                eventName,
                customParameters);
        }

        private void SetupAnalyticsHandle()
        {
            // Key and name come from app resources; the custom parameters attach the OS version
            // and the license id to the handle.
            string nacAppKey = AppResources.Get<string>("NAC.AppKey");
            string appVersion = ApplicationService.GetCurrentVersionNumber();
            string appName = AppResources.Get<string>("AppInternalName");
            var customParameters = new AnalyticsCustomParameters();
            customParameters.Add("OSVersion", Environment.OSVersion.ToString());
            customParameters.Add("LicenseID", license.LicenseId);

            analytics = AnalyticsHandle.Instance(nacAppKey, appName, appVersion, ClientType.ClientTypePhone, customParameters);
        }

        private string GetCurrentPageName()
        {
            if (ApplicationModel.Instance.CurrentPageUri == null)
            {
                return UNKNOWN_PAGE_NAME;
            }

            string currentPagePath = ApplicationModel.Instance.CurrentPageUri.ToString();
            var match = pageNameRegex.Match(currentPagePath);
            if (!match.Success)
            {
                return UNKNOWN_PAGE_NAME;
            }

            return match.Value;
        }

        private void CheckCentralizedConsent()
        {
            AnalyticsPrivacy.ConfigurationFlags centralConfig = analytics.PrivacyInfo.Configuration;
            // True only when the central-consent bit is set in the privacy configuration flags.
            HasCentralizedConsent = (centralConfig & AnalyticsPrivacy.ConfigurationFlags.CentralConsentAllowed) == AnalyticsPrivacy.ConfigurationFlags.CentralConsentAllowed;
        }

        #region NMA Repositories

        private static string NMAA_STATS_NAME = StatisticsRepository.Instance().NMAA_STATS_NAME;
        private static int NMAA_STATS_INTERVAL_SECONDS = 600; // 10 min
        private static int NMAA_STATS_INTERVAL_BACKGROUND_SECONDS = 3600; // 1h
        private DispatcherTimer nmaStatsTimer;
        /// <summary>
        /// Set at type initialization, so the first batch's dt counts from then and not from Start.
        /// </summary>
        private static int nmaStatsUpdateTimeTicks = Environment.TickCount;

        /// <summary>
        /// Sends one batch at once, so statistics do not wait for the first 10-minute tick.
        /// </summary>
        private void nmaStatsInit()
        {
            nmaStatsTimer = new DispatcherTimer();
            nmaStatsTimer.Interval = TimeSpan.FromSeconds(NMAA_STATS_INTERVAL_SECONDS);
            nmaStatsTimer.Tick += nmaOnStatsTimerTick;

            // Immediately log information
            nmaOnStatsTimerTick(null, null);

            nmaStatsTimer.Start();
        }

        private bool nmaLoggingEnabled()
        {
            return LoggingEnabled;
        }

        private void nmaStatsStop()
        {
            nmaStatsTimer.Stop();
            nmaOnStatsTimerTick(null, null); // final update
        }

        private void nmaStatsActivate()
        {
            nmaStatsTimer.Interval = TimeSpan.FromSeconds(NMAA_STATS_INTERVAL_SECONDS);
        }

        private void nmaStatsDeactivate()
        {
            // While navigating, the foreground interval is kept even after deactivation.
            var isNavigating = ApplicationContext.Services.Guidance.IsNavigating;
            if (!isNavigating)
            {
                nmaStatsTimer.Interval = TimeSpan.FromSeconds(NMAA_STATS_INTERVAL_BACKGROUND_SECONDS);
            }
        }

        private AnalyticsCustomParameters nmaEncodeStatParameters(IStatisticsObject stat)
        {
            var statString = new AnalyticsCustomParameters();

            foreach (var kv in stat.Parameters)
            {
                // Entries whose value is the empty string are left out of the sent parameters.
                if (!kv.Value.Equals(""))
                {
                    statString.Add(kv.Key, kv.Value);
                }
            }
            return statString;
        }

        /// <summary>
        /// Sends each named statistic with its parameters plus "dt", the whole seconds since the
        /// previous completed batch, e.g. 600999 ms gives "600" by integer division. The repository
        /// is cleared and the timestamp reset only after every entry is sent. If logging is
        /// disabled, or an exception is thrown and swallowed, neither happens, so entries remain
        /// and the next dt covers the longer span.
        /// </summary>
        private void nmaOnStatsTimerTick(Object sender, EventArgs args)
        {
            if (nmaLoggingEnabled())
            {
                try
                {
                    var timeNow = Environment.TickCount;
                    var nmaStatsDeltaTimeTicks = timeNow - nmaStatsUpdateTimeTicks;
                    var nmaStatsDeltaTimeSeconds = nmaStatsDeltaTimeTicks / 1000;

                    var stats = StatisticsRepository.Instance().Statistics;
                    foreach (var stat in stats)
                    {
                        var statName = stat.Name;
                        if (statName.Length > 0)
                        {
                            AnalyticsCustomParameters statString = nmaEncodeStatParameters(stat);
                            statString.Add("dt", nmaStatsDeltaTimeSeconds.ToString());
                            analytics.Logging.LogUserActivity(NMAA_STATS_NAME, statName, statString);
                        }
                    }
                    StatisticsRepository.Instance().Clear();

                    nmaStatsUpdateTimeTicks = Environment.TickCount;
                }
                catch (Exception) { }
            }
        }

        #endregion
    }
}
