using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Cysarex.Mobile.Analytics.Events;
using Cysarex.Mobile.Analytics.QueueProcessing;
using Cysarex.Mobile.Analytics.Storeage;
using Cysarex.Mobile.Analytics.Utils;
using System.Windows;
using Microsoft.Phone.Info;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Controls;

namespace Cysarex.Mobile.Analytics
{
    /// <summary>
    /// Singleton whose only instance is built in the static constructor, so the queue, stores,
    /// factories and configuration held below are shared by every caller and every thread that
    /// records events.
    /// </summary>
    public class WTDataCollector
    {
        /// <summary>
        /// Format version handed to the event queue factory when the queue store is opened in the
        /// constructor.
        /// </summary>
        private const int EVT_QUEUE_VERSION = 1;
        /// <summary>
        /// Format version handed to the key/value store factory in the constructor.
        /// </summary>
        private const int KVP_VERSION = 1;
        /// <summary>
        /// Assigned once in the static constructor and never reassigned, which is what Instance
        /// returns.
        /// </summary>
        private static readonly WTDataCollector _instance;
        #region object definitions
        /// <summary>
        /// Queue that event threads add finished events to. The finalizer pulses its SyncRoot so
        /// that any thread waiting on that object wakes.
        /// </summary>
        internal WTEvtQueue _EvtQueue;
        /// <summary>
        /// Persistent key/value store that also goes to the parameter factory. The deep-link
        /// helpers read and overwrite the keys anonymousUserId, lastEventTime and
        /// currentSessionStartTime here.
        /// </summary>
        internal WTKeyValuePairStore _KVPStore;
        /// <summary>
        /// Creates the empty event object that starts every pipeline run in
        /// DataCollectionAndEnqueueing and BeginDataCollectionAndEnqueueing.
        /// </summary>
        internal WTEventFactory _WTEventFactory;
        /// <summary>
        /// Processes the event queue. It is started by the constructor and by the Activated handler
        /// only when wt_dc_enabled is true, and pauseEventQueueProcessing flips its ProcessEvents
        /// flag.
        /// </summary>
        internal WTQueueProcessing _QueueHandler;
        /// <summary>
        /// Built from the live configuration and the key/value store. EventCollectionPrep runs on
        /// the calling thread when an event is created, and CollectEventData runs later with the
        /// event's uri.
        /// </summary>
        private WTParameterFactoryBase _ParmFactory;
        #endregion
        /// <summary>
        /// Shared live state: WTConfig holds the configuration that every event method and getter
        /// reads and every setter writes, and inShutdownMode is toggled by the lifecycle handlers
        /// and the finalizer. The same object is given to the logger, the queue and the queue
        /// handler.
        /// </summary>
        public readonly WTSDKState dcsSDKState;
        /// <summary>
        /// In-memory copy of the configuration XML returned by the config reader. updateXML edits
        /// it and saveXML writes it out, both while holding xmlSaveMutex.
        /// </summary>
        private XDocument configDoc;
        /// <summary>
        /// Static mutex that keeps a setter's in-memory edit of configDoc from overlapping a
        /// background thread's write of that document to storage. It also keeps two save threads
        /// from writing at the same time.
        /// </summary>
        static Mutex xmlSaveMutex = new Mutex();
        /// <summary>
        /// Process-wide switch, separate from the wt_dc_enabled configuration value. Both must be
        /// true for any event method to record, and this one is never saved to disk.
        /// </summary>
        private static bool _isEnabled = true;

        public static WTDataCollector Instance
        {
            get
            {
                // The instance already exists here, because the static constructor runs before the
                // first access to any static member.
                return _instance;
            }
        }

        /// <summary>
        /// Runs once, before the first use of the class, so all of the setup in the private
        /// constructor happens the first time Instance or another static member is touched.
        /// </summary>
        static WTDataCollector()
        {
            _instance = new WTDataCollector();
        }

        /// <summary>
        /// Order matters here. The configuration is loaded first because the SDK state, logger,
        /// queue, queue handler and parameter factory all read it. The queue exists before its
        /// handler is started, and the activation listener is attached last.
        /// </summary>
        private WTDataCollector() {
            //Populate our config
            WTDCConfig configReader = new WTDCConfig();
            // The loaded document is kept so that later persisting setters edit and save the same
            // XML that configuration was read from.
            configDoc = configReader.loadConfigs();

            dcsSDKState = new WTSDKState(configReader);

            //for logging purposes
            WTLogger.setDCConfig(dcsSDKState);

            // The queue and key/value store are opened before anything else can use them. The
            // queue handler receives the same queue instance, so events enqueued here are the ones
            // it processes.
            _EvtQueue = WTEvtQueueFactory.getWTEvtQueueDataStore(dcsSDKState, EVT_QUEUE_VERSION);
            _KVPStore = WTKeyValuePairFactory.getWTKVPStore(KVP_VERSION);
            _WTEventFactory = new WTEventFactory();
            _QueueHandler = new WTQueueProcessing(_EvtQueue, dcsSDKState);

            // When the configuration disables collection, processing is not started here. Turning
            // wt_dc_enabled on later through its setter does not start it either; only the
            // Activated handler from ActivateListen checks the flag again.
            if (configReader.wt_dc_enabled == true)
            {
                _QueueHandler.startQueueProcessing();
            }

            // The parameter factory receives the live WTConfig object and the shared key/value
            // store, so later setter changes and session updates are visible to it when events are
            // prepared.
            _ParmFactory = WTEventAbstractFactory.CreateParamFactory(dcsSDKState.WTConfig,_KVPStore);

            // Subscribes to PhoneApplicationService.Current, so the first access to Instance must
            // happen when that service exists.
            ActivateListen();
        }

        /// <summary>
        /// Finalizer: it sets the shared shutdown flag and then wakes every thread waiting on the
        /// queue's SyncRoot, so those threads can see the flag.
        /// </summary>
        ~WTDataCollector()
        {
            dcsSDKState.inShutdownMode = true;
            // Monitor.PulseAll throws SynchronizationLockException unless the caller holds the
            // lock on the same object, hence the lock around it.
            lock (_EvtQueue.SyncRoot)
            {
                System.Threading.Monitor.PulseAll(_EvtQueue.SyncRoot);
            }
        }

        /// <summary>
        /// Event tracking can be disabled by setting this property to false. No events will be recorded while this property is false.
        /// </summary>
        public static bool EventTrackingEnabled {
            get {
                // Static value read at the start of each event method; it is not checked again on
                // the thread-pool side.
                return _isEnabled;
            }
            set {
                // Changing this does not affect events already handed to the thread pool by
                // BeginDataCollectionAndEnqueueing; those are still built and enqueued.
                _isEnabled = value;
            }
        }

        /// <summary>
        /// Listen for Application activation events e.g app comes back into foreground
        /// when it has been Tombstoned
        /// </summary>
        private void ActivateListen()
        {
            // Called once from the constructor. The anonymous handler cannot be removed later and
            // stays attached for the life of the process.
            PhoneApplicationService service = PhoneApplicationService.Current;
            // On return to the foreground this clears the shutdown flag that the Closing and
            // Deactivated handlers of EnableAutomaticMethods set. It also restarts queue
            // processing if collection is enabled at that moment, which picks up a wt_dc_enabled
            // change made through its setter.
            service.Activated += delegate(object sender, ActivatedEventArgs args)
            {
                dcsSDKState.inShutdownMode = false;
                if (dcsSDKState.WTConfig.wt_dc_enabled == true)
                {
                    _QueueHandler.startQueueProcessing();
                }
            };
        }

