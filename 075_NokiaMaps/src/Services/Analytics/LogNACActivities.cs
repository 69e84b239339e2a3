using System;
using System.Reflection;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using Nokia.Analytics;

namespace Nokia.Maps.Services.Analytics
{
    /// <summary>
    /// This class represents the client API for logging information about what the user does in the application
    /// Please make sure that the IAAAppKey, AppName and IAABufferSize are present in the app.xaml file as StaticResources
    /// In case these keys are not present in the app resources, a error is thrown.
    /// </summary>
    public class LogNACActivities
    {
        /* This object is used by all instances of this class*/
        static object analytics = null;
        /// <summary>
        /// Set when the analytics library types cannot be loaded. Once set, AnalyticsValid stays
        /// false for all instances.
        /// </summary>
        static bool analyticsCreationException = false;
        /// <summary>
        /// Default constructor acts as a factory and does set up boilerplate.
        /// It is quite cheap to create these objects, so change them as often as convenient.
        /// </summary>
        public LogNACActivities()
        {
            // Only the first successful construction creates the shared analytics object. Later
            // instances reuse it.
            try
            {
                if (analytics == null)
                {
                    InitializeAnalyticsObject();
                }
            }
            catch (System.TypeLoadException)
            {
                // Only TypeLoadException is caught. A missing resource key or any other exception
                // from initialization still reaches the caller.
                analyticsCreationException = true;
            }
        }

        /// <summary>
        /// This property returns whether is is feassible to log statistics to analytics services at this instant 
        /// It returns false when the analytics library could not be loaded.
        /// </summary>
        public bool AnalyticsLoggingPossible
        {
            get
            {
                return !analyticsCreationException;
            }
        }

        /// <summary>
        /// This property returns whether the clients should use global flag to determine the NAC consent.
        /// </summary>
        public bool UseCentralizedConsent
        {
            get
            {
                // Returns true only when the WindowsPhoneProvidedCollectionConsent flag is set in
                // the privacy configuration.
                if ((AnalyticsValid) && (analytics is AnalyticsHandle))
                {
                    var config = (analytics as AnalyticsHandle).PrivacyInfo.Configuration;
                    if ((config & AnalyticsPrivacy.ConfigurationFlags.WindowsPhoneProvidedCollectionConsent) == AnalyticsPrivacy.ConfigurationFlags.WindowsPhoneProvidedCollectionConsent)
                        return true;
                   else
                        return false;
                }
                return false;
            }
        }

        /// <summary>
        /// This property returns if the analytics engine is active or not at a particular instance. 
        /// The behavior is undefined if a log call is made when the value of this property is false
        /// </summary>
        public bool Enabled
        {
            get 
            {
                // Returns true unless a valid handle reports OptOut. This includes the case where
                // analytics was never created.
                if (AnalyticsValid)
                {
                    if (analytics is AnalyticsHandle)
                    {
                        var config = (analytics as AnalyticsHandle).PrivacyInfo.Configuration;
                        /* if OPT_OUT is turned on then no network communication should happen */
                        if ((config & AnalyticsPrivacy.ConfigurationFlags.OptOut) == AnalyticsPrivacy.ConfigurationFlags.OptOut)
                            return false;
                    }
                }
                return true; 
            }
            set
            { 
                // Without a valid handle, the assigned value is discarded and nothing is recorded.
                if (AnalyticsValid)
                {
                    if (analytics is AnalyticsHandle)
                    {
                        (analytics as AnalyticsHandle).PrivacyInfo.ApplicationSpecificConsent = value ? AnalyticsConsentStatus.OptedIn : AnalyticsConsentStatus.OptedOut;
                    }
                }
            }
        }

        /// <summary>
        /// This method starts analytics right from the beginning. 
        /// If this function is not invoked, the client application starts only at the time of launch.
        /// After the user opts out, the object will still be alive but with limited functionality.
        /// This method can be invoked multiple times, and is replicable.
        /// </summary>
        /// <param name="screenName">String description for the screen/page/module etc. for which the statistics need to be sent. By default the string 'appActivatedScreen' will be used.</param> 
        public static void SetAnalyticsActive(string screenName)
        {
            // Does nothing until a constructor has created the analytics object.
            if (AnalyticsValid)
            {
                // A null or empty screen name falls back to "appActivatedScreen".
                AnalyticsHandle.Activate(String.IsNullOrEmpty(screenName) ? "appActivatedScreen" : screenName);
                // enable analytics again
                string apikey = (string)Application.Current.Resources["IAAAppKey"];
                string appname = (string)Application.Current.Resources["AppName"];
                string appVersion = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString();

                // Replaces the shared object with a handle obtained from the key, name and version
                // overload, which takes no client type.
                analytics = AnalyticsHandle.Instance(apikey, appname, appVersion);
            }
        }

