// Replaces the usage-analytics SDK's AnalyticsHandle: one reporting application's handle. Its session, events and
// screen activations are kept and printed (AnalyticsRecorder), never sent.
using System.Collections.Generic;
using System.Linq;

namespace Nokia.Analytics
{
    public sealed class AnalyticsHandle
    {
        private AnalyticsHandle(AnalyticsInstantiationData data, AnalyticsCustomParameters customParameters)
        {
            Data = data;
            CustomParameters = customParameters ?? new AnalyticsCustomParameters();
            PrivacyInfo = new AnalyticsPrivacy();
            Configuration = new AnalyticsConfigurability();
            Session = new AnalyticsSession(this);
            Logging = new AnalyticsLogging(this);
            AnalyticsContext.IsInitialized = true;
        }

        public enum EventTypes
        {
            ActivityEvent,
            ErrorEvent
        }

        /// <summary>The language reported with events, shared by all handles.</summary>
        public static string ApplicationLanguage { get; set; } = string.Empty;

        public AnalyticsInstantiationData Data { get; private set; }

        public AnalyticsCustomParameters CustomParameters { get; private set; }

        public AnalyticsPrivacy PrivacyInfo { get; private set; }

        public AnalyticsConfigurability Configuration { get; private set; }

        public AnalyticsSession Session { get; private set; }

        public AnalyticsLogging Logging { get; private set; }

        public int MinimumBundleSize
        {
            get { return Configuration.MinimumBundleSize; }
            set { Configuration.MinimumBundleSize = value; }
        }

        public static AnalyticsHandle Instance(string applicationKey, string applicationName, string applicationVersion)
        {
            return Instance(new AnalyticsInstantiationData(applicationKey, applicationName, applicationVersion, ClientType.Phone));
        }

        public static AnalyticsHandle Instance(string applicationKey, string applicationName, string applicationVersion, ClientType clientType, AnalyticsCustomParameters customParameters)
        {
            return new AnalyticsHandle(new AnalyticsInstantiationData(applicationKey, applicationName, applicationVersion, clientType), customParameters);
        }

        public static AnalyticsHandle Instance(AnalyticsInstantiationData data)
        {
            return new AnalyticsHandle(data, null);
        }

        /// <summary>Builds the handle and hands it to the proxy, whose notification runs before this returns.</summary>
        public static void BeginGetInstanceAsync(string applicationKey, string applicationName, string applicationVersion, AnalyticsHandleAsyncProxy proxy)
        {
            BeginGetInstanceAsync(applicationKey, applicationName, applicationVersion, ClientType.Phone, proxy);
        }

        public static void BeginGetInstanceAsync(string applicationKey, string applicationName, string applicationVersion, ClientType clientType, AnalyticsHandleAsyncProxy proxy)
        {
            proxy.Complete(new AnalyticsHandle(new AnalyticsInstantiationData(applicationKey, applicationName, applicationVersion, clientType), null));
        }

        public static void Activate(string screenName)
        {
            AnalyticsRecorder.Record("activate", screenName, null, null);
        }

        public static void Deactivate(string screenName)
        {
            AnalyticsRecorder.Record("deactivate", screenName, null, null);
        }

        public void Start(string screenName)
        {
            Session.Start(screenName);
        }

        public void Stop(string screenName)
        {
            Session.Stop(screenName);
        }

        public void LogEvent(EventTypes eventType, string screenName, string eventIdentifier, Dictionary<string, string> parameters)
        {
            var custom = new AnalyticsCustomParameters();
            if (parameters != null)
            {
                foreach (var pair in parameters)
                {
                    custom[pair.Key] = pair.Value;
                }
            }
            Record(eventType == EventTypes.ErrorEvent ? "error" : "user-activity", screenName, eventIdentifier, custom);
        }

        internal void Record(string kind, string screenName, string eventIdentifier, AnalyticsCustomParameters parameters)
        {
            if (PrivacyInfo.Denied)
            {
                return;
            }
            AnalyticsRecorder.Record(kind + " app=" + Data.ApplicationName, screenName, eventIdentifier, parameters);
        }
    }
}
