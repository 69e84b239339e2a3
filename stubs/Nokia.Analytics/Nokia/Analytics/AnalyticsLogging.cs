// Replaces the usage-analytics SDK's AnalyticsLogging: the events of a handle, recorded (see AnalyticsRecorder) unless consent was refused.
namespace Nokia.Analytics
{
    public sealed class AnalyticsLogging
    {
        private readonly AnalyticsHandle _handle;

        internal AnalyticsLogging(AnalyticsHandle handle)
        {
            _handle = handle;
        }

        public void LogUserActivity(string screenName, string eventIdentifier, AnalyticsCustomParameters customParameters = null)
        {
            _handle.Record("user-activity", screenName, eventIdentifier, customParameters);
        }

        public void LogDomainActivity(string screenName, string eventIdentifier, AnalyticsCustomParameters customParameters = null)
        {
            _handle.Record("domain-activity", screenName, eventIdentifier, customParameters);
        }

        public void LogError(string screenName, string eventIdentifier, AnalyticsCustomParameters customParameters = null)
        {
            _handle.Record("error", screenName, eventIdentifier, customParameters);
        }
    }
}
