/*
 * Runs the first-use sign-up as a chain of broadcast requests whose replies all arrive in
 * GotResponse. Start disables the buttons and asks for the terms and conditions. A reply carrying
 * a version id stores it and sends the initiate-subscriber request, and an OK status from that
 * marks the user valid, so HandleSubStatus saves preferences and opens RemoveExistingContacts or
 * MainMenu. currentRequest records the last action sent so that a cancelled web request can be
 * repeated. SOAP faults and other web errors share a retry count in RetrySettingsManager, showing
 * OtherError until it reaches MAX_SOAP_RETRIES and MaxErrors after that.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Threading.Tasks;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;


using IXNOTIAAppResources;

using com.tortatra.service.phonebackupClient;
using com.quavizo.MelvoBex;
using com.tortatra.basis;
using com.quavizo;
using com.quavizo.app;
using Phonebackup;

namespace TALLERIA.Sources.Pages
{
    public partial class FirstUseWelcome : PhoneApplicationPage
    {
        private const string TAG = "FirstUseWelcome - ";
        public const string INITIATED_FIRSTUSEWELCOME = "FromFirstUseWelcome";

        /// <summary>
        /// mContext sends the request broadcasts; mClient writes the preferences.
        /// </summary>
        private Context mContext;
        private IPhonebackupClient mClient;

        /// <summary>
        /// Set from the replies and read by HandleSubStatus.
        /// </summary>
        private bool isValidSubscriber;
        /// <summary>
        /// Action of the last request sent; ResendRequest repeats whichever one it names.
        /// </summary>
        private String currentRequest; 
        /// <summary>
        /// Version id from the terms reply; null until such a reply arrives.
        /// </summary>
        private string mVersionId;
        public FirstUseWelcome()
        {
            InitializeComponent();
            App app = (Application.Current as App);
            mContext = app.context;
            mClient = app.Client;
            isValidSubscriber = false;
            SetAboutPrivacyUrl();
            SetFirstUseUrl();
        }
        private void SetFirstUseUrl()
        {
            try
            {
                // The absolute Uri constructor throws on a malformed resource string; the error is
                // logged and the link is left unchanged.
                FirstUseLink.NavigateUri = new Uri(TextResources.About_AAB_URI, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                Log.e(TAG + "SetFirstUseUrl : " + ex.Message);
            }
        }

        private void HplFirstUseTC_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/TermsAndConditions.xaml", UriKind.Relative));
            }
            );
        }

        private void FirstUseButtonStart_Click(object sender, RoutedEventArgs e)
        {
            // The buttons stay disabled until OnNavigatedTo runs again, which blocks a second
            // Start while the chain is in progress.
            SetButtonsEnabled(false);
            GetTermsAndConditions();
           
        }

        /// <summary>
        /// Back resets TermsAndConditions to 0 and firstLaunch to true, then clears the back stack
        /// and exits; an exception is logged and the app stays open.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            try
            {
                // Commit the settings.
                PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 0);
                PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", true);
                while (NavigationService.CanGoBack) NavigationService.RemoveBackEntry();
                Application.Current.Terminate();
            }
            catch (Exception _x)
            {
                Log.e(TAG + _x.Message);
            }
            return;
        }


        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Re-enables Start and Cancel each time the page is shown, including on return from an
            // error page.
            base.OnNavigatedTo(e);
            SetButtonsEnabled(true);
        }

        // Functions used to send the Intents

        private void InitiateSubscriber()
        {
            // Every request follows the same steps: show the progress bar, record its action in
            // currentRequest, attach GotResponse as the callback, and broadcast the intent.
            SetProgressBarVisibility(true);
            this.currentRequest = SubscribeServiceManager.ACTION_INITIATE_SUBSCRIBER;
            Action<Intent, Exception> callback = new Action<Intent, Exception>(GotResponse);
            Intent activityIntent = new Intent(SubscribeServiceManager.ACTION_INITIATE_SUBSCRIBER);
            // Without a terms version id the fixed value "1_eng" is sent.
            if (mVersionId == null)
            {
                activityIntent.putExtra(SubscribeServiceManager.SUBSCRIBER_VERSIONID, "1_eng");
            }
            else
            {
                activityIntent.putExtra(SubscribeServiceManager.SUBSCRIBER_VERSIONID, mVersionId);
            }
            activityIntent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, callback);
            mContext.sendBroadcast(activityIntent);
        }

        /// <summary>
        /// Called only from ResendRequest in this page.
        /// </summary>
        private void CheckSubscriber()
        {
            SetProgressBarVisibility(true);
            this.currentRequest = SubscribeServiceManager.ACTION_IS_VALID_SUBSCRIBER;
            Action<Intent, Exception> callback = new Action<Intent, Exception>(GotResponse);
            Intent activityIntent = new Intent(SubscribeServiceManager.ACTION_IS_VALID_SUBSCRIBER);
            activityIntent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, callback);
            mContext.sendBroadcast(activityIntent);
        }

        /// <summary>
        /// First request in the chain, sent by Start and again by ResendRequest.
        /// </summary>
        private void GetTermsAndConditions()
        {
            SetProgressBarVisibility(true);
            this.currentRequest = SubscribeServiceManager.ACTION_GET_TERMS_AND_CONDITIONS;
            Action<Intent, Exception> callback = new Action<Intent, Exception>(GotResponse);
            Intent activityIntent = new Intent(SubscribeServiceManager.ACTION_GET_TERMS_AND_CONDITIONS);
            activityIntent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, callback);
            mContext.sendBroadcast(activityIntent);
        }

        /// <summary>
        /// Cancel opens ActivateLater without changing any preference.
        /// </summary>
        private void FirstUseButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/ActivateLater.xaml", UriKind.Relative));
            }
            );
        }
#region responseHandlingMethods

        /// <summary>
        /// Callback for all three requests. It branches on the reply's action, and when an
        /// exception is passed only WebException is handled. Any other exception, a null intent, an
        /// unknown action or a terms reply without a version id returns with no navigation.
        /// </summary>
        public void GotResponse(Intent outIntent, Exception ex)
        {
            // Hidden before branching, so every reply, whether handled or not, removes the bar.
            SetProgressBarVisibility(false);

            if (ex == null)
            {
                if (outIntent != null)
                {
                    string outAction = outIntent.getAction();
                    // Check if it is a SoapFault exception
                    if (outAction.Equals(SubscribeServiceManager.RESPONSE_SOAP_FAULT_EXCEPTION))
                    {
                        // Retry counting is shared with HandleWebException. With the count at
                        // MAX_SOAP_RETRIES - 1, a fault raises it to the maximum and shows
                        // OtherError, and the next fault opens MaxErrors without changing the
                        // count.
                        int _current = RetrySettingsManager.getCurErrorCount();
                        if (_current == CyraRel.MAX_SOAP_RETRIES)
                        {
                            GoToMaxRetryPage();
                            return;
                        }
                        RetrySettingsManager.updateCurErrorCount(_current + 1);
                        HandleInitiateSubSoapFaults(outIntent);
                        return;

                    }
                    else if (outAction.Equals(SubscribeServiceManager.RESPONSE_EXCEPTION))
                    {
                        // TryGetValue writes null when the key is missing, so a missing code is
                        // treated as -1.
                        object ret_code = -1;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_EXCEPTION_ERROR_CODE, out ret_code);
                        HandleResponseException(ret_code == null ? -1 : (int)ret_code);
                        return;

                    }
                    else
                    {
                        // Replies to the initiate request carry an HTTP status, which
                        // HandleInitiateSubStatus acts on.
                        if (outAction.Equals(SubscribeServiceManager.RESPONSE_INITIATE_SUBSCRIBER))
                        {
                            object ret = null;
                            outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_INITIATE_SUBSCRIBER_STATUS, out ret);
                            HttpStatusCode s = (HttpStatusCode)ret;
                            HandleInitiateSubStatus(s);
                            return;

                        }
                        else if (outAction.Equals(SubscribeServiceManager.RESPONSE_IS_VALID_SUBSCRIBER))
                        {
                            object validSub = null;
                            outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_IS_VALID_SUBSCRIBER_RESULT, out validSub);
                            String rvalue = validSub.ToString();
                            // Compared with VALIDSUB ignoring case under the current culture; any
                            // other value marks the user as not valid.
                            if (rvalue.Equals(SubscribeServiceManager.VALIDSUB, StringComparison.CurrentCultureIgnoreCase))
                            {
                                isValidSubscriber = true;
                            }
                            else
                            {
                                isValidSubscriber = false;
                            }
                            HandleSubStatus();
                            return;

                        }
                        else if (outAction.Equals(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS))
                        {
                            object t_and_c = null;
                            outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS_VERSIONID, out t_and_c);
                            // A version id continues the chain with InitiateSubscriber.
                            if (t_and_c != null)
                            {
                                mVersionId = t_and_c.ToString();
                                InitiateSubscriber();
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                Type exType = ex.GetType();
                // Exact type comparison, so a class derived from WebException is not matched here.
                if (exType == typeof(System.Net.WebException))
                {
                    Log.d(TAG + "GotResponse::Exception is of type System.Net.WebException");
                    HandleWebException((System.Net.WebException)ex, outIntent);
                    return;
                }
            }
        }

        /// <summary>
        /// Acts only for a valid subscriber: it marks the terms accepted and the first launch done,
        /// then picks the next page by whether the contact store holds any contact.
        /// </summary>
        private void HandleSubStatus()
        {
            if (isValidSubscriber)
            {
                PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 1);
                PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", false);
                ContactStoreUtils _myCSUtil = new ContactStoreUtils();
                if (_myCSUtil.GetContactCount() > 0) GoToRemoveContactsPage();
                else GoToSyncPage();
            }
        }

        /// <summary>
        /// Only OK advances; any other status leaves the page as it is.
        /// </summary>
        private void HandleInitiateSubStatus(HttpStatusCode aStaus)
        {
            switch (aStaus)
            {
                case HttpStatusCode.OK:
                    isValidSubscriber = true;
                    HandleSubStatus();
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// The message is read only when a fault status is also present, and in every case
        /// OtherError opens with error type "-1".
        /// </summary>
        private void HandleInitiateSubSoapFaults(Intent aOutIntent)
        {
            String errMsg = "";
            if (aOutIntent != null)
            {
                object txt = null;
                aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTSTATUS, out txt);
                if (txt != null)
                {
                    object txt2 = null;
                    aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTMESSAGE, out txt2);
                    if (txt2 != null)
                        errMsg = txt2.ToString();
                }
            }
            GoToErrorPage("-1", errMsg);
        }


        /// <summary>
        /// Each message box is shown from a background task, and the app terminates when the box's
        /// result converts to 0. Codes other than these two are ignored.
        /// </summary>
        private void HandleResponseException(int retCode)
        {
            switch (retCode)
            {
                case 8217: // no valid Wi-Fi connection
                    Task.Factory.StartNew(() =>
                    {

                        if (((int)MyMessageBox.Show(TextResources.WifiErrorTxt, TextResources.WifiErrorTitle, TextResources.WifiErrorButtonOK, null)) == 0)
                        {
                            App.Current.Terminate();
                        }
                    });
                    break;
                case 8218: // no valid network connection
                    Task.Factory.StartNew(() =>
                    {
                        if (((int)MyMessageBox.Show(TextResources.NetworkUnavailable, TextResources.NetworkUnavailableTitle, TextResources.WifiErrorButtonOK, null)) == 0)
                        {
                            App.Current.Terminate();
                        }
                    });
                    break;
                default:
                    break;
            }
            
        }



        private void HandleWebException(System.Net.WebException wbEx, Intent outIntent)
        {
            // A cancelled request is repeated through ResendRequest on the UI dispatcher and is
            // not counted; any other status counts toward MAX_SOAP_RETRIES like a SOAP fault.
            if (wbEx.Status == WebExceptionStatus.RequestCanceled)
            {
                Deployment.Current.Dispatcher.BeginInvoke(
                 () =>
                 {
                     ResendRequest();
                 }
                );
            }
            else
            {
                int _current = RetrySettingsManager.getCurErrorCount();
                if (_current == CyraRel.MAX_SOAP_RETRIES)
                {
                    GoToMaxRetryPage();
                    return;
                }
                RetrySettingsManager.updateCurErrorCount(_current + 1);
                HandleInitiateSubSoapFaults(outIntent);
                return;
            }
        }

        /// <summary>
        /// Sending again records the same action in currentRequest, so repeated cancellations keep
        /// retrying that same step.
        /// </summary>
        private void ResendRequest()
        {
            if (currentRequest.Equals(SubscribeServiceManager.ACTION_GET_TERMS_AND_CONDITIONS))
            {
                GetTermsAndConditions();
            }
            else if (currentRequest.Equals(SubscribeServiceManager.ACTION_INITIATE_SUBSCRIBER))
            {
                InitiateSubscriber();
            }
            else if (currentRequest.Equals(SubscribeServiceManager.ACTION_IS_VALID_SUBSCRIBER))
            {
                CheckSubscriber();
            }
        }

#endregion



#region UIControlsHandling
        private void SetProgressBarVisibility(bool a_MakeVisibile)
        {
            if (a_MakeVisibile)
            {
                FirstUseProgressbar.Visibility = Visibility.Visible;
            }
            else
            {
                FirstUseProgressbar.Visibility = Visibility.Collapsed;
            }
        }

        private void SetButtonsEnabled(bool a_MakeEnabled)
        {
            if (a_MakeEnabled)
            {
                FirstUseButtonStart.IsEnabled = true;
                FirstUseButtonCancel.IsEnabled = true;
            }
            else
            {
                FirstUseButtonStart.IsEnabled = false;
                FirstUseButtonCancel.IsEnabled = false;
            }
        }


#endregion

#region pageNavigation

        /// <summary>
        /// Opens MainMenu with DoAuth=true and the initiated value defined by Exstfirstuse.
        /// </summary>
        private void GoToSyncPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml?DoAuth=true&initiated=" + Exstfirstuse.INITIATED_EXSTFIRSTUSE, UriKind.Relative));
            }
            );
        }

        /// <summary>
        /// The error type and message travel to OtherError in the query string.
        /// </summary>
        private void GoToErrorPage(String aErrorType, String msg)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/ErrorPages/OtherError.xaml?errortype=" + aErrorType +"&message=" + msg, UriKind.Relative));
            }
            );
        }

        private void GoToMaxRetryPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MaxErrors.xaml", UriKind.Relative));
            }
            );
        }

        private void GoToRemoveContactsPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/RemoveExistingContacts.xaml", UriKind.Relative));
            }
            );
        }

#endregion

        /// <summary>
        /// Same pattern as SetFirstUseUrl: a bad URI is logged and the link is left unchanged.
        /// </summary>
        private void SetAboutPrivacyUrl()
        {
            try
            {
                FirstUsePrivacy_URL.NavigateUri = new Uri(TextResources.About_Privacy_URI, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                Log.e(TAG + "SetAboutPrivacyUrl : " + ex.Message);
            }
        }

        /// <summary>
        /// LearnMore receives FromFirstUseWelcome as its initiated value, the same text as
        /// INITIATED_FIRSTUSEWELCOME.
        /// </summary>
        private void FirstUseLeanMore_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/LearnMore.xaml?initiated=FromFirstUseWelcome", UriKind.Relative));
            }
            );
        }

        
    }
}