        /// <summary>
        /// Call this to have automatic application and navigation analytics processed using top level
        /// RootFrame.  Currently this equates to an Application start for a cold start or application foreground
        /// for a tombstoned restart. For navigation with a PhoneApplicationService RootFrame.
        /// NOTE: /screen/ is prefixed to the URI to clarify the difference between an actual defined
        /// application command invocation of ApplicationStart which is represented by /application/start
        /// </summary>
        public void EnableAutomaticMethods(PhoneApplicationFrame RootFrame)
        {
            // Each call attaches a new set of anonymous handlers, so calling this method more than
            // once, or together with the parameterless overload, records each lifecycle event once
            // per call.
            PhoneApplicationService service = PhoneApplicationService.Current;
            // Records a ScreenView for every navigation of the given frame, with the event type,
            // custom data and content group left null. The page object's ToString() supplies both
            // the path suffix and the description, so a page whose default ToString gives its full
            // type name "MyApp.MainPage" yields path "/screen/MyApp.MainPage".
            RootFrame.Navigated += delegate(object sender, NavigationEventArgs args)
            {
                // Skip navigation coming from an external link
                if (!args.Uri.ToString().Contains("app://external/"))
                {
                    // This goes through the asynchronous pipeline like the other view events, so
                    // the navigation handler returns before the event is built.
                    ScreenView("/screen/" + args.Content.ToString(), args.Content.ToString(), null, null, null);
                }
            };

            // Handlers run in subscription order, and ActivateListen subscribed during
            // construction, so by the time this runs the shutdown flag has been cleared and
            // processing restarted. Only then is the foreground event recorded.
            service.Activated += delegate(object sender, ActivatedEventArgs args)
             {
                 ApplicationForeground(null, null);
             };

            // The shutdown flag is set before the terminate event is recorded.
            // ApplicationTerminate uses the synchronous pipeline, so the event is built and
            // enqueued on this thread before the handler returns.
            service.Closing += delegate(object sender, ClosingEventArgs args)
            {
                this.dcsSDKState.inShutdownMode = true;
                ApplicationTerminate(null, null);
            };

            // Same pattern as Closing: enter shutdown mode, then record a background event
            // synchronously on the calling thread.
            service.Deactivated += delegate(object sender, DeactivatedEventArgs args)
            {
                this.dcsSDKState.inShutdownMode = true;
                ApplicationBackground(null, null);
            };

            // Launching is raised on a cold start only; returning from the background raises
            // Activated instead, which the handler above turns into a foreground event.
            service.Launching += delegate(object sender, LaunchingEventArgs args)
            {
                ApplicationStart(null, null);
            };
        }


        /// <summary>
        /// Wires the same four lifecycle events as the frame overload, but records no navigation.
        /// Its handlers are independent of the other overload's, so using both records each
        /// lifecycle event twice.
        /// </summary>
        public void EnableAutomaticMethods()
        {
            PhoneApplicationService service = PhoneApplicationService.Current;

            service.Activated += delegate(object sender, ActivatedEventArgs args)
            {
                ApplicationForeground(null, null);
            };

            service.Closing += delegate(object sender, ClosingEventArgs args)
            {
                this.dcsSDKState.inShutdownMode = true;
                ApplicationTerminate(null, null);
            };

            service.Deactivated += delegate(object sender, DeactivatedEventArgs args)
            {
                this.dcsSDKState.inShutdownMode = true;
                ApplicationBackground(null, null);
            };

            service.Launching += delegate(object sender, LaunchingEventArgs args)
            {
                ApplicationStart(null, null);
            };
        }

        /// <summary>
        /// This Event call should be used to track when the application starts, when done from a UI
        /// interface the expectations is that it is being started by the user and is not autonomous.
        /// </summary>
        /// <param name="applicationName">ApplicationName override for analytics overriding configuration</param>
        /// <param name="customData">Optional key value pairs to associate with this event, passed in as a dictionary</param>
        public void ApplicationStart(string applicationName, Dictionary<string,string>customData)
        {
            // The configuration flag is checked before the static switch. Either one being false
            // makes the call return before any event object is created.
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // A null or empty name falls back to the configured wt_dc_app_name. The chosen value
            // is passed as both page title and page of interest.
            string applicationNameParam = applicationName != null && applicationName.Length > 0 ? applicationName : dcsSDKState.WTConfig.wt_dc_app_name;
            // Fixed path for this event; it is used both as the dcsuri parameter and as the uri
            // given to the collection step.
            string uriParam = "/application/start";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            // Adds the four base entries (dcsuri, WT.ti, WT.pi, WT.sys) before the event-specific
            // entries are added.
            populateBaseParameters(ref WTParams, uriParam, applicationNameParam, applicationNameParam, "startup");
            // The application lifecycle methods (start, terminate, background, foreground, error)
            // all add this same WT.dl constant.
            WTParams.Add("WT.dl", "61");
            // Asynchronous path: the event object is created and prepared on this thread, and the
            // rest of the work runs on the thread pool.
            BeginDataCollectionAndEnqueueing(uriParam, customData, WTParams);
        }

