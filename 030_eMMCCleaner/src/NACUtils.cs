/*
 * Sends analytics events and errors to the logging handle held by App.AnalyticsProxy, and does
 * nothing while that handle is null. Events from pages are tagged with CurrentScreen, while the
 * NonUI methods always use the fixed tag "NonUI". MemorySummary uses these for file, RPC and parse
 * failures.
 */
using Nokia.Analytics;

namespace eMMCCleaner
{
    static class NACUtils
    {
        /// <summary>
        /// Screen name attached to page events; MapData sets it in MapData_Loaded, and it stays
        /// null until some page sets it.
        /// </summary>
        public static string CurrentScreen
        {
            get;
            set;
        }

        internal static void LogEvent(string eventName)
        {
            if (App.AnalyticsProxy.Handle != null)
            {
                App.AnalyticsProxy.Handle.Logging.LogUserActivity(CurrentScreen, eventName);
            }
        }

        internal static void LogPageAccessedEvent(string eventName)
        {
            if (App.AnalyticsProxy.Handle != null)
            {
                App.AnalyticsProxy.Handle.Logging.LogUserActivity(CurrentScreen, eventName);
            }
        }

        /// <summary>
        /// Used by MemorySummary so background work is reported under "NonUI" rather than under
        /// whichever page happens to be showing.
        /// </summary>
        internal static void LogNonUIEvent(string eventName)
        {
            if (App.AnalyticsProxy.Handle != null)
            {
                App.AnalyticsProxy.Handle.Logging.LogUserActivity("NonUI", eventName);
            }
        }

        internal static void LogCustomEvent(string eventName, AnalyticsCustomParameters customParameters)
        {
            if (App.AnalyticsProxy.Handle != null)
            {
                App.AnalyticsProxy.Handle.Logging.LogUserActivity("NonUI", eventName, customParameters);
            }
        }

        internal static void LogErrorEvent(string eventName)
        {
            if (App.AnalyticsProxy.Handle != null)
            {
                App.AnalyticsProxy.Handle.Logging.LogError(CurrentScreen, eventName);
            }
        }

        internal static void LogNonUIErrorEvent(string eventName)
        {
            if (App.AnalyticsProxy.Handle != null)
            {
                App.AnalyticsProxy.Handle.Logging.LogError("NonUI", eventName);
            }
        }
    }
}
