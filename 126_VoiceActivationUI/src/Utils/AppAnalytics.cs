/*
 * Wraps the Nokia Analytics library in a single lazily created instance that logs user activity
 * events, each tagged with the current screen name. Start and Activate each build a new async
 * proxy and attach a construction handler. They then request a handle using the fixed key, name
 * and version. When the handle arrives, the handler grants consent and sets bundle size and
 * language; Start's handler then opens a session, while Activate's reactivates. The reporting
 * methods and Stop read the handle through the proxy and do nothing until it exists.
 */
using Nokia.Analytics;
using System.Collections.Generic;

namespace VoiceActivationUI.Utils
{
    public class AppAnalytics
    {
        private const string NAC_KEY = "YOUR_ANALYTICS_KEY";
        private const string APPLICATION_NAME = "Hey Cortana QA";
        private const string APPLICATION_VERSION = "1.1";

        private AnalyticsCustomParameters _sessionParams = new AnalyticsCustomParameters();
        private string _currentScreen = "AppStartScreen";
        private static AppAnalytics _instance;

        public static AppAnalytics Instance 
        {
            get
            {
                // The instance is created on first access with no locking, so concurrent first
                // calls could each create one.
                if (_instance == null)
                {
                    _instance = new AppAnalytics();
                }
                return _instance;
            }
        }

        private AnalyticsHandleAsyncProxy _analyticsProxy
        {
            get;
            set;
        }

        public AnalyticsLogging LogHandle 
        {
            get
            {
                // Null both before Start or Activate has run and while the asynchronous handle
                // construction is still pending.
                if (_analyticsProxy == null || _analyticsProxy.Handle == null)
                {
                    return null;
                }
                return _analyticsProxy.Handle.Logging;
            }
        }

        public void Start()
        {
            _analyticsProxy = new AnalyticsHandleAsyncProxy();

            // The handler is attached before BeginGetInstanceAsync is called, so it is in place
            // when construction completes.
            _analyticsProxy.HandleConstructionNotification += (AnalyticsHandleAsyncInstanceArgs args) =>
            {
                _analyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Allow;
                _analyticsProxy.Handle.Configuration.MinimumBundleSize = 5;
                _analyticsProxy.Handle.Configuration.ApplicationLanguage = "en";

                // Start Nokia analytics session
                _analyticsProxy.Start(_currentScreen, null);
            };

            AnalyticsHandle.BeginGetInstanceAsync(NAC_KEY, APPLICATION_NAME, APPLICATION_VERSION, _analyticsProxy);
        }

        public void Deactivate()
        {
            AnalyticsHandle.Deactivate(_currentScreen);
        }

        public void Activate()
        {
            AnalyticsHandle.Activate(_currentScreen);
            // Replacing the proxy makes LogHandle null again until the new handle is constructed,
            // so events reported in that gap are dropped.
            _analyticsProxy = new AnalyticsHandleAsyncProxy();

            _analyticsProxy.HandleConstructionNotification += (AnalyticsHandleAsyncInstanceArgs args) =>
            {
                _analyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Allow;
                _analyticsProxy.Handle.Configuration.MinimumBundleSize = 5;
                _analyticsProxy.Handle.Configuration.ApplicationLanguage = "en";

                AnalyticsHandle.Activate(_currentScreen);
            };

            AnalyticsHandle.BeginGetInstanceAsync(NAC_KEY, APPLICATION_NAME, APPLICATION_VERSION, _analyticsProxy);
        }

        public void Stop()
        {
            // Each link is checked because Stop can run before the handle or its session exists.
            if (_analyticsProxy != null && _analyticsProxy.Handle != null && _analyticsProxy.Handle.Session != null)
            {
                _analyticsProxy.Handle.Session.Stop(_currentScreen);
            }
        }

        public void ReportEvents(List<string> analyticsEvents)
        {
            if (LogHandle != null)
            {
                // Every string is logged under the same screen; a null list throws here once a
                // handle exists.
                foreach (string e in analyticsEvents)
                {
                    LogHandle.LogUserActivity(_currentScreen, e);
                }
            }   
        }

        public void ReportEvent(string analyticsEvent)
        {
            if (LogHandle != null)
            {
                LogHandle.LogUserActivity(_currentScreen, analyticsEvent);
            }
        }
        public void ReportEvent(string analyticsEvent, string key, string value)
        {
            // A fresh one-entry parameter set per call, so key and value never carry over between
            // events.
            AnalyticsCustomParameters eventParams = new AnalyticsCustomParameters();
            eventParams.Add(key, value);
            if (LogHandle != null)
            {
                LogHandle.LogUserActivity(_currentScreen, analyticsEvent, eventParams);
            } 
        }
    }
}
