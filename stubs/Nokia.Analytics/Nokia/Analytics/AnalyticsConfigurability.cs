// Replaces the usage-analytics SDK's AnalyticsConfigurability: bundling and language settings of a handle.
namespace Nokia.Analytics
{
    public sealed class AnalyticsConfigurability
    {
        internal AnalyticsConfigurability()
        {
            ApplicationLanguage = string.Empty;
        }

        public int MinimumBundleSize { get; set; }

        public int MaximumBundlesInCache { get; set; }

        public string ApplicationLanguage { get; set; }
    }
}
