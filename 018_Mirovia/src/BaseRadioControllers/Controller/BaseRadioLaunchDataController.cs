/*
 * Drives the app's start-up launch-data exchange with the radio server: it fetches a response over
 * the web client, slices an XML payload out of the body, and parses it into general-alert,
 * upgrade-alert and dynamic-property settings. Each step sets LaunchState, and the concrete
 * subclass's Proceed decides what runs next from that state. Activate restarts the flow after
 * errors or dismissed warnings. Every piece of launch progress is written to
 * PhoneApplicationService state as it changes, and Init reads it back, so a controller rebuilt
 * after tombstoning resumes where the previous one stopped. Alerts are shown through
 * BaseRadioApplication, and their Closed handlers call Proceed to continue.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Log = Logger.Log;
using Microsoft.MobilePartner.Controls.Panorama;
using Microsoft.Phone.Shell;
using Mirovia.Controller.Alerts;
using Mirovia.Radio;
using Mirovia.Radio.UserControls;
using Platform;
using System.Windows.Controls;
using System.Xml;
using Microsoft.Phone.Net.NetworkInformation;
using System.Device.Location;
using System.Runtime.CompilerServices;

namespace BaseRadioControllers.Controller
{
    public abstract class BaseRadioLaunchDataController
    {
        /**
         * This class is used to process the launch data response from the server
         * and to display the alerts it carries
         */

        #region CONSTANTS

        private const String LAUNCHSTATE_KEY = "mirovia.radio.launchdatacontroller.launchstate";
        /// <summary>
        /// Holds the extracted XML text so BeginParse can still parse it after the in-memory field
        /// is lost.
        /// </summary>
        private const String LAUNCHDATARESULT_KEY = "mirovia.radio.launchdatacontroller.launchdataresult";
        /// <summary>
        /// The keys below persist the parsed alert data, so a restored controller shows the same
        /// alerts without fetching again.
        /// </summary>
        private const String ISCHECKINGSUBSCRIPTION_KEY = "mirovia.radio.launchdatacontroller.ischeckingsubscription";

        private const String GENERALALERTMESSAGE_KEY = "mirovia.radio.launchdatacontroller.generalalertmessage";
        private const String ISGENERALALERT_KEY = "mirovia.radio.launchdatacontroller.isgeneralalert";

        private const String ISUPGRADEALERT_KEY =
            "mirovia.radio.launchdatacontroller.isupgradealert";

        private const String ISFORCEDUPGRADEALERT_KEY =
            "mirovia.radio.launchdatacontroller.isupgradealertforced";

        private const String UPGRADEALERTURL_KEY =
            "mirovia.radio.launchdatacontroller.upgradealerturl";

        public const String TrialTimeLeft = "TrialTimeLeft";

        #endregion

        #region ENUMERATIONS

        /// <summary>
        /// The second group of names are aliases that share the first group's values. For example,
        /// Connect == GETTINGLAUNCHDATA, so a switch cannot list both as separate cases, and
        /// ToString on such a value may give either name.
        /// </summary>
        public enum LaunchStates
        {
            NONE,
            DATAWARNING,
            DATAWARNINGDISMISSED,
            GETTINGLAUNCHDATA,
            PARSINGLAUNCHDATA,
            UPGRADEALERTDISPLAYED,
            SUBSCRIPTIONALERTDISPLAYED,
            GENERALALERTDISPLAYED,
            COMPLETE,
            ERROR,
            EULA,
            EULADISMISSED,
            GETTINGLOCATION,
            // The operator variant's names for the same states.
            Init = NONE,
            CheckForEulaGetLaunchData = EULA,
            EulaAccepted = EULADISMISSED,
            CheckForDataWarningGetLaunchData = DATAWARNING,
            DataWarningAccepted = DATAWARNINGDISMISSED,
            Connect = GETTINGLAUNCHDATA,
            ConnectError = ERROR,
            BeginParse = PARSINGLAUNCHDATA,
            DisplayUpgradeAlert = UPGRADEALERTDISPLAYED,
            DisplaySubscriptionAlert = SUBSCRIPTIONALERTDISPLAYED,
            DisplayAnnoucementAndUpsellAlert = GENERALALERTDISPLAYED,
            GetLocation = GETTINGLOCATION,
            Exit = COMPLETE
        }

        #endregion

        public abstract void Activate();
        protected abstract void Proceed(bool bActivate = true);

        #region DELEGATES                                                     

        /// <summary>
        /// Delegates exposed for callers. LaunchStateChanged is raised by the LaunchState setter.
        /// </summary>
        public DelegateComplete Complete;
        public DelegateLaunchStateChanged LaunchStateChanged;
        /// <summary>
        /// Every subscription and trial query below reads this object. A null value makes them
        /// throw NullReferenceException.
        /// </summary>
        protected BaseAccessInfo AccessInfo;

        #endregion DELEGATES

        #region FIELDS                                                        

        /// <summary>
        /// These name the response headers that hold the payload offset and length. The completion
        /// handler reads both headers and treats the response as an authentication failure unless
        /// both parse as long.
        /// </summary>
        protected string IMAGE_OFFSET;
        protected string IMAGE_LENGTH;

        private MiroviaWebClient mLaunchDataWebClient;
        protected string mLaunchDataResult;
        private bool mIsServerUpgradeAlert;
        /// <summary>
        /// True only when the last parsed response carried FUPGR without CHUPGR. It decides whether
        /// closing the upgrade alert ends the app flow.
        /// </summary>
        public bool mIsServerUpgradeAlertForced { get; private set; }
        protected String mServerUpgradeUrl;
        private bool mIsServerGeneralAlert;
        private String mServerGeneralAlertMessage;

        /// <summary>
        /// Set by the first constructor run. Nothing in this class resets it, so any later
        /// construction throws.
        /// </summary>
        private static BaseRadioLaunchDataController mInstance;

        private LaunchStates mLaunchState;

        /// <summary>
        /// Short tag for the last failure: "T" timeout, "S" stream error, "A" missing or unparsable
        /// headers, "XML" bad payload, "P" NotSupportedException.
        /// </summary>
        protected String mErrorCode = String.Empty;

        #endregion FIELDS

        #region PROPERTIES                                                    

        public LaunchStates LaunchState
        {
            get { return mLaunchState; }
            // The value is saved to page state before listeners are notified, so a handler that
            // reads the stored state sees the new value. The event fires on every assignment, even
            // when the value is unchanged.
            protected set
            {
                mLaunchState = value;
                PhoneApplicationService.Current.State[LAUNCHSTATE_KEY] = value;
                // fire event
                if (LaunchStateChanged != null)
                    LaunchStateChanged();
            }
        }

        private bool mIsCheckingSubscription;

        /// <summary>
        /// Becomes true when a request starts. It turns false only after a response body has been
        /// extracted, so errors and cancellations leave it true.
        /// </summary>
        public bool IsCheckingSubscription
        {
            get { return mIsCheckingSubscription; }
            private set
            {
                mIsCheckingSubscription = value;
                PhoneApplicationService.Current.State[ISCHECKINGSUBSCRIPTION_KEY] = value;
            }
        }

        #endregion PROPERTIES

        #region CONSTRUCTOR                                                   
        /// <summary>
        /// Enforces a single live controller, then restores saved progress from page state.
        /// </summary>
        protected BaseRadioLaunchDataController()
        {
            if (mInstance != null)
                throw new Exception("Only One Instance of LaunchDataController should be instantiated at a time");

            mInstance = this;
            Init();
        }

        /// <summary>
        /// The defaults apply on a fresh launch: IsCheckingSubscription true, state NONE, both
        /// alert flags false, and no messages or URL.
        /// </summary>
        protected virtual void Init()
        {
            mIsCheckingSubscription = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, ISCHECKINGSUBSCRIPTION_KEY, true);
            mLaunchState = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, LAUNCHSTATE_KEY, LaunchStates.NONE);
            mServerGeneralAlertMessage = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, GENERALALERTMESSAGE_KEY, (String)null);
            mIsServerGeneralAlert = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, ISGENERALALERT_KEY, false);
            mIsServerUpgradeAlert = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, ISUPGRADEALERT_KEY, false);
            mIsServerUpgradeAlertForced = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, ISFORCEDUPGRADEALERT_KEY, false);
            mServerUpgradeUrl = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, UPGRADEALERTURL_KEY, (String)null);
        }

        #endregion CONSTRUCTOR

        #region METHODS                                                       

        /// <summary>
        /// These helpers only forward to AccessInfo. Subclasses can override them.
        /// </summary>
        public virtual bool IsTrial()
        {
            return AccessInfo.IsBaseTrial();
        }

        public virtual bool IsSubscription()
        {
            return AccessInfo.Basic == SUBSCRIPTION_STATE.SUBSCRIBED;
        }

        public virtual void SetSubscription(SUBSCRIPTION_STATE state)
        {
            AccessInfo.Basic = state;
        }

        #endregion METHODS

        #region XML PARSING FUNCTIONS                                         

        /// <summary>
        /// Each alert element that is present sets both the field and its page-state entry, so the
        /// effect survives tombstoning. An absent element leaves the earlier value in place. The
        /// method always ends by hiding the busy indicator and calling Proceed.
        /// </summary>
        protected virtual void parseLaunchData(XElement xe)
        {
            if (xe.Element("A") != null)
            {
                XElement ga = xe.Element("A");
                mIsServerGeneralAlert = true;
                PhoneApplicationService.Current.State[ISGENERALALERT_KEY] = true;
                mServerGeneralAlertMessage = ga.Value;
                PhoneApplicationService.Current.State[GENERALALERTMESSAGE_KEY] = ga.Value;
            }
            if (xe.Element("FUPGR") != null)
            {
                XElement upgrade = xe.Element("FUPGR");
                mIsServerUpgradeAlert = true;
                PhoneApplicationService.Current.State[ISUPGRADEALERT_KEY] = true;
                mIsServerUpgradeAlertForced = true;
                PhoneApplicationService.Current.State[ISFORCEDUPGRADEALERT_KEY] = true;
                mServerUpgradeUrl = upgrade.Value;
                PhoneApplicationService.Current.State[UPGRADEALERTURL_KEY] = upgrade.Value;
            }
            // Any upgrade child named CHUPGR overrides a FUPGR child and makes the alert optional,
            // and the cleared forced flag is written to the page state as well.
            if (xe.Element("CHUPGR") != null)
            {
                XElement upgrade = xe.Element("CHUPGR");
                mIsServerUpgradeAlert = true;
                PhoneApplicationService.Current.State[ISUPGRADEALERT_KEY] = true;
                mIsServerUpgradeAlertForced = false;
                PhoneApplicationService.Current.State[ISFORCEDUPGRADEALERT_KEY] = false;
                mServerUpgradeUrl = upgrade.Value;
                PhoneApplicationService.Current.State[UPGRADEALERTURL_KEY] = upgrade.Value;
            }

            // Each dynamicproperty child missing either its key or its value is skipped. Complete
            // pairs are handed to PropertiesManager by their text values.
            foreach (XElement dp in xe.Elements("dynamicproperty"))
            {
                XElement key = dp.Element("key");
                XElement value = dp.Element("value");

                if (key != null && value != null)
                {
                    PropertiesManager.SetProperty(key.Value, value.Value);
                }
            }

            // Remove the Loading Dialog as part of normal draneno
            BaseRadioApplication.HideBusy();
            Proceed();
        }

        /// <summary>
        /// Moves the flow back to the fetch state and lets the subclass's Proceed decide how to act
        /// on it.
        /// </summary>
        internal void Retry()
        {
            LaunchState = LaunchStates.GETTINGLAUNCHDATA;
            Proceed();
        }

        #endregion XML PARSING FUNCTIONS

        #region ALERT FUNCTIONS                                               

        /// <summary>
        /// Both close handlers restart the whole flow through Activate rather than resuming at a
        /// particular step.
        /// </summary>
        private void WifiWarningClosed(object sender, RoutedEventArgs args)
        {
            Log.Logger.Log("WiFi Warning Closed, Reactivating Launch Data Controller");
            Activate();
        }

        private void NetUnavailableWarningClosed(object sender, RoutedEventArgs args)
        {
            Log.Logger.Log("Connection Unavailable, Reactivating Launch Data Controller");
            Activate();
        }

        /// <summary>
        /// State goes back to NONE. The alert has no buttons or handlers, so the flow stays halted
        /// while it is shown.
        /// </summary>
        private void displayWifiAlert()
        {
            LaunchState = LaunchStates.NONE;
            Alert alert = new Alert();

            alert.Message = PropertiesManager.GetProperty("LaunchDataWifiAlertText") as string;
            alert.Title = Application.Current.Resources["UnableToSetUpTitle"] as string;
            alert.LeftButtonHandler = null;
            alert.RightButtonHandler = null;
            alert.LeftButtonText = null;
            alert.RightButtonText = null;

            BaseRadioApplication.DisplayAlert(alert);
        }

        /// <summary>
        /// Only the left "OK" button is set, and it just hides the alert. Nothing here restarts the
        /// flow.
        /// </summary>
        public void displayNetUnavailableAlert()
        {
            LaunchState = LaunchStates.NONE;
            Alert alert = new Alert();

            alert.Message = PropertiesManager.GetProperty("NetworkUnavailableAlertText") as string;
            alert.Title = "No Network Connection";
            alert.LeftButtonHandler = HideAlert;
            alert.RightButtonHandler = null;
            alert.LeftButtonText = "OK";
            alert.RightButtonText = null;

            BaseRadioApplication.DisplayAlert(alert);
        }

        /// <summary>
        /// This alert is buttonless like the WiFi one and also resets the state to NONE.
        /// </summary>
        public void DisplayNotSetupAlert()
        {
            LaunchState = LaunchStates.NONE;
            Alert alert = new Alert();

            alert.Message = PropertiesManager.GetProperty("NotSetupAlertText") as string;
            alert.Title = "Setup not completed";
            alert.LeftButtonHandler = null;
            alert.RightButtonHandler = null;
            alert.LeftButtonText = null;
            alert.RightButtonText = null;

            BaseRadioApplication.DisplayAlert(alert);
        }

        /// <summary>
        /// The state is set before the check, so it reads GENERALALERTDISPLAYED even when no alert
        /// is shown and Proceed runs at once. The popup is built on the root frame's dispatcher
        /// because UI elements must be created on the UI thread, and the method may be called from
        /// a web response callback.
        /// </summary>
        protected void DisplayGeneralAlert()
        {
            LaunchState = LaunchStates.GENERALALERTDISPLAYED;
            if (mIsServerGeneralAlert && mServerGeneralAlertMessage != null)
            {
                Dispatcher dispather = BaseRadioApplication.getInstance().RootFrame.Dispatcher;

                dispather.BeginInvoke(new Action(() =>
                {
                    PopUp alert = BaseRadioApplication.DisplayAlert(new Alert(mServerGeneralAlertMessage));
                    alert.Closed += x_GeneralAlertClosed;
                }));
            }
            else { Proceed(); }
        }

        private void HideAlert(Object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.HideAlert();
        }
        
        /// <summary>
        /// Closing the general alert is the only way the flow continues past it.
        /// </summary>
        private void x_GeneralAlertClosed(Object sender, EventArgs e)
        {
            BaseRadioApplication.HideBusy();
            Proceed();
        }

        /// <summary>
        /// A forced upgrade never calls Proceed. The exit alert replaces the upgrade alert and
        /// launch stops there.
        /// </summary>
        private void x_UpgradeAlertClosed(Object sender, EventArgs e)
        {
            if (mIsServerUpgradeAlertForced)
            {
                DisplayForcedUpgradeExit();
                return;
            }
            else
            {
                BaseRadioApplication.HideBusy();
                Proceed();
            }
        }

        /// <summary>
        /// The in-memory result wins, and page state is the fallback after a restore. Inner parse
        /// failures are caught by the inner try. The outer catches handle exceptions raised inside
        /// parseLaunchData or getLaunchData.
        /// </summary>
        protected void BeginParse()
        {
            string data = null;

            try
            {
                if (mLaunchDataResult == null)
                {
                    data = Platform.Platform.TryGetValue(PhoneApplicationService.Current.State, LAUNCHDATARESULT_KEY, (string)null);
                }
                else
                {
                    data = mLaunchDataResult;
                }

                // Data of five characters or fewer counts as missing and starts a new request.
                // Data that is long enough but fails to parse sets the error state and
                // reactivates.
                if (data != null && data.Length > 5)
                {
                    bool xmlParses = true;
                    XElement xe = null;
                    try
                    {
                        xe = XElement.Parse(data);
                    }
                    catch (Exception)
                    {
                        xmlParses = false;
                    }

                    if (xmlParses)
                    {
                        parseLaunchData(xe);
                    }
                    else
                    {
                        LaunchState = LaunchStates.ERROR;
                        mErrorCode = "XML";
                        Activate();
                    }
                }
                else
                {
                    getLaunchData();
                }

            }
            catch (NotSupportedException)
            {
                LaunchState = LaunchStates.ERROR;
                mErrorCode = "P";
                Activate();
            }
            catch (XmlException)
            {
                LaunchState = LaunchStates.ERROR;
                mErrorCode = "XML";
                Activate();
            }
        }

        /// <summary>
        /// Any previous client is cancelled and disposed first, so the field only ever tracks one
        /// request. The old result is cleared here so BeginParse cannot reuse stale data.
        /// </summary>
        protected void getLaunchData()
        {
            if (mLaunchDataWebClient != null)
            {
                if (mLaunchDataWebClient.IsBusy)
                    mLaunchDataWebClient.CancelAsync();
                mLaunchDataWebClient.Dispose();
                mLaunchDataWebClient = null;
            }

            IsCheckingSubscription = true;
            LaunchState = LaunchStates.GETTINGLAUNCHDATA;
            mLaunchDataResult = null;

            /*Create Launch Data Request*/
            mLaunchDataWebClient = Platform.Platform.getWebClient();

            if (mLaunchDataWebClient != null)
            {
                mLaunchDataWebClient.AllowReadStreamBuffering = true;
                mLaunchDataWebClient.OpenReadCompleted += mLaunchDataWebClient_OpenReadCompleted;
                // String concatenation turns null parts into "". The empty check therefore skips
                // the request only when both parts are null or empty. In that case no callback
                // arrives and Proceed is not called.
                string url = Platform.Platform.RadioServerUrl + (PropertiesManager.GetProperty("radio_launch_path") as string);
                if (!String.IsNullOrEmpty(url)) {
                    Uri u = new Uri(url);

                    mLaunchDataWebClient.OpenReadAsync(u);
                }
            }
            else
            {
                // Without a client, the network alert is shown and the state is reset to NONE.
                displayNetUnavailableAlert();
            }
        }

        /// <summary>
        /// Each branch sets LaunchState or leaves it unchanged, then falls through to a single
        /// Proceed call at the end. A cancellation that is not a timeout logs only and keeps the
        /// current state.
        /// </summary>
        void mLaunchDataWebClient_OpenReadCompleted(Object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                if (mLaunchDataWebClient.IsTimedOut)
                {
                    LaunchState = LaunchStates.ERROR;
                    mErrorCode = "T";
                    Log.Logger.Log("The request has timed out.");
                }
                else
                {
                    Log.Logger.Log("Canceled Launch Data Request");
                }
            }
            else if (e.Error != null)
            {
                LaunchState = LaunchStates.ERROR;
                mErrorCode = "S"; //service
                Log.Logger.Log("There was an error opening stream!");
            }
            else
            {
                WebClient client = sender as WebClient;

                readMiroviaID(client);

                long length;
                long offset;

                // Both headers must be present and parse as long. Otherwise the response is
                // treated as an authentication failure ("A") and an error is displayed.
                if (client.ResponseHeaders[IMAGE_OFFSET] != null && client.ResponseHeaders[IMAGE_LENGTH] != null
                    && long.TryParse(client.ResponseHeaders[IMAGE_LENGTH], out length)
                    && long.TryParse(client.ResponseHeaders[IMAGE_OFFSET], out offset))
                {

                    byte[] image;

                    using (Stream s = e.Result)
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The loop copies at most offset bytes, in chunks of up to 4096. It stops
                        // early if the stream ends. For example, an offset of 10000 reads 4096,
                        // 4096, then 1808 bytes.
                        byte[] buffer = new byte[4096];
                        long remaining = offset;
                        int read;
                        while (remaining > 0 &&
                               (read = s.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining))) > 0)
                        {
                            ms.Write(buffer, 0, read);
                            remaining -= read;
                        }
                        image = ms.ToArray();
                    }

                    char[] image_chars = new char[image.Length];

                    // Each byte becomes the char with the same code (0–255), one char per byte,
                    // with no multi-byte decoding. For example, byte 0x3C becomes '<'.
                    for (int i = 0; i < image.Length; i++)
                    {
                        image_chars[i] = Convert.ToChar(image[i]);
                    }
                    
                    // The text is kept in the field and in page state so BeginParse can read it
                    // from either.
                    mLaunchDataResult = new string(image_chars);
                    PhoneApplicationService.Current.State[LAUNCHDATARESULT_KEY] = mLaunchDataResult;
                    IsCheckingSubscription = false;
                }
                else
                {
                    LaunchState = LaunchStates.ERROR;
                    mErrorCode = "A";
                    StackFrame my = new StackTrace().GetFrame(0);
                    BaseRadioApplication.DisplayError(PropertiesManager.GetProperty("AuthenticateErrorText") as String, true,
                                                   my.GetMethod().DeclaringType.Name, my.GetMethod().Name);


                }
            }
            Proceed();
        }

        /// <summary>
        /// When the response carries the X_MIROVIA_ID header, its value is copied into
        /// Platform.MiroViaID. Otherwise the existing value is left alone.
        /// </summary>
        private void readMiroviaID(WebClient wc)
        {
            if (wc == null || wc.ResponseHeaders == null)
                return;

            if (wc.ResponseHeaders["X_MIROVIA_ID"] != null)
            {
                string xmspotid = wc.ResponseHeaders["X_MIROVIA_ID"];
                if (xmspotid != null)
                {
                    Platform.Platform.MiroViaID = xmspotid;
                }
            }

        }

        /// <summary>
        /// The base version always reports false. Subclasses can override it.
        /// </summary>
        public virtual bool DeclinedDataWarning()
        {
            return false;
        }

        /// <summary>
        /// This follows the same pattern as DisplayGeneralAlert: the state is set first, the popup
        /// is built on the dispatcher, and Proceed runs at once when there is no upgrade or URL.
        /// </summary>
        protected void DisplayUpgradeAlert()
        {
            LaunchState = LaunchStates.UPGRADEALERTDISPLAYED;
            if (mIsServerUpgradeAlert && mServerUpgradeUrl != null)
            {
                Dispatcher dispather = BaseRadioApplication.getInstance().RootFrame.Dispatcher;

                dispather.BeginInvoke(new Action(() =>
                {
                    string alertMessage = null;
                    if (mIsServerUpgradeAlertForced)
                        alertMessage = PropertiesManager.GetProperty("ForcedUpgrade") as string;
                    else
                    {
                        alertMessage = PropertiesManager.GetProperty("ChoiceUpgrade") as string;
                    }

                    Alert alert = new Alert(alertMessage);


                    alert.LeftButtonHandler = Upgrade;
                    alert.LeftButtonText = "Upgrade";
                    alert.RightButtonText = "Close";
                    // Close closes the popup, which raises Closed. So both buttons end in
                    // x_UpgradeAlertClosed, which decides between Proceed and the forced exit.
                    alert.RightButtonHandler = alert.Close;

                    PopUp alertPopup = BaseRadioApplication.DisplayAlert(alert);
                    alertPopup.Closed += x_UpgradeAlertClosed;
                }));
            }
            else { Proceed(); }
        }

        protected abstract void Upgrade(object sender, RoutedEventArgs e);

        /// <summary>
        /// This call only advances the flow while the controller is waiting for location. In any
        /// other state it is ignored, so a late or repeated call has no effect.
        /// </summary>
        public void InitialLocationComplete()
        {
            if (LaunchState == LaunchStates.GETTINGLOCATION)
                Proceed();
        }

        /// <summary>
        /// The current alert is hidden, then a buttonless alert is shown in its place. No Proceed
        /// call follows, so the launch flow stays halted.
        /// </summary>
        public void DisplayForcedUpgradeExit()
        {
            BaseRadioApplication.HideAlert();

            Alert alert = new Alert();

            alert.LeftButtonHandler = null;
            alert.RightButtonHandler = null;
            alert.Message = PropertiesManager.GetProperty("DeclineUpgradeText") as string;
            alert.Title = "Example Radio Unavailable";

            BaseRadioApplication.DisplayAlert(alert);
        }

        #endregion ALERT FUNCTIONS
    }
}
