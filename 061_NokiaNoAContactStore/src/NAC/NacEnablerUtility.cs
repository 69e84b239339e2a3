#define ENABLE_NAC_LOGGING

namespace Nokia.NoA.ContactStore.NAC
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices.WindowsRuntime;
    using Nokia.Analytics;

    /// <summary>
    /// Provides methods to access and use Nokia analytics. This class logs NAC analytics, if it is enabled.
    /// </summary>
    internal class NacEnablerUtility
    {
        /// <summary>
        /// To check if NAC Logging is initialized.
        /// </summary>
        private static bool _isNACInitialized;

        /// <summary>
        /// Analytics session instance.
        /// </summary>
        private static AnalyticsSession _analyticsSession;

        /// <summary>
        /// Analytics proxy Handle.
        /// </summary>
        private static AnalyticsHandleAsyncProxy _analyticsProxy;

        /// <summary>
        /// Gets or sets the screen name.
        /// </summary>
        /// <value>Screen name to be logged.</value>
        internal static string ScreenName { get; set; }

        /// <summary>
        /// This function is called to initialize Nokia analytics.
        /// </summary>
        [Conditional("ENABLE_NAC_LOGGING")]
        internal static void InitializeNokiaAnalytics()
        {
            // Every failure here is swallowed, so analytics problems never stop the app from
            // launching; the flag stays false and later calls do nothing.
            try
            {
                _isNACInitialized = false;
                var assemblyFileVersionAttribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>();
                // The file version is sent with registration; without that attribute analytics
                // stays off.
                if (assemblyFileVersionAttribute == null)
                {
                    return;
                }

                _analyticsProxy = new AnalyticsHandleAsyncProxy();
                _analyticsProxy.HandleConstructionNotification += OnAnalyticsProxy_HandleConstructed;
                // Completes later through OnAnalyticsProxy_HandleConstructed, which alone sets the
                // initialized flag.
                AnalyticsHandle.BeginGetInstanceAsync(NacConstants.ClientKey, NacConstants.ClientName, assemblyFileVersionAttribute.Version, ClientType.Phone, _analyticsProxy);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function is called to start nokia analytics session.
        /// </summary>
        [Conditional("ENABLE_NAC_LOGGING")]
        internal static void StartSession()
        {
            try
            {
                // All session calls are skipped until the handle callback succeeds, so calls made
                // early are lost rather than deferred.
                if (!_isNACInitialized)
                {
                    return;
                }

                _analyticsSession.Start(GetScreenName());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function is called to stop nokia analytics session.
        /// </summary>
        [Conditional("ENABLE_NAC_LOGGING")]
        internal static void StopSession()
        {
            try
            {
                if (!_isNACInitialized)
                {
                    return;
                }

                _analyticsSession.Stop(GetScreenName());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function is called to resume analytics session.
        /// </summary>
        [Conditional("ENABLE_NAC_LOGGING")]
        internal static void Activate()
        {
            try
            {
                if (!_isNACInitialized)
                {
                    return;
                }

                AnalyticsHandle.Activate(GetScreenName());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function is called to pause analytics session.
        /// </summary>
        [Conditional("ENABLE_NAC_LOGGING")]
        internal static void Deactivate()
        {
            try
            {
                if (!_isNACInitialized)
                {
                    return;
                }

                AnalyticsHandle.Deactivate(GetScreenName());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function is called to log analytics.
        /// </summary>
        /// <param name="eventIdentifier">Event identifier.</param>
        /// <param name="customParameters">Custom parameter list.</param>
        [Conditional("ENABLE_NAC_LOGGING")]
        internal static void Log(string eventIdentifier, Dictionary<string, string> customParameters = null)
        {
            try
            {
                if (!_isNACInitialized)
                {
                    return;
                }

                // The identifier decides whether the event goes to the error log or the activity
                // log.
                EventType eventType = NacConstants.GetEventTypeToLog(eventIdentifier);

                if (eventType == EventType.LogDomainActivity)
                {
                    if (customParameters != null)
                    {
                        _analyticsProxy.Handle.Logging.LogDomainActivity(GetScreenName(), eventIdentifier, ProcessCustomParameters(customParameters));
                    }
                    else
                    {
                        _analyticsProxy.Handle.Logging.LogDomainActivity(GetScreenName(), eventIdentifier);
                    }
                }
                else if (eventType == EventType.LogError)
                {
                    if (customParameters != null)
                    {
                        _analyticsProxy.Handle.Logging.LogError(GetScreenName(), eventIdentifier, ProcessCustomParameters(customParameters));
                    }
                    else
                    {
                        _analyticsProxy.Handle.Logging.LogError(GetScreenName(), eventIdentifier);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function is called to send system error event.
        /// </summary>
        /// <param name="e">Exception from the system.</param>
        internal static void SendSystemErrorNacEvent(Exception e)
        {
            try
            {
                Dictionary<string, string> customParams = new Dictionary<string, string>();
                // Only the type name is sent, for example "NullReferenceException", not the
                // message or stack trace.
                customParams.Add("int_exception_exception", e.GetType().Name);
                Log("int_exception", customParams);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Event handler on analytic proxy handle construction.
        /// </summary>
        /// <param name="e">Instance of AnalyticsHandleAsyncInstanceArgs.</param>
        private static void OnAnalyticsProxy_HandleConstructed(AnalyticsHandleAsyncInstanceArgs e)
        {
            try
            {
                // An unavailable or null handle leaves analytics off for the rest of the process;
                // there is no retry.
                if (e.IsHandleAvailable)
                {
                    if (e.Handle == null)
                    {
                        return;
                    }

                    // Consent is set before the session is taken so the session starts already
                    // opted in.
                    _analyticsProxy.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Opted_in;
                    _analyticsSession = _analyticsProxy.Handle.Session;
                    AnalyticsConfigurability analyticsConfig = _analyticsProxy.Handle.Configuration;

                    if (_analyticsSession != null && analyticsConfig != null)
                    {
                        analyticsConfig.ApplicationLanguage = CultureInfo.CurrentCulture.ToString();
                        // Set only once both session and configuration exist, since every other
                        // method dereferences them after this check.
                        _isNACInitialized = true;

                        // Starts under whatever screen name is current when the callback arrives,
                        // which may be the placeholder.
                        StartSession();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Function to get screen name.
        /// </summary>
        /// <returns>Screen name.</returns>
        private static string GetScreenName()
        {
            // An unset or empty screen name falls back to the placeholder so the analytics calls
            // never receive an empty name.
            return string.IsNullOrEmpty(ScreenName) == true ? NacConstants.TemporaryScreenName : ScreenName;
        }

        /// <summary>
        /// Function to process custom parameters.
        /// </summary>
        /// <param name="customParameters">Custom parameters to process.</param>
        /// <returns>Analytic custom parameters.</returns>
        private static AnalyticsCustomParameters ProcessCustomParameters(Dictionary<string, string> customParameters)
        {
            if (customParameters == null)
            {
                return null;
            }

            AnalyticsCustomParameters analyticsParams = new AnalyticsCustomParameters();

            foreach (KeyValuePair<string, string> pair in customParameters)
            {
                analyticsParams.Add(pair.Key, pair.Value);
            }

            return analyticsParams;
        }

        /// <summary>
        /// Event type enumeration.
        /// </summary>
        internal enum EventType : int
        {
            /// <summary>
            /// Identifies Event to log Error.
            /// </summary>
            LogError = 0,

            /// <summary>
            /// Identifies Event to LogDomain Activity.
            /// </summary>
            LogDomainActivity = 1
        }
    }
}
