// Replaces the usage-analytics SDK's AnalyticsInstantiationData: what identifies the reporting application.
namespace Nokia.Analytics
{
    public sealed class AnalyticsInstantiationData
    {
        public AnalyticsInstantiationData(string applicationKey, string applicationName, string applicationVersion, ClientType clientType)
        {
            ApplicationKey = applicationKey;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
            ClientType = clientType;
        }

        public string ApplicationKey { get; private set; }

        public string ApplicationName { get; private set; }

        public string ApplicationVersion { get; private set; }

        public ClientType ClientType { get; private set; }
    }
}
