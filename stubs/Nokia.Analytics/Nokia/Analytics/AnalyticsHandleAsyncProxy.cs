// Replaces the usage-analytics SDK's AnalyticsHandleAsyncProxy: receives the handle that BeginGetInstanceAsync builds.
using System;

namespace Nokia.Analytics
{
    public sealed class AnalyticsHandleAsyncProxy
    {
        public event Action<AnalyticsHandleAsyncInstanceArgs> HandleConstructionNotification;

        public AnalyticsHandle Handle { get; private set; }

        internal void Complete(AnalyticsHandle handle)
        {
            Handle = handle;
            var handler = HandleConstructionNotification;
            if (handler != null)
            {
                handler(new AnalyticsHandleAsyncInstanceArgs(handle));
            }
        }

        public void Start(string screenName, AnalyticsCustomParameters customParameters = null)
        {
            if (Handle != null)
            {
                Handle.Session.Start(screenName);
            }
        }

        public void Stop(string screenName)
        {
            if (Handle != null)
            {
                Handle.Session.Stop(screenName);
            }
        }

        public void LogUserActivity(string screenName, string eventIdentifier, AnalyticsCustomParameters customParameters = null)
        {
            if (Handle != null)
            {
                Handle.Logging.LogUserActivity(screenName, eventIdentifier, customParameters);
            }
        }
    }
}