        /// <summary>
        /// This methods stops analytics engine. LMTE clients are not allowed to call this method.
        /// The object remains alive but with limited functionality.
        /// After the user opts out, the object becomes non-responsive till the user opts in.
        /// This method can be invoked multiple times, and is replicable.
        /// </summary>
        /// <param name="screenName">String description for the screen/page/module etc. for which the statistics should be snet.</param> 
        public static void SetAnalyticsDormant(string screenName)
        {
            // Analytics only deactivated screen if we have a non-null screen name.
            if( AnalyticsValid && !String.IsNullOrEmpty(screenName) )
            {
                // With a null or empty screen name, nothing is deactivated.
                AnalyticsHandle.Deactivate(screenName);
            }
        }


        /// <summary>
        /// This methods stops all logging activities completely. 
        /// It ensures that all pending downloads are completed and new statistics aren't added to the log.
        /// After the Stop method is invoked, the object becomes non-responsive till it is completely re-instantiated again.
        /// This method can be invoked multiple times, althoough it would make sense only after the analytics object has been instantiated. 
        /// </summary>
        /// <param name="pageName">String description for the page/screen for which the statistics should be snet.</param> 
        public static void StopNACAnalytics(string pageName)
        {
            // this method should not be called by LMTE clients
            // Analytics only stops screen if we have a non-null screen name and non-null analytics object.
            if (AnalyticsValid && !String.IsNullOrEmpty(pageName))
            {
                (analytics as AnalyticsHandle).Stop(pageName);
            }
        }

        /// <summary>
        /// This method logs a event to the current session of the analytics cycle.
        /// The behavior is undefined if a log call is made when the value of the "Enabled" property is false;
        /// The argument <param name="pageName"> is used to provide the page name for which the statistics need to be collected.
        /// The argument <param name="activity"> is used to provide the activity inside the page for which the statistics need to be collected.
        /// The argument <param name="nacDictionary"> is used to provide key-value pairs of the statistics.
        /// </summary>
        /// <param name="pageName">String description of the module for which the statistics should be snet.</param>
        /// <param name="activity">String description of activity for which the statistics should be sent.</param>
        /// <param name="nacDictionary">String description of key/value pair of the events for which the statistics should be sent.</param>
        public static void LogEvent(string pageName, string activity, Dictionary<string, string> nacDictionary, NacEventType nacEventType = NacEventType.ActivityEvent)
        {
             // return if analytics not available
            if (!AnalyticsValid)
            {
                // Calls made before analytics is created, or after the library failed to load, are
                // ignored.
                return;
            }

            // return if no page name specified
           if (String.IsNullOrEmpty(pageName))
           {
               // An event without a page name is dropped.
               return;
           }

            // A failure inside the analytics library is written to debug output only and never
            // reaches the caller.
            try
            {
                AnalyticsHandle.EventTypes eventType = (AnalyticsHandle.EventTypes)Enum.Parse(typeof(AnalyticsHandle.EventTypes), nacEventType.ToString(), false);
                (analytics as AnalyticsHandle).LogEvent(eventType, pageName, activity, nacDictionary);
            }
            catch (Exception)
            {
                Debug.WriteLine("LogEvent() failed.");
            }
        }

        /// <summary>
        /// True only after a constructor has set the object and the library has loaded.
        /// </summary>
        private static bool AnalyticsValid
        {
            get { return analytics != null && !analyticsCreationException; }
        }

        void InitializeAnalyticsObject()
        {
            // Missing keys in the application resources cause an exception here that the
            // constructor does not catch. The same applies to IAABufferSize below, whose value
            // must be an int.
            string apikey = (string)Application.Current.Resources["IAAAppKey"];
            string appname = (string)Application.Current.Resources["AppName"];
            string appVersion = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString();
            // The client type depends on whether the running application is of type App.
            ClientType clientType = Application.Current is App ? ClientType.LmteClient : ClientType.PublicClient;

            AnalyticsInstantiationData data = new AnalyticsInstantiationData(apikey, appname, appVersion, clientType);
            // Start is called manually after the instance is created, except on the emulator.
            analytics = AnalyticsHandle.Instance(data);
            // Ping analytics Library does not have valid information so we trigger it manually.
            if (Microsoft.Devices.Environment.DeviceType != Microsoft.Devices.DeviceType.Emulator)
            {
                (analytics as AnalyticsHandle).Start("MainPage");
            }
            (analytics as AnalyticsHandle).MinimumBundleSize = (int)Application.Current.Resources["IAABufferSize"];
                // A default language is set only while the library's application language is still
                // empty.
                if (AnalyticsHandle.ApplicationLanguage == string.Empty)
                {
                    AnalyticsHandle.ApplicationLanguage = Helper.GetCurrentLanguage.Name;
                }
        }
    }
}
