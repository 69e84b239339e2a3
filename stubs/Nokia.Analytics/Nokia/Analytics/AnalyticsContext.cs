// Replaces the usage-analytics SDK's AnalyticsContext: whether an analytics handle was set up in this process.
namespace Nokia.Analytics
{
    public static class AnalyticsContext
    {
        public static bool IsInitialized { get; internal set; }
    }
}
