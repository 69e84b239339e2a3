// Replaces the usage-analytics SDK's AnalyticsSession: the start and stop of a usage session, recorded.
namespace Nokia.Analytics
{
    public sealed class AnalyticsSession
    {
        private readonly AnalyticsHandle _handle;

        internal AnalyticsSession(AnalyticsHandle handle)
        {
            _handle = handle;
        }

        public bool IsStarted { get; private set; }

        public void Start(string screenName)
        {
            IsStarted = true;
            _handle.Record("session-start", screenName, null, null);
        }

        public void Stop(string screenName)
        {
            IsStarted = false;
            _handle.Record("session-stop", screenName, null, null);
        }
    }
}
