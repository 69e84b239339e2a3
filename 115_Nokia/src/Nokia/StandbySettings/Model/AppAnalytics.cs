using Nokia.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nokia.StandbySettings.Model
{
    public class AppAnalytics
    {
        /// <summary>
        /// Created lazily on first access to Instance; the getter has no locking, so first use is
        /// expected on one thread.
        /// </summary>
        private static AppAnalytics _instance;

        /// <summary>
        /// Public singleton instance used to access this settings. 
        /// </summary>
        public static AppAnalytics Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppAnalytics();
                    // Creating the instance writes to the system log through Logging, which itself
                    // calls back into Instance for errors only, so info logging here cannot
                    // recurse.
                    Logging.LogInfo("AppAnalytics.Instance: instance created.");
                }

                return _instance;
            }
        }

        /// <summary>
        /// Nokia Analytics Engine (NAC) unique key. 
        /// </summary>
        private const string NAC_KEY = "YOUR_NAC_KEY";

        /// <summary>
        /// Name of the application for analytics. 
        /// </summary>
        private const string APPLICATION_NAME = "GlanceSettings";

        /// <summary>
        /// Version number of the application for analytics. 
        /// </summary>
        private const string APPLICATION_VERSION = "3.0";

        /// <summary>
        /// Two-part event name pattern, for example "Page_Click" from "Page" and "Click".
        /// </summary>
        public const string NAC_EVENT_FORMAT = "{0}_{1}";

        private AnalyticsCustomParameters _sessionParams = new AnalyticsCustomParameters();
        /// <summary>
        /// Screen name reported with every event; it starts as the startup screen until a page sets
        /// its own.
        /// </summary>
        private string _currentScreen = "AppStartScreen";

        public string CurrentScreen
        {
            get { return _currentScreen; }
            set
            {
                // Assigning the same name again is a no-op.
                if (value != _currentScreen)
                {
                    _currentScreen = value;
                }
            }
        }

        /// <summary>
        /// Null until the asynchronous handle has been constructed, so every reporting method must
        /// check it and silently drop events before that point.
        /// </summary>
        public AnalyticsLogging LogHandle { get { return (_analyticsProxy == null || _analyticsProxy.Handle == null) ? null : _analyticsProxy.Handle.Logging; } }

        private AnalyticsHandleAsyncProxy _analyticsProxy { get; set; }

        /// <summary>
        /// Starts Analytics Engine and report session start event. 
        /// Should be called at app startup. 
        /// </summary>
        public void Start()
        {
            Logging.LogInfo("AppAnalytics.Start(): Starting analytics.");

            _analyticsProxy = new AnalyticsHandleAsyncProxy();
            // Runs once the handle is ready; consent and configuration must be set before the
            // session is started with the current screen.
            _analyticsProxy.HandleConstructionNotification += delegate (AnalyticsHandleAsyncInstanceArgs args)
            {
                // As an example, all of these settings and functions could be facilitated from another 
                // thread, because an incorrectly timed call here could cause a UI thread block if 
                // Nokia Logging is slow to respond (perhaps the app starts immediately and the device is 
                // globally experiencing problems with connectivity). 
                _analyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Accepted;
                // Events are queued until at least five are collected before being sent.
                _analyticsProxy.Handle.Configuration.MinimumBundleSize = 5;
                _analyticsProxy.Handle.Configuration.ApplicationLanguage = "en";
                
                _analyticsProxy.Start(_currentScreen);
            };

            // Begin getting an instance of the AnalyticsHandle on a background thread. We'll then receive a 
            // call to the handler previously specified, once it's ready to go. It sets up the proxy with a 
            // pointer to that ready-made AnalyticsHandle. 
            AnalyticsHandle.BeginGetInstanceAsync(NAC_KEY, APPLICATION_NAME, APPLICATION_VERSION, _analyticsProxy);
        }

        public void Deactivate()
        {
            Logging.LogInfo("AppAnalytics.Deactivate(): Deactivating analytics.");

            // Works on the static handle, so it does not depend on the proxy having finished
            // construction.
            AnalyticsHandle.Deactivate(_currentScreen);
        }

        public void Activate()
        {
            Logging.LogInfo("AppAnalytics.Activate(): Reactivating analytics.");

            AnalyticsHandle.Activate(_currentScreen);

            // A fresh proxy replaces the old one, so LogHandle returns null again until this new
            // handle is ready and events reported in between are dropped.
            _analyticsProxy = new AnalyticsHandleAsyncProxy();
            _analyticsProxy.HandleConstructionNotification += delegate (AnalyticsHandleAsyncInstanceArgs args)
            {
                _analyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Accepted;
                _analyticsProxy.Handle.Configuration.MinimumBundleSize = 5;
                _analyticsProxy.Handle.Configuration.ApplicationLanguage = "en";

                AnalyticsHandle.Activate(_currentScreen);
            };

            AnalyticsHandle.BeginGetInstanceAsync(NAC_KEY, APPLICATION_NAME, APPLICATION_VERSION, _analyticsProxy);
        }

        /// <summary>
        /// Stops Analytics Engine and report session end event. 
        /// Should be called at app closing
        /// </summary>
        public void Stop()
        {
            Logging.LogInfo("AppAnalytics.Stop(): Stopping analytics.");

            // Set before stopping so the session end is recorded against the closing screen rather
            // than the last page.
            CurrentScreen = "AppClosingScreen";
            
            // The session is stopped only if the handle finished construction; otherwise Stop only
            // renames the screen.
            if (_analyticsProxy != null 
                && _analyticsProxy.Handle != null 
                && _analyticsProxy.Handle.Session != null)
            {
                _analyticsProxy.Handle.Session.Stop(_currentScreen);
            }
        }

        /// <summary>
        /// All events are tagged with the same current screen; nothing is sent while the handle is
        /// unavailable.
        /// </summary>
        public void ReportEvents(List<string> analyticsEvents)
        {
            if (LogHandle != null)
            {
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

        /// <summary>
        /// Sends one key/value pair with the event; a new parameter set is built for each call.
        /// </summary>
        public void ReportEvent(string analyticsEvent, string key, string value)
        {
            AnalyticsCustomParameters customParams = new AnalyticsCustomParameters();
            customParams.Add(key, value);

            if (LogHandle != null)
            {
                LogHandle.LogUserActivity(_currentScreen, analyticsEvent, customParams);
            }
        }

        public void LogError(string message)
        {
            // Empty or whitespace messages are not reported.
            if (!string.IsNullOrWhiteSpace(message) && LogHandle != null)
            {
                AnalyticsCustomParameters customParams = new AnalyticsCustomParameters();
                customParams.Add("Message", message);
                LogHandle.LogError(CurrentScreen, "Error", customParams);
            }
        }

        public void LogException(string message, Exception ex)
        {
            if (LogHandle != null)
            {
                AnalyticsCustomParameters customParams = new AnalyticsCustomParameters();
                customParams.Add("Message", message);
                // Assumes ex is not null, although Logging.LogError checks exception for null only
                // after this call.
                customParams.Add("HResult", ex.HResult);

                if (!string.IsNullOrWhiteSpace(ex.Message))
                {
                    customParams.Add("ExceptionMessage", ex.Message);
                }

                // Inner details are added only when the inner exception has a non-empty message,
                // so an inner HResult alone is never reported.
                if (ex.InnerException != null && !string.IsNullOrWhiteSpace(ex.InnerException.Message))
                {
                    customParams.Add("InnerHResult", ex.InnerException.HResult);
                    customParams.Add("InnerExceptionMessage", ex.InnerException.Message);
                }

                LogHandle.LogError(CurrentScreen, "Exception", customParams);
            }
        }
    }
}