        /// <summary>
        /// This event call should be used when an application is termination
        /// </summary>
        /// <param name="applicationName">ApplicationName override for analytics overriding configuration value</param>
        /// <param name="customData">Optional key value pairs to associate with this event, passed in as a dictionary</param>
        public void ApplicationTerminate(string applicationName, Dictionary<string, string> customData)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // Same fallback as ApplicationStart: null or empty uses the configured application
            // name.
            string applicationNameParam = applicationName != null && applicationName.Length > 0 ? applicationName : dcsSDKState.WTConfig.wt_dc_app_name;
            string uriParam = "/application/terminate";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, uriParam, applicationNameParam, applicationNameParam, "exit");
            WTParams.Add("WT.dl", "61");
            // One of only two event methods that use the synchronous path (the other is
            // ApplicationBackground). Here all work finishes on the caller's thread, which the
            // Closing handler relies on.
            DataCollectionAndEnqueueing(uriParam, customData, WTParams);
        }

        /// <summary>
        /// This Event call should be used when an application is in background
        /// </summary>
        /// <param name="applicationName">ApplicationName override for analytics overriding configuration value</param>
        /// <param name="customData">Optional key value pairs to associate with this event, passed in as a dictionary</param>
        public void ApplicationBackground(string applicationName, Dictionary<string, string> customData)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // Null or empty name falls back to the configured application name.
            string applicationNameParam = applicationName != null && applicationName.Length > 0 ? applicationName : dcsSDKState.WTConfig.wt_dc_app_name;
            string uriParam = "/application/background";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, uriParam, applicationNameParam, applicationNameParam, "background");
            WTParams.Add("WT.dl", "61");
            // Synchronous path, as in ApplicationTerminate, so the Deactivated handler returns
            // only after the event is in the queue.
            DataCollectionAndEnqueueing(uriParam, customData, WTParams);
        }

        /// <summary>
        /// This Event call should be used when an application is in foreground
        /// </summary>
        /// <param name="applicationName">ApplicationName override for analytics overriding configuration</param>
        /// <param name="customData">Optional key value pairs to associate with this event, passed in as a dictionary</param>
        public void ApplicationForeground(string applicationName, Dictionary<string, string> customData)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // Null or empty name falls back to the configured application name.
            string applicationNameParam = applicationName != null && applicationName.Length > 0 ? applicationName : dcsSDKState.WTConfig.wt_dc_app_name;
            string uriParam = "/application/foreground";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, uriParam, applicationNameParam, applicationNameParam, "foreground");
            WTParams.Add("WT.dl", "61");
            // Unlike terminate and background, foreground is recorded asynchronously.
            BeginDataCollectionAndEnqueueing(uriParam, customData, WTParams);
        }

        /// <summary>
        /// This Event call should be used when there is an application error
        /// </summary>
        /// <param name="applicationName">ApplicationName override for analytics overriding configuration</param>
        /// <param name="customData">Optional key value pairs to associate with this event, passed in as a dictionary</param>
        public void ApplicationError(string applicationName, Dictionary<string, string> customData)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // Null or empty name falls back to the configured application name, as in the other
            // application events.
            string applicationNameParam = applicationName != null && applicationName.Length > 0 ? applicationName : dcsSDKState.WTConfig.wt_dc_app_name;
            string uriParam = "/application/error";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, uriParam, applicationNameParam, applicationNameParam, "error");
            WTParams.Add("WT.dl", "61");
            // Queued through the thread pool like the other non-exit events.
            BeginDataCollectionAndEnqueueing(uriParam, customData, WTParams);
        }

        /// <summary>
        /// This Event should be used for an ad click event
        /// </summary>
        /// <param name="eventPath"> Equivalent to the standard uri of the page. If not provided "/ad/click" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData"> Additional data collected for the event </param>
        /// <param name="adName"></param>
        public void AdClickEvent(string eventPath, string eventDesc, string eventType, Dictionary<string, string> customData, string adName)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/ad/click" applies to the uri handed to the collection step, which
            // receives eventPathName.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/ad/click";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            // The description serves as both the page title and the page of interest for ad
            // events.
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "adclick");
            // eventType and adName are added as given, including null.
            WTParams.Add("WT.ev", eventType);
            WTParams.Add("WT.a_an", adName);
            WTParams.Add("WT.a_ac", "1");
            // Ad click, ad impression, media and button events share this WT.dl constant.
            WTParams.Add("WT.dl", "60");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// This Event should be used for an ad impression
        /// </summary>
        /// <param name="eventPath"> Equivalent to the standard uri of the page. If not provided "/ad/impression" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData"> Additional data collected for the event </param>
        /// <param name="adNames"></param>
        public void AdImpressionEvent(String eventPath, String eventDesc, String eventType, Dictionary<string, string> customData, String[] adNames)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/ad/impression" is used as the uri for the collection step when
            // eventPath is null or empty.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/ad/impression";
            // adList and adInstance are built in step. Each non-empty ad name adds its name to one
            // list and a "1" to the other, so both lists have the same number of entries.
            string adList = "";
            string adInstance = "";
            // Despite its name, this becomes true once a name has been appended; from then on, a
            // ';' goes before every later name and "1".
            Boolean first = false;;
            int i = 0;

            // adNames is dereferenced without a null check, so it must not be null. Example: {"a",
            // null, "", "b"} skips the null and empty entries and gives adList "a;b" and
            // adInstance "1;1".
            for (i = 0; i < adNames.Length; i++)
            {
                if (adNames[i] != null && adNames[i].Length > 0)
                {
                    if (first)
                    {
                        adList += ";";
                        adInstance += ";";
                    }

                    adList += adNames[i];
                    adInstance += "1";

                    first = true;
                }
            }
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "adimpression");
            WTParams.Add("WT.ev", eventType);
            // An array with no non-empty names leaves both lists empty, and the two empty strings
            // are still added.
            WTParams.Add("WT.a_an", adList);
            WTParams.Add("WT.a_ai", adInstance);
            // Same WT.dl constant as the other ad events.
            WTParams.Add("WT.dl", "60");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// This Event is call is used to collect custom internal search data.
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/search" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary.</param>
        /// <param name="searchPhrase">search term</param>
        /// <param name="searchResult">search result</param>
        public void SearchEvent(String eventPath, String eventDesc, String eventType, Dictionary<string, string> customData, String searchPhrase, String searchResult)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/search" is used as the collection uri when eventPath is null or empty.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/search";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "search");
            WTParams.Add("WT.ev", eventType);
            // The search phrase and result count are added as given, with no trimming or null
            // check.
            WTParams.Add("WT.oss", searchPhrase);
            WTParams.Add("WT.oss_r", searchResult);
            // Search, content, screen, product, conversion and custom events share this WT.dl
            // constant.
            WTParams.Add("WT.dl", "0");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// Track Content Views separately from Page Views.
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/content/view" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary.</param>
        /// <param name="contentGroup">Useful in segmenting by parts of your site/app. For example: News, Sports, Business</param>
        public void ContentView(String eventPath, String eventDesc, String eventType, Dictionary<string, string> customData, String contentGroup)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/content/view" is used as the collection uri when eventPath is null or
            // empty.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/content/view";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "content");
            WTParams.Add("WT.ev", eventType);
            WTParams.Add("WT.cg_n", contentGroup); //content group
            WTParams.Add("WT.dl", "0");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// This Event call is use to collect screen view event data
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/screen/view" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary.</param>
        /// <param name="contentGroup">Useful in segmenting by parts of your site/app. For example: News, Sports, Business</param>
        public void ScreenView(String eventPath, String eventDesc, String eventType, Dictionary<string, string> customData, String contentGroup)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/screen/view" is used as the collection uri. The automatic navigation
            // handler always supplies a "/screen/..." path, so it never reaches this default.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/screen/view";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "screen");
            WTParams.Add("WT.ev", eventType);
            WTParams.Add("WT.cg_n", contentGroup);
            WTParams.Add("WT.dl", "0");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// Track Product View data. This is used to gather revenue information.
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/product/view" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary.</param>
        /// <param name="contentGroup">Useful in segmenting by parts of your site/app. For example: News, Sports, Business</param>
        /// <param name="productId">In-app product id</param>
        /// <param name="productSku">Product SKU</param>
        public void ProductView(String eventPath, String eventDesc, String eventType, Dictionary<string, string> customData,
            String contentGroup, string productId, string productSku)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/product/view" is used as the collection uri when eventPath is null or
            // empty.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/product/view";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "product");
            WTParams.Add("WT.ev", eventType);
            WTParams.Add("WT.cg_n", contentGroup);
            // Product id and SKU are added as given. This method does not check them against each
            // other.
            WTParams.Add("WT.pn_id", productId);
            WTParams.Add("WT.pn_sku", productSku);
            WTParams.Add("WT.dl", "0");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// This Event call is used to collect media event data. For example a video could trigger when it starts streaming
        /// and when it completes.
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/media" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary</param>
        /// <param name="contentGroup"> Useful in segmenting by parts of your site/app. For example: News, Sports, Business</param>
        /// <param name="mediaName"> Media name, such as video12/vid12-01.mp4</param>
        /// <param name="mediaType"> Media type such as video/wmv or site/mail</param>
        /// <param name="mediaEventType"> Media event type such as play, stop, generic, custom, or done. For example: a video collects mediaName, mediaType
        /// and then at the start of the video you should use play and then at the end of the video use done. The generic and custom options give
        /// us the ability to collect media data for things that are not traditional media such as an email or RSS feed. Generic means we just
        /// count the number of hits where as custom means we set the number of hits to 1</param>
        public void MediaEvent(String eventPath, String eventDesc, String eventType, Dictionary<string, string> customData, String contentGroup,
            String mediaName, String mediaType, String mediaEventType)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/media" is used as the collection uri when eventPath is null or empty.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/media";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "media");
            WTParams.Add("WT.ev", eventType);
            WTParams.Add("WT.cg_n", contentGroup);
            // The media event type string is passed through as given. This code checks no set of
            // values such as play or done.
            WTParams.Add("WT.clip_ev", mediaEventType);
            WTParams.Add("WT.clip_n", mediaName);
            WTParams.Add("WT.clip_t", mediaType);
            WTParams.Add("WT.dl", "60");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// This Event should be used to track conversions
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/conversion" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary</param>
        /// <param name="contentGroup"> Useful in segmenting by parts of your site/app. For example: News, Sports, Business</param>
        /// <param name="conversionName"> Page name or a unique identifier for this event.</param>
        public void ConversionEvent(String eventPath, String eventDesc, String eventType, Dictionary<string, string> customData, String contentGroup, String conversionName)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/conversion" is used as the collection uri when eventPath is null or
            // empty.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/conversion";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "conversion");
            WTParams.Add("WT.ev", eventType);
            WTParams.Add("WT.cg_n", contentGroup);
            WTParams.Add("WT.conv", conversionName);
            // Constant added to every conversion event alongside the conversion name.
            WTParams.Add("WT.si_cs", "1");
            WTParams.Add("WT.dl", "0");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// This event should be used to track a press or tap event where it is relevant to do tracking
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/button" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="eventType"></param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary</param>
        public void ButtonClick(String eventPath,String eventDesc, String eventType, Dictionary<string, string> customData)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/button" is used as the collection uri when eventPath is null or empty.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/button";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "button");
            WTParams.Add("WT.dl", "60");
            WTParams.Add("WT.ev", eventType);
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        /// <summary>
        /// This Event can be used to track additional analytics not defined in the SDK.
        /// </summary>
        /// <param name="eventPath">Equivalent to the standard uri of the page. If not provided "/custom" is used</param>
        /// <param name="eventDesc"> Brief description of the event </param>
        /// <param name="customData">Additional data collected for the event passed in as a dictionary</param>
        public void CustomEvent(String eventPath,String eventDesc, Dictionary<string, string> customData)
        {
            if (dcsSDKState.WTConfig.wt_dc_enabled == false) return;
            if (EventTrackingEnabled == false) return;

            // The default "/custom" is used as the collection uri. Beyond the base entries and
            // WT.dl, anything else must come from customData.
            string eventPathName = eventPath != null && eventPath.Length > 0 ? eventPath : "/custom";
            WTNameValueDictionary WTParams = new WTNameValueDictionary();
            populateBaseParameters(ref WTParams, eventPath, eventDesc, eventDesc, "custom");
            WTParams.Add("WT.dl", "0");
            BeginDataCollectionAndEnqueueing(eventPathName, customData, WTParams);
        }

        #region Private Helper Functions
        /// <summary>
        /// Every event method calls this first on a freshly made dictionary, so these four keys are
        /// present before any event-specific key is added. The ref is only needed if the method
        /// ever assigned a new dictionary; here it only adds to the one passed in.
        /// </summary>
        private void populateBaseParameters(ref WTNameValueDictionary wtData, String uri, String pageTitle, String pageOfInterest, String sys)
        {
            wtData.Add("dcsuri", uri);
            wtData.Add("WT.ti", pageTitle);
            wtData.Add("WT.pi", pageOfInterest);
            wtData.Add("WT.sys", sys); //WT category for event type
        }
        /// <summary>
        /// Synchronous variant used by ApplicationTerminate and ApplicationBackground: creation,
        /// preparation, collection and enqueueing all happen on the calling thread. customData is
        /// used as the caller passed it, without a copy.
        /// </summary>
        private void DataCollectionAndEnqueueing(string uri, Dictionary<string, string> customData, WTNameValueDictionary WTAddedParams)
        {
            // A new event object is made per call; the pipeline never reuses event objects between
            // calls.
            WTEvent wtevt = _WTEventFactory.createWTEvent();
            _ParmFactory.EventCollectionPrep(wtevt);//Prepare System info and  Session Info that is needed
            doAsyncDataCollectionAndEnqueueing(wtevt, uri, customData, WTAddedParams);
        }

        /// <summary>
        /// Asynchronous variant used by every other event method. Creation and EventCollectionPrep
        /// run on the caller's thread, so system and session info reflect the moment of the call.
        /// Collection and enqueueing then run later on a thread-pool thread.
        /// </summary>
        private void BeginDataCollectionAndEnqueueing(string uri, Dictionary<string, string> customData, WTNameValueDictionary WTAddedParams)
        {
            WTEvent wtevt = _WTEventFactory.createWTEvent();
            _ParmFactory.EventCollectionPrep(wtevt);//Prepare System info and  Session Info that is needed

            Dictionary<string, string> customDataInternal = null;
            // The custom data is copied so the caller may clear or reuse its dictionary after the
            // call returns without changing the queued event. WTAddedParams is not copied, but
            // each event method builds a new one and does not touch it afterwards.
            if (customData != null) customDataInternal = new Dictionary<string,string>(customData);

            // Thread-pool work items carry no ordering guarantee, so two events recorded back to
            // back may reach the queue in either order.
            System.Threading.ThreadPool.QueueUserWorkItem(param =>
            {
                doAsyncDataCollectionAndEnqueueing(wtevt, uri, customDataInternal, WTAddedParams);
            });
        }

        /// <summary>
        /// Merges in a fixed order: the method's own parameters first, then the factory's collected
        /// data for the uri, then the caller's custom data. The custom data is applied last, so it
        /// is layered over the earlier values.
        /// </summary>
        private void doAsyncDataCollectionAndEnqueueing(WTEvent wtevt, string uri, Dictionary<string, string> customData, WTNameValueDictionary WTAddedParams)
        {
            if (WTAddedParams != null)
            {
                wtevt.AddOrReplaceAll(WTAddedParams);
            }

            // Runs after the method's parameters are on the event and before custom data, so the
            // factory sees the base parameters but not the caller's extras.
            _ParmFactory.CollectEventData(wtevt, uri);

            if (customData != null)
            {
                wtevt.AddOrReplaceAll(customData);
            }

            // Events that fail the validity check are logged with their query string and dropped;
            // they never reach the queue.
            if (wtevt.isValidHit())
            {
                _EvtQueue.Enqueue(wtevt);
            }
            else
            {
                WTLogger.e("Lastest event is not valid, make sure it has a wt.co_f and/or dcsuri parameter. QueryString:" + wtevt.GetQueryString());
            }
        }

        /// <summary>
        /// Reads the stored visitor id. On a failed lookup it logs an error and returns whatever
        /// TryGet left in the out value.
        /// </summary>
        private string getSessionID()
        {
            string sessionID;
            if (!_KVPStore.TryGet("anonymousUserId", out sessionID)) WTLogger.e(String.Format("Attempt to get {0} from _KVPStore failed.", "anonymousUserId"));
            return sessionID;
        }
        /// <summary>
        /// Prefers lastEventTime and falls back to currentSessionStartTime; an error is logged only
        /// when both lookups fail.
        /// </summary>
        private string getLastEventTime()
        {
            string lastEventTime;
            if (!_KVPStore.TryGet("lastEventTime", out lastEventTime) && !_KVPStore.TryGet("currentSessionStartTime", out lastEventTime)) WTLogger.e(String.Format("Attempt to get {0} from _KVPStore failed.", "currentSessionStartTime"));
            return lastEventTime;
        }
        /// <summary>
        /// Reads the session start time. A failed lookup is logged and the out value is returned as
        /// TryGet left it.
        /// </summary>
        private string getSessionStartTime()
        {
            string sessionStartTime;
            if (!_KVPStore.TryGet("currentSessionStartTime", out sessionStartTime)) WTLogger.e(String.Format("Attempt to get {0} from _KVPStore failed.", "currentSessionStartTime"));
            return sessionStartTime;
        }
        #endregion
        #region Deep Link Helper Functions
        public void openURL(Uri uri)
        {
            // All three values are read from the key/value store at call time, so they reflect the
            // latest setSessionInfo or session update.
            string sessionID = getSessionID();
            string lastEventTime = getLastEventTime();
            string sessionStartTime = getSessionStartTime();
            // Builds "wt_vtid=ID&wt_vt_f_tlh=T&wt_vtvs=S", the same three names that
            // setSessionInfo(Uri) looks for on an incoming link.
            string session = String.Format("{0}={1}&{2}={3}&{4}={5}", "wt_vtid", sessionID, "wt_vt_f_tlh", lastEventTime, "wt_vtvs", sessionStartTime);

            UriBuilder newUri = new UriBuilder(uri);
            string existingQuery = newUri.Query.TrimStart('?');
            newUri.Query = existingQuery.Length > 0 ? existingQuery + "&" + session : session;
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = newUri.Uri;
            // Opens the rebuilt URI in the phone's web browser through the WebBrowserTask
            // launcher.
            webBrowserTask.Show();
        }

        /// <summary>
        /// Builds the same query as openURL but returns the URI instead of launching it. The string
        /// format appears in both methods, so a change to one must be made in the other.
        /// </summary>
        public Uri appendSessionParamsToURL(Uri uri)
        {
            string sessionID = getSessionID();
            string lastEventTime = getLastEventTime();
            string sessionStartTime = getSessionStartTime();
            string session = String.Format("{0}={1}&{2}={3}&{4}={5}", "wt_vtid", sessionID, "wt_vt_f_tlh", lastEventTime, "wt_vtvs", sessionStartTime);
            UriBuilder newUri = new UriBuilder(uri);
            string existingQuery = newUri.Query.TrimStart('?');
            // Existing query parameters are kept ahead of the three session parameters, joined
            // with '&'.
            newUri.Query = existingQuery.Length > 0 ? existingQuery + "&" + session : session;

            return newUri.Uri;
        }

        /// <summary>
        /// Reads session values from an incoming deep-link URI. The whole URI is URL-decoded first,
        /// and all three parameter names must appear somewhere in it, even only as substrings, or
        /// the call logs and returns without changing anything.
        /// </summary>
        public void setSessionInfo(Uri incomingUri)
        {
            string uri = System.Net.HttpUtility.UrlDecode(incomingUri.ToString());
            if (!uri.Contains("wt_vtid") || !uri.Contains("wt_vt_f_tlh") || !uri.Contains("wt_vtvs"))
            {
                WTLogger.i(String.Format("Uri {0} doesn't contain Cysarex session data", uri));
                return;
            }
            WTLogger.i(String.Format("External link uri = {0}", uri));
            // Uses the last '?', so if the decoded text contains more than one, only the part
            // after the final one is parsed.
            int queryStart = uri.LastIndexOf("?");
            if (queryStart < 0)
            {
                WTLogger.i(String.Format("Uri {0} doesn't contain Cysarex session data", uri));
                return;
            }
            // Prepends a fixed absolute host so that Uri can parse what is only a query fragment;
            // only the Query of this throwaway URI is used.
            var queryParsingUrlHack = new Uri("http://foo.com" + uri.Substring(queryStart));
            string queryString = queryParsingUrlHack.Query;
            // Uri.Query keeps the leading '?', which is removed before splitting on '&'.
            queryString = queryString.Substring(queryString.IndexOf('?') + 1);

            var paramDictionary = new Dictionary<string, string>();
            string[] queryParams = queryString.Split('&');
            foreach (string s in queryParams)
            {
                // Splits each pair on '=' and keeps only the first two tokens, so for "a=b=c" the
                // stored value is "b".
                string[] tokens = s.Split(new char[] { '=' });
                // Entries with no '=' at all are skipped rather than stored with an empty value.
                if (tokens.Length < 2)
                {
                    continue;
                }
                if (tokens[0] == "wt_vt_f_tlh")
                {
                    // The incoming time is multiplied by 1000 and stored as text, so "12.5"
                    // becomes "12500". If parsing fails, the error is logged and the original text
                    // is stored unchanged.
                    double epochTlh; //Client side is in milliseconds rather than seconds
                    if (double.TryParse(tokens[1], out epochTlh))
                    {
                        epochTlh = epochTlh * 1000;
                        tokens[1] = epochTlh.ToString();
                    }
                    else
                    {
                        WTLogger.e(String.Format("Unable to parse {0}={1} into a number", tokens[0], tokens[1]));
                    }
                }
                // Indexer assignment, so when a name repeats, the last occurrence wins.
                paramDictionary[tokens[0]] = tokens[1];
            }
            string sessionID, lastEventTime, sessionStartTime;
            paramDictionary.TryGetValue("wt_vtid", out sessionID);
            paramDictionary.TryGetValue("wt_vt_f_tlh", out lastEventTime);
            paramDictionary.TryGetValue("wt_vtvs", out sessionStartTime);

            // A parameter missing from the dictionary leaves its variable null, and the
            // three-string overload then rejects the whole set and logs an error.
            setSessionInfo(sessionID, lastEventTime, sessionStartTime);
        }

        /// <summary>
        /// All three values must be non-null and non-empty, or nothing is written. When they pass,
        /// the three store keys are overwritten together, so the visitor id, last event time and
        /// session start always come from the same call.
        /// </summary>
        public void setSessionInfo(string wt_vtid, string wt_vt_f_tlh, string wt_vtvs)
        {
            if (!String.IsNullOrEmpty(wt_vtid) && !String.IsNullOrEmpty(wt_vt_f_tlh) && !String.IsNullOrEmpty(wt_vtvs))
            {
                _KVPStore.AddOrReplace("anonymousUserId", wt_vtid);
                _KVPStore.AddOrReplace("lastEventTime", wt_vt_f_tlh);
                _KVPStore.AddOrReplace("currentSessionStartTime", wt_vtvs);
                WTLogger.i(String.Format("Set session info to: ID = {0}, Last Event Time = {1}, Session Start Time = {2}", wt_vtid, wt_vt_f_tlh, wt_vtvs));
            }
            else
            {
                WTLogger.e(String.Format("expected setSessionInfo(string wt_vtid, string wt_vt_f_tlh, string wt_vtvs) received: setSessionInfo({0}, {1}, {2})", wt_vtid, wt_vt_f_tlh, wt_vtvs));
            }
        }

        /// <summary>
        /// Passes "0" for both time values. These pass the non-empty check, so a non-empty id is
        /// stored with zeroed times.
        /// </summary>
        public void setCustomVisitorId(string id)
        {
            //Starts new session since we cannot know when the old session ended
            this.setSessionInfo(id, "0", "0");
            // This message is logged even when setSessionInfo rejected a null or empty id and
            // stored nothing.
            WTLogger.i(String.Format("Started new session: ID = {0}", id));
        }
        #endregion

        #region WAT
        public void triggerEvent(string anEvent)
        {
            #region uri validation
            // A string without the scheme returns silently, without a log entry.
            if (!anEvent.Split('?')[0].Contains("wtdc://")) return;
            #endregion
            // If there is no '?', IndexOf gives -1 and the Substring starts at 0, so the whole
            // string is parsed.
            anEvent = anEvent.Substring(anEvent.IndexOf('?') + 1);
            // For the example above, the tokens come out as '{', "onButtonClick", ':', "/b", "d",
            // "t", '{', "k", ':', "v", '}', '}'. Punctuation is held as boxed ints and text as
            // strings.
            var langTokens = tokenizer(anEvent);
            #region parser
            object[] json;
            // For the example, parseJson yields ["onButtonClick", "/b", "d", "t", {k:v}]: five
            // elements, the name followed by four arguments.
            parseJson(langTokens, out json);
            #endregion
            #region Parsed object null-check
            // parseJson sets its output to null on every structural error it detects, after
            // logging the reason.
            if (json == null)
            {
                WTLogger.e(String.Format("Failed to parse: {0}", anEvent));
                return;
            }
            #endregion
            #region Enqueue Event
            // An empty result means no token was found at the position where the function name is
            // expected.
            if (json.Length == 0)
            {
                WTLogger.e(String.Format("Failed to parse: {0}", anEvent));
                return;
            }
            // The name is whatever sat at the second token position, which can be a punctuation
            // int when the payload is malformed; that case is logged here.
            if (!(json[0] is string))
            {
                WTLogger.e(String.Format("Expected function name string recieved: {0}", json[0].GetType()));
                return;
            }
            // Names that match no case are ignored without a log entry. Each case checks the
            // argument count, then each argument's runtime type, before casting.
            switch ((string)json[0])
            {
                case "onApplicationStart":
                    #region onApplicationStart
                    // Count 2 means at least three elements: the name, an application name string
                    // and a dictionary.
                    if (!hasArguments(json, 2)) return;
                    // The dictionary argument is required, even though ApplicationStart itself
                    // accepts null; an empty {} block satisfies the check.
                    if (!(json[1] is string) || !(json[2] is Dictionary<string, string>))
                    {
                        WTLogger.e(String.Format("ApplicationStart requires (string, Dictionary<string,string>) recieved: ({0},{1})", json[1].GetType(), json[2].GetType()));
                        return;
                    }
                    ApplicationStart(
                        (string)json[1],
                        (Dictionary<string, string>)json[2]);
                    #endregion
                    break;
                case "onApplicationError":
                    #region onApplicationError
                    // Same shape as onApplicationStart: a name string followed by a dictionary.
                    if (!hasArguments(json, 2)) return;
                    if (!(json[1] is string) || !(json[2] is Dictionary<string, string>))
                    {
                        WTLogger.e(String.Format("ApplicationError requires (string, Dictionary<string,string>) recieved: ({0},{1})", json[1].GetType(), json[2].GetType()));
                        return;
                    }
                    ApplicationError(
                        (string)json[1],
                        (Dictionary<string, string>)json[2]);
                    #endregion
                    break;
                case "onApplicationTerminate":
                    #region onApplicationTerminate
                    // Terminate goes through the synchronous pipeline, so this call returns only
                    // after the event is queued.
                    if (!hasArguments(json, 2)) return;
                    if (!(json[1] is string) || !(json[2] is Dictionary<string, string>))
                    {
                        WTLogger.e(String.Format("ApplicationTerminate requires (string, Dictionary<string,string>) recieved: ({0},{1})", json[1].GetType(), json[2].GetType()));
                        return;
                    }
                    ApplicationTerminate(
                        (string)json[1],
                        (Dictionary<string, string>)json[2]);
                    #endregion
                    break;
                case "onApplicationBackground":
                    #region onApplicationBackground
                    // Background is also recorded synchronously on the thread that called
                    // triggerEvent.
                    if (!hasArguments(json, 2)) return;
                    if (!(json[1] is string) || !(json[2] is Dictionary<string, string>))
                    {
                        WTLogger.e(String.Format("ApplicationBackground requires (string, Dictionary<string,string>) recieved: ({0},{1})", json[1].GetType(), json[2].GetType()));
                        return;
                    }
                    ApplicationBackground(
                        (string)json[1],
                        (Dictionary<string, string>)json[2]);
                    #endregion
                    break;
                case "onApplicationForeground":
                    #region onApplicationForeground
                    // Same argument shape as the other application cases.
                    if (!hasArguments(json, 2)) return;
                    if (!(json[1] is string) || !(json[2] is Dictionary<string, string>))
                    {
                        WTLogger.e(String.Format("ApplicationForeground requires (string, Dictionary<string,string>) recieved: ({0},{1})", json[1].GetType(), json[2].GetType()));
                        return;
                    }
                    ApplicationForeground(
                        (string)json[1],
                        (Dictionary<string, string>)json[2]);
                    #endregion
                    break;
                case "onAdClickEvent":
                    #region onAdClickEvent
                    // Needs path, description, type, dictionary and ad name, which is six elements
                    // including the function name.
                    if (!hasArguments(json, 5)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string))
                    {
                        WTLogger.e(String.Format("AdClickEvent requires (string,string,string,Dictionary<string,string>,string) recieved: ({0},{1},{2},{3},{4})", json[1].GetType(),json[2].GetType(),json[3].GetType(),json[4].GetType(),json[5].GetType()));
                        return;
                    }
                    AdClickEvent(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string)json[5]);
                    #endregion
                    break;
                case "onAdImpressionEvent":
                    #region onAdImpressionEvent
                    // The ad list must come from a [...] block, which parseJson turns into a
                    // string[]. Example: {"onAdImpressionEvent":"/p","d","t",{},["a1","a2"]}.
                    if (!hasArguments(json, 5)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string[]))
                    {
                        WTLogger.e(String.Format("AdImpressionEvent requires (string,string,string,Dictionary<string,string>,string[]) recieved: ({0},{1},{2},{3},{4})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType(), json[5].GetType()));
                        return;
                    }
                    AdImpressionEvent(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string[])json[5]);
                    #endregion
                    break;
                case "onButtonClick":
                    #region onButtonClick
                    // Four arguments after the name: three strings and a dictionary, matching the
                    // worked example in the triggerEvent comment.
                    if (!hasArguments(json, 4)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>))
                    {
                        WTLogger.e(String.Format("ButtonClick requires (string,string,string,Dictionary<string,string>) recieved: ({0},{1},{2},{3})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType()));
                        return;
                    }
                    ButtonClick(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4]);
                    #endregion
                    break;
                case "onConversionEvent":
                    #region onConversionEvent
                    // Six arguments: path, description, type, dictionary, content group and
                    // conversion name.
                    if (!hasArguments(json, 6)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string) || !(json[6] is string))
                    {
                        WTLogger.e(String.Format("ConversionEvent requires (string,string,string,Dictionary<string,string>,string,string) recieved: ({0},{1},{2},{3},{4},{5})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType(), json[5].GetType(), json[6].GetType()));
                        return;
                    }
                    ConversionEvent(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string)json[5],
                        (string)json[6]);
                    #endregion
                    break;
                case "onCustomEvent":
                    #region onCustomEvent
                    // CustomEvent has no event type, so the dictionary is the third argument here
                    // instead of the fourth.
                    if (!hasArguments(json, 3)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is Dictionary<string, string>))
                    {
                        WTLogger.e(String.Format("CustomEvent requires (string,string,Dictionary<string,string>) recieved: ({0},{1},{2})", json[1].GetType(), json[2].GetType(), json[3].GetType()));
                        return;
                    }
                    CustomEvent(
                        (string)json[1],
                        (string)json[2],
                        (Dictionary<string, string>)json[3]);
                    #endregion
                    break;
                case "onMediaEvent":
                    #region onMediaEvent
                    // Eight arguments: the usual four, then content group, media name, media type
                    // and media event type, in the order MediaEvent takes them.
                    if (!hasArguments(json, 8)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string) || !(json[6] is string) || !(json[7] is string) || !(json[8] is string))
                    {
                        WTLogger.e(String.Format("MediaEvent requires (string,string,string,Dictionary<string,string>,string,string,string,string) recieved: ({0},{1},{2},{3},{4},{5},{6},{7})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType(), json[5].GetType(), json[6].GetType(), json[7].GetType(), json[8].GetType()));
                        return;
                    }
                    MediaEvent(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string)json[5],
                        (string)json[6],
                        (string)json[7],
                        (string)json[8]);
                    #endregion
                    break;
                case "onProductView":
                    #region onProductView
                    // Seven arguments, ending with content group, product id and SKU.
                    if (!hasArguments(json, 7)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string) || !(json[6] is string) || !(json[7] is string))
                    {
                        WTLogger.e(String.Format("ProductView requires (string,string,string,Dictionary<string,string>,string,string,string) recieved: ({0},{1},{2},{3},{4},{5},{6})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType(), json[5].GetType(), json[6].GetType(), json[7].GetType()));
                        return;
                    }
                    ProductView(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string)json[5],
                        (string)json[6],
                        (string)json[7]);
                    #endregion
                    break;
                case "onScreenView":
                    #region onScreenView
                    // Five arguments, with the content group after the dictionary, as ScreenView
                    // takes them.
                    if (!hasArguments(json, 5)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string))
                    {
                        WTLogger.e(String.Format("ScreenView requires (string,string,string,Dictionary<string,string>,string,string,string) recieved: ({0},{1},{2},{3},{4})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType(), json[5].GetType()));
                        return;
                    }
                    ScreenView(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string)json[5]);
                    #endregion
                    break;
                case "onSearchEvent":
                    #region onSearchEvent
                    // Six arguments, ending with the search phrase and result.
                    if (!hasArguments(json, 6)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string) || !(json[6] is string))
                    {
                        WTLogger.e(String.Format("SearchEvent requires (string,string,string,Dictionary<string,string>,string,string,string) recieved: ({0},{1},{2},{3},{4},{5})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType(), json[5].GetType(), json[6].GetType()));
                        return;
                    }
                    SearchEvent(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string)json[5],
                        (string)json[6]);
                    #endregion
                    break;
                case "onContentView":
                    #region onContentView
                    // Five arguments with the same shape as onScreenView, dispatched to
                    // ContentView.
                    if (!hasArguments(json, 5)) return;
                    if (!(json[1] is string) || !(json[2] is string) || !(json[3] is string) || !(json[4] is Dictionary<string, string>) || !(json[5] is string))
                    {
                        WTLogger.e(String.Format("SearchEvent requires (string,string,string,Dictionary<string,string>,string,string,string) recieved: ({0},{1},{2},{3},{4})", json[1].GetType(), json[2].GetType(), json[3].GetType(), json[4].GetType(), json[5].GetType()));
                        return;
                    }
                    ContentView(
                        (string)json[1],
                        (string)json[2],
                        (string)json[3],
                        (Dictionary<string, string>)json[4],
                        (string)json[5]);
                    #endregion
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Returns true when there are more than count elements, which means count arguments after
        /// the function name. Otherwise it logs the required and received argument counts, where
        /// the received count is the length minus one.
        /// </summary>
        private bool hasArguments(object[] json, int count)
        {
            if (json.Length > count) return true;
            WTLogger.e(String.Format("{0} requires {1} arguments recieved: {2}", json[0], count, json.Length - 1));
            return false;
        }

        /// <summary>
        /// Splits the payload into boxed ints for the five characters : [ ] { } and strings for
        /// quoted text. Every other character outside quotes (commas, spaces, digits, backslash,
        /// pipe) is dropped, so unquoted values never become tokens.
        /// </summary>
        private object[] tokenizer(string anEvent)
        {
            // True between an opening quote and its closing quote; while true, characters collect
            // into builder instead of being lexed.
            bool readMode = false;
            List<object> lexedList = new List<object>();
            StringBuilder builder = new StringBuilder();
            int intParsedToken;
            int i;
            for (i = 0; i < anEvent.Length; i++)
            {
                if (readMode == false)
                {//Character token lexing
                    switch (anEvent[i])
                    {
                        case ':':
                            // The character code is stored as a boxed int so the parser can tell
                            // punctuation from strings with "is int" and switch on it against char
                            // literals.
                            intParsedToken = ':';
                            lexedList.Add(intParsedToken);
                            break;
                        case '[':
                            intParsedToken = '[';
                            lexedList.Add(intParsedToken);
                            break;
                        case ']':
                            intParsedToken = ']';
                            lexedList.Add(intParsedToken);
                            break;
                        case '{':
                            intParsedToken = '{';
                            lexedList.Add(intParsedToken);
                            break;
                        case '}':
                            intParsedToken = '}';
                            lexedList.Add(intParsedToken);
                            break;
                        // Backslash and pipe are dropped here, just like any character not listed
                        // in the switch.
                        case '\\':
                            break;
                        case '|':
                            break;
                        // A quote outside a string starts read mode; the quote itself is not kept.
                        case '\"':
                            readMode = true;
                            break;
                    }
                }
                else
                {//Read string mode
                    // i is at least 1 here, because read mode can only start after a quote at an
                    // earlier index. A backslash-quote pair keeps both characters, because the
                    // backslash was already appended as an ordinary character on the previous
                    // step.
                    if (anEvent[i] == '\"' && anEvent[i - 1] == '\\')
                    {
                        builder.Append(anEvent[i]);
                    }
                    else if (anEvent[i] == '\"' && anEvent[i - 1] != '\\')
                    {
                        // The closing quote emits the collected text, so "" yields an empty string
                        // token. Text left open at the end of the payload is never emitted.
                        lexedList.Add(builder.ToString());
                        builder.Clear();
                        readMode = false;
                    }
                    else
                    {
                        builder.Append(anEvent[i]);
                    }
                }
            }
            return lexedList.ToArray();
        }

        /// <summary>
        /// Turns the token list into the name plus positional arguments. The token at index 1
        /// becomes the name; indexes 0 and 2 (the opening brace and colon in well-formed input) are
        /// skipped; from index 3, top-level strings become arguments, one {...} block becomes a
        /// Dictionary&lt;string,string&gt; and one [...] block becomes a string[]. Nesting of any
        /// kind sets the output to null.
        /// </summary>
        private void parseJson(object[] tokenizedEvent, out object[] parsedEvent)
        {
            List<object> aJsonEvent = new List<object>();
            // One dictionary and one list are reused for the whole parse, so a second {...} or
            // [...] block adds the same object again, holding the entries of both blocks.
            Dictionary<string, string> curJsonParseDict = new Dictionary<string, string>();
            List<string> curJsonParseOption = new List<string>();
            bool optionArray = false;
            bool dict = false;
            bool assignValue = false;
            int i;
            for (i = 0; i < tokenizedEvent.Length; i++)
            {
                // The name is taken whatever its type; triggerEvent checks afterwards that it is a
                // string.
                if (i == 1)
                {
                    aJsonEvent.Add(tokenizedEvent[i]);
                }
                if (i > 2)
                {
                    if (tokenizedEvent[i] is int)
                    {
                        switch ((int)tokenizedEvent[i])
                        {
                            case ':':
                                // A colon as the last token means a key with no value.
                                if (i + 1 >= tokenizedEvent.Length)
                                {
                                    WTLogger.e("Json event string ended before a Dictionary value");
                                    parsedEvent = null;
                                    return;
                                }
                                // In the tokenizer's output, a value that is not a string can only
                                // be punctuation such as '{' or '[', which would be a nested
                                // structure.
                                if (tokenizedEvent[i + 1] is String)
                                {
                                    assignValue = true;
                                }
                                else
                                {//Expected "string" got int
                                    WTLogger.e(String.Format("Json event string cannot contain nested objects, found {0} in Dictionary", Convert.ToChar(tokenizedEvent[i + 1])));
                                    parsedEvent = null;
                                    return;
                                }
                                break;
                            case '{':
                                if (dict)
                                {//No such thing as a json object/dictionary in a json object/dictionary
                                    WTLogger.e("Json string cannot contain nested structures, found Dictionary in Dictionary");
                                    parsedEvent = null;
                                    return;
                                }
                                else if (optionArray)
                                {
                                    WTLogger.e("Json string cannot contain nested structures, found Dictionary in Array");
                                    parsedEvent = null;
                                    return;
                                }
                                else
                                {//Mark the start of the dictionary
                                    dict = true;
                                }
                                break;
                            // A closing brace outside a dictionary, such as the payload's outer
                            // closing brace, only clears the flag.
                            case '}':
                                if (dict)
                                {//We are actually in a dictionary, add the dictionary
                                    // The dictionary is added at its closing brace, so its
                                    // position among the arguments is where the block ends.
                                    aJsonEvent.Add(curJsonParseDict);
                                }
                                dict = false;//We are no longer in a dictionary
                                break;
                            case '[':
                                if (dict)
                                {//No such thing as a json array in a json object
                                    WTLogger.e("Json string cannot contain nested structures, found Array in Dictionary");
                                    parsedEvent = null;
                                    return;
                                }
                                else if (optionArray)
                                {//Single depth our arrays
                                    WTLogger.e("Json string cannot contain nested structures, found Array in Array");
                                    parsedEvent = null;
                                    return;
                                }
                                else
                                {//Mark the start of the array
                                    optionArray = true;
                                }
                                break;
                            case ']':
                                if (optionArray)
                                {//We are actually in an array, add the array
                                    aJsonEvent.Add(curJsonParseOption.ToArray());
                                }
                                optionArray = false;//We are no longer in an array
                                break;
                        }
                    }
                    //Special care for objects in our Dictionary/Array
                    if ((dict) && (assignValue != false))
                    {//Inserting into our temporary Dictionary
                        // Covers input such as {]:"v"}, where the token before the colon is
                        // punctuation.
                        if (!(tokenizedEvent[i - 1] is string))
                        {
                            WTLogger.e("Json event string Dictionary key must be a string");
                            parsedEvent = null;
                            return;
                        }
                        curJsonParseDict[(string)tokenizedEvent[i - 1]] = (string)tokenizedEvent[i + 1];
                        assignValue = false;
                    }
                    else if (optionArray && !(tokenizedEvent[i] is int))
                    {//Inserting into our temporary Array
                        // Strings inside brackets are collected as array elements; the cast is
                        // valid because the tokenizer emits only ints and strings.
                        curJsonParseOption.Add((string)tokenizedEvent[i]);
                    }
                    else if (!(tokenizedEvent[i] is int) && !dict && !optionArray)
                    {//Normal list: explcitly not in Dictionary or Array
                        // Top-level strings are appended in order; these are the positional
                        // arguments that triggerEvent type-checks.
                        aJsonEvent.Add(tokenizedEvent[i]);
                    }
                }
            }
            parsedEvent = aJsonEvent.ToArray();
        }
        #endregion

        #region SDK Properties
        /// <summary>
        /// Edits configDoc in memory only; saveXML writes it out. It looks at root child elements
        /// that have attributes and a non-empty name attribute, and sets the value of every one
        /// whose name matches. When none match, it appends &lt;string
        /// name="paramName"&gt;paramValue&lt;/string&gt;.
        /// </summary>
        private void updateXML(String paramName, String paramValue)
        {
            //An earlier setter's save thread may be writing configDoc out
            xmlSaveMutex.WaitOne();
            try
            {
                var matches = from element in configDoc.Root.Elements()
                              where element.HasAttributes && !String.IsNullOrEmpty(element.Attribute("name").Value)
                              select element;
                bool found = false;
                foreach (var attribute in matches)
                {
                    // Name matching is ordinal and case-sensitive, so "WT_DC_URL" would add a new
                    // element rather than update "wt_dc_url".
                    if (attribute.Attribute("name").Value.Equals(paramName))
                    {
                        attribute.Value = paramValue;
                        found = true;
                    }
                }
                if (!found)
                {
                    XElement addedElement = new XElement("string", new XAttribute("name", paramName));
                    addedElement.SetValue(paramValue);
                    configDoc.Root.Add(addedElement);
                }
            }
            finally
            {
                // Released in finally, so an exception during the edit cannot leave the mutex
                // held.
                xmlSaveMutex.ReleaseMutex();
            }
        }
        /// <summary>
        /// Runs on its own thread, started by each persisting setter. It overwrites the config file
        /// in isolated storage with the whole current document, so each save includes every
        /// in-memory edit made before it got the mutex.
        /// </summary>
        private void saveXML()
        {
            //Save setting to disk
            xmlSaveMutex.WaitOne();
            try
            {
                // FileMode.Open opens an existing file only and does not create one. A failure
                // that surfaces as IsolatedStorageException is logged below, and the document
                // stays unsaved.
                using (IsolatedStorageFileStream writeStream = new IsolatedStorageFileStream("cysarex.xml", FileMode.Open, IsolatedStorageFile.GetUserStoreForApplication()))
                {
                    // Truncates before writing so that a shorter document leaves no bytes from the
                    // previous, longer content at the end of the file.
                    writeStream.SetLength(0);
                    configDoc.Save(writeStream);
                }
            }
            catch (IsolatedStorageException)
            {
                WTLogger.e(String.Format("Unable to access {0} in isolated storage", "cysarex.xml"));
            }
            // Releases the mutex after both the normal write and the logged-exception path.
            xmlSaveMutex.ReleaseMutex();
        }

        public void set_wt_dc_app_category(String param, bool persist)
        {
            // Every setter follows this pattern: the live value changes at once, and event methods
            // called afterwards use it. With persist true, the XML is edited on the calling thread
            // and then a new thread saves it, so the caller does not wait for storage.
            dcsSDKState.WTConfig.wt_dc_app_category = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_app_category", param));
            if (persist)
            {
                // The edit is done before the save thread starts, so the thread, or any later
                // save, writes a document that already holds this value.
                updateXML("wt_dc_app_category", param);
                // Each persisting call starts its own thread. Calls made in quick succession take
                // turns on xmlSaveMutex, and each one rewrites the full file.
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_app_category", param));
            }
        }

        public String get_wt_dc_app_category()
        {
            // Getters return the live value, including changes made with persist false that will
            // not survive a restart.
            return dcsSDKState.WTConfig.wt_dc_app_category;
        }

        public void set_wt_dc_app_name(String param, bool persist)
        {
            // Changes the fallback that the application lifecycle methods use when they are given
            // a null or empty name.
            dcsSDKState.WTConfig.wt_dc_app_name = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_app_name", param));
            if (persist)
            {
                updateXML("wt_dc_app_name", param);
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_app_name", param));
            }
        }

        public String get_wt_dc_app_name()
        {
            return dcsSDKState.WTConfig.wt_dc_app_name;
        }

        public void set_wt_dc_app_publisher(String param, bool persist)
        {
            dcsSDKState.WTConfig.wt_dc_app_publisher = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_app_publisher", param));
            if (persist)
            {
                updateXML("wt_dc_app_publisher", param);
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_app_publisher", param));
            }
        }

        public String get_wt_dc_app_publisher()
        {
            return dcsSDKState.WTConfig.wt_dc_app_publisher;
        }

        public void set_wt_dc_app_version(String param, bool persist)
        {
            dcsSDKState.WTConfig.wt_dc_app_version = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_app_version", param));
            if (persist)
            {
                updateXML("wt_dc_app_version", param);
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_app_version", param));
            }
        }

        public String get_wt_dc_app_version()
        {
            return dcsSDKState.WTConfig.wt_dc_app_version;
        }

        public void set_wt_dc_charge_threshold_minimum(int param, bool persist)
        {
            // Integer settings are written to the XML as Convert.ToString text.
            dcsSDKState.WTConfig.wt_dc_charge_threshold_minimum = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_charge_threshold_minimum", param));
            if (persist)
            {
                updateXML("wt_dc_charge_threshold_minimum", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_charge_threshold_minimum", param));
            }
        }

        public int get_wt_dc_charge_threshold_minimum()
        {
            return dcsSDKState.WTConfig.wt_dc_charge_threshold_minimum;
        }

        public void set_wt_dc_dcsid(String param, bool persist)
        {
            dcsSDKState.WTConfig.wt_dc_dcsid = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_dcsid", param));
            if (persist)
            {
                updateXML("wt_dc_dcsid", param);
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_dcsid", param));
            }
        }

        public String get_wt_dc_dcsid()
        {
            return dcsSDKState.WTConfig.wt_dc_dcsid;
        }

        public void set_wt_dc_debug(bool param, bool persist)
        {
            // Bools are stored as Convert.ToString output, which is "True" or "False".
            dcsSDKState.WTConfig.wt_dc_debug = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_debug", param));
            if (persist)
            {
                updateXML("wt_dc_debug", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_debug", param));
            }
        }

        public bool get_wt_dc_debug()
        {
            return dcsSDKState.WTConfig.wt_dc_debug;
        }

        public void set_wt_dc_enabled(bool param, bool persist)
        {
            // Every event method checks this value first, so false stops recording immediately.
            // The queue handler is not stopped here, and true does not start it; only construction
            // and the Activated handler start processing.
            dcsSDKState.WTConfig.wt_dc_enabled = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_enabled", param));
            if (persist)
            {
                updateXML("wt_dc_enabled", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_enabled", param));
            }
        }

        public bool get_wt_dc_enabled()
        {
            return dcsSDKState.WTConfig.wt_dc_enabled;
        }

        public void set_wt_dc_event_retry_maximum(int param, bool persist)
        {
            dcsSDKState.WTConfig.wt_dc_event_retry_maximum = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_event_retry_maximum", param));
            if (persist)
            {
                updateXML("wt_dc_event_retry_maximum", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_event_retry_maximum", param));
            }
        }

        public int get_wt_dc_event_retry_maximum()
        {
            return dcsSDKState.WTConfig.wt_dc_event_retry_maximum;
        }

        public void set_wt_dc_event_table_size_maximum(int param, bool persist)
        {
            // Only the shared configuration changes here; how the queue uses this maximum is up to
            // the code that reads WTConfig.
            dcsSDKState.WTConfig.wt_dc_event_table_size_maximum = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_event_table_size_maximum", param));
            if (persist)
            {
                updateXML("wt_dc_event_table_size_maximum", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_event_table_size_maximum", param));
            }
        }

        public int get_wt_dc_event_table_size_maximum()
        {
            return dcsSDKState.WTConfig.wt_dc_event_table_size_maximum;
        }

        public void set_wt_dc_session_maximum(int param, bool persist)
        {
            dcsSDKState.WTConfig.wt_dc_session_maximum = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_session_maximum", param));
            if (persist)
            {
                updateXML("wt_dc_session_maximum", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_session_maximum", param));
            }
        }

        public int get_wt_dc_session_maximum()
        {
            return dcsSDKState.WTConfig.wt_dc_session_maximum;
        }

        public void set_wt_dc_session_timeout(int param, bool persist)
        {
            // Stored in the live configuration that the parameter factory was given at
            // construction, so later events see the new value without rebuilding the factory.
            dcsSDKState.WTConfig.wt_dc_session_timeout = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_session_timeout", param));
            if (persist)
            {
                updateXML("wt_dc_session_timeout", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_session_timeout", param));
            }
        }

        public int get_wt_dc_session_timeout()
        {
            return dcsSDKState.WTConfig.wt_dc_session_timeout;
        }

        public void set_wt_dc_timezone(int param, bool persist)
        {
            dcsSDKState.WTConfig.wt_dc_timezone = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_timezone", param));
            if (persist)
            {
                updateXML("wt_dc_timezone", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_timezone", param));
            }
        }

        public int get_wt_dc_timezone()
        {
            return dcsSDKState.WTConfig.wt_dc_timezone;
        }

        public void set_wt_dc_url(String param, bool persist)
        {
            // Convert.ToString on a string returns that string, so the value is written to the XML
            // as given.
            dcsSDKState.WTConfig.wt_dc_url = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_url", param));
            if (persist)
            {
                updateXML("wt_dc_url", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_url", param));
            }
        }

        public String get_wt_dc_url()
        {
            return dcsSDKState.WTConfig.wt_dc_url;
        }

        public void set_wt_dc_queue_monitor_check_period(int param, bool persist)
        {
            // The queue handler received the same SDK state object, so this value is visible to it
            // through WTConfig.
            dcsSDKState.WTConfig.wt_dc_queue_monitor_check_period = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_queue_monitor_check_period", param));
            if (persist)
            {
                updateXML("wt_dc_queue_monitor_check_period", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_queue_monitor_check_period", param));
            }
        }

        public int get_wt_dc_queue_monitor_check_period()
        {
            return dcsSDKState.WTConfig.wt_dc_queue_monitor_check_period;
        }

        public void set_wt_dc_queue_sleep_time_after_net_error(int param, bool persist)
        {
            // Like the other queue timing settings, this changes the shared configuration only and
            // sends nothing to the handler directly.
            dcsSDKState.WTConfig.wt_dc_queue_sleep_time_after_net_error = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_queue_sleep_time_after_net_error", param));
            if (persist)
            {
                updateXML("wt_dc_queue_sleep_time_after_net_error", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_queue_sleep_time_after_net_error", param));
            }
        }

        public int get_wt_dc_queue_sleep_time_after_net_error()
        {
            return dcsSDKState.WTConfig.wt_dc_queue_sleep_time_after_net_error;
        }

        public void set_wt_dc_queue_sleep_time_between_sends(int param, bool persist)
        {
            dcsSDKState.WTConfig.wt_dc_queue_sleep_time_between_sends = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_queue_sleep_time_between_sends", param));
            if (persist)
            {
                updateXML("wt_dc_queue_sleep_time_between_sends", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_queue_sleep_time_between_sends", param));
            }
        }

        public int get_wt_dc_queue_sleep_time_between_sends()
        {
            return dcsSDKState.WTConfig.wt_dc_queue_sleep_time_between_sends;
        }

        public void set_wt_dc_queue_retry_attempts_between_sleeps(int param, bool persist)
        {
            // Same set, log and optional save pattern as the other setters.
            dcsSDKState.WTConfig.wt_dc_queue_retry_attempts_between_sleeps = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_queue_retry_attempts_between_sleeps", param));
            if (persist)
            {
                updateXML("wt_dc_queue_retry_attempts_between_sleeps", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_queue_retry_attempts_between_sleeps", param));
            }
        }

        public int get_wt_dc_queue_retry_attempts_between_sleeps()
        {
            return dcsSDKState.WTConfig.wt_dc_queue_retry_attempts_between_sleeps;
        }

        public void set_wt_dc_response_timeout(int param, bool persist)
        {
            // The live value is changed first; persisting follows only when persist is true.
            dcsSDKState.WTConfig.wt_dc_response_timeout = param;
            WTLogger.i(String.Format("Set {0} to: {1}", "wt_dc_response_timeout", param));
            if (persist)
            {
                updateXML("wt_dc_response_timeout", Convert.ToString(param));
                Thread saveThread = new Thread(saveXML);
                saveThread.Start();
                WTLogger.i(String.Format("Set {0} to: {1} , and persisted value on disk", "wt_dc_response_timeout", param));
            }
        }

        public int get_wt_dc_response_timeout()
        {
            return dcsSDKState.WTConfig.wt_dc_response_timeout;
        }
        #endregion
        #region WAT short cut to testing
        /// <summary>
        /// Private helper that reports how many events are currently in the queue.
        /// </summary>
        private int getEvtQueueSize()
        {
            return _EvtQueue.Count();
        }
        /// <summary>
        /// Private helper that reports how many entries the key/value store holds.
        /// </summary>
        private int getKVPSize()
        {
            return _KVPStore.Count;
        }
        private void pauseEventQueueProcessing(bool on)
        {
            // Inverted on purpose: passing true pauses processing by setting ProcessEvents to
            // false, and passing false resumes it.
            _QueueHandler.ProcessEvents = !on;
        }
        #endregion
    }
}
