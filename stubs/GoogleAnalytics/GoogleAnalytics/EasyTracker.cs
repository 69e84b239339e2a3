// Replaces the Google Analytics SDK's EasyTracker: the application's default Tracker (no tracking id is configured here).
namespace GoogleAnalytics
{
    public static class EasyTracker
    {
        public static Tracker GetTracker()
        {
            return AnalyticsEngine.Current.GetTracker(string.Empty);
        }
    }
}
