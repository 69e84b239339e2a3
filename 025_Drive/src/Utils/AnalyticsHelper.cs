using System;
using System.Collections.Generic;
using System.Windows.Navigation;

namespace Drive.Utils
{
    /// <summary>
    /// The analytics event of the app's start: how it was started and with which settings.
    /// </summary>
    public static class AnalyticsHelper
    {
        public static void LogStartupSettingsEvent(NavigationMode mode, Uri uri)
        {
            var services = ApplicationContext.Services;
            if (!services.AppSettings.AnalyticsEnabled)
                return;
            services.Analytics.LogEvent("App_started", new Dictionary<string, string>
            {
                { "Mode", mode.ToString() },
                { "Launch", uri == null ? "" : uri.OriginalString.Contains("_default") || uri.OriginalString.Contains("Protocol") ? "link" : "tile" },
                { "Units", services.AppSettings.Unit.ToString() },
                { "Online", services.AppSettings.Online.ToString() }
            });
        }
    }
}
