/*
 * Shows an information page whose one button acts on the "initiated" query value: in the first-use
 * flow it starts a chain of subscription service requests, and in the about and max-errors flows
 * it only navigates to those pages. Each request is an Intent broadcast through the app's Context,
 * with GotResponse as its callback. The chain is GetTermsAndConditions, then InitiateSubscriber
 * with the returned version id; an OK status marks the subscriber valid, stores preferences and
 * opens either the remove-contacts page or the main menu. SOAP faults and web errors raise a
 * shared retry counter and lead to the error page, or to the max-errors page once the counter
 * reaches its limit. Each navigation helper is queued on the Dispatcher and skipped once the page
 * is inactive.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using com.quavizo;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using com.quavizo.app;
using com.quavizo.MelvoBex;
using Phonebackup;

using com.tortatra.service.sync;
using com.tortatra.service.phonebackupClient;

using TALLERIA.Sources.ResolutionDependant;
using com.tortatra.basis;
using IXNOTIAAppResources;

namespace TALLERIA.Sources.Pages
{
    public partial class LearnMore : PhoneApplicationPage
    {
        private const string TAG = "LearnMore - ";
        /// <summary>
        /// Set true in OnNavigatedTo and false in OnNavigatedFrom; every GoTo helper tests it, so a
        /// service callback that arrives after the user has left the page does not navigate.
        /// </summary>
        private bool isPageActive = true;
        /// <summary>
        /// Taken from the "initiated" query value and kept across navigations if a later query
        /// lacks it; it picks which flow the button and back key follow, and any other value makes
        /// the button do nothing.
        /// </summary>
        private string _initiatedValue;
        private Context mContext;
        private IPhonebackupClient mClient;
        private bool isValidSubscriber;
        /// <summary>
        /// Action name of the latest request sent; ResendRequest reads it to repeat that request
        /// after a cancelled web call.
        /// </summary>
        private string currentRequest;
        /// <summary>
        /// Null until a terms-and-conditions reply supplies a version id; InitiateSubscriber falls
        /// back to a fixed default while it is null.
        /// </summary>
        private string mVersionId = null;
        public LearnMore()
        {
            InitializeComponent();
            // Assumes Application.Current is the App type; the shared context is used for
            // broadcasts and the client for preferences.
            App d = (App)Application.Current;
            mContext = d.context;
            mClient = d.Client;
            isValidSubscriber = false;

            // WXGA and WVGA both get a panel height of 630, HD720p gets 670, and any other
            // resolution keeps the height set in XAML.
            switch (ResolutionHelper.CurrentResolution)
            {
                case Resolutions.WXGA:
                    // Other special UX needs can be done or UI can be adjusted in code
                    LearnMoreTextPanel.Height = 630;
                    break;
                case Resolutions.WVGA:
                    // Other special UX needs can be done or UI can be adjusted in code
                    LearnMoreTextPanel.Height = 630;
                    break;
                case Resolutions.HD720p:
                    // Other special UX needs can be done or UI can be adjusted in code
                    LearnMoreTextPanel.Height = 670;
                    break;
                default:
                    // Other special UX needs can be done or UI can be adjusted in code
                    break;
            }
        }

        #region EVENT HANDLERS

        private void L_M_ButtonStartSync_Click(object sender, RoutedEventArgs e)
        {
            // Only the first-use flow calls the service; the button stays disabled until the next
            // OnNavigatedTo re-enables it, for example on returning from the error page.
            if (_initiatedValue == Constants.first_use_welcome_page_init_value)
            {
                // Disable the button so user can't click it more than one time.
                SetButtonsEnabled(false);

                this.GetTermsAndConditions();
            }
            else if (_initiatedValue == Constants.about_page_init_value)
            {
                GoToAboutPage();
            }
            else if (_initiatedValue == Constants.max_errors_init_value)
            {
                GoToMaxRetryPage();
            }
        }

        #endregion

        #region BACK KEY HANDLER

        #region 3
        /// <summary>
        /// The back key is cancelled for the about and max-errors flows; otherwise default back
        /// navigation still happens after these steps.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            try
            {
                // In the first-use flow, leaving by back resets the stored terms flag to 0 and
                // firstLaunch to true, the reverse of what HandleSubStatus writes on success, and
                // back navigation is not cancelled.
                if (_initiatedValue == Constants.first_use_welcome_page_init_value)
                {
                    PhonebackupSyncCoreServices.setPreference(mClient, "TermsAndConditions", 0);
                    PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", true);
                }
                else if (_initiatedValue == Constants.about_page_init_value)
                {
                    e.Cancel = true;
                    GoToAboutPage();
                }
                else if (_initiatedValue == Constants.max_errors_init_value)
                {
                    e.Cancel = true;
                    GoToMaxRetryPage();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from preferences or navigation are logged and swallowed, so a failure
                // never blocks the back key.
                Log.e(TAG + "LearnMore : " + ex.Message);
            }

        }
        #endregion
        #endregion

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            isPageActive = true;

            // Runs on every arrival so a button disabled by an earlier tap works again when the
            // user comes back to this page.
            SetButtonsEnabled(true);
            string val = null;

            // Both the about and max-errors flows relabel the button to Done; the first-use flow
            // keeps the label from XAML.
            if (NavigationContext.QueryString.TryGetValue("initiated", out val))
            {
                _initiatedValue = val;

                if (_initiatedValue == Constants.about_page_init_value)
                {
                    this.L_M_ButtonStartSync.Content = TextResources.LM_ButtonDone;
                }
                else if (_initiatedValue == Constants.max_errors_init_value)
                {
                    this.L_M_ButtonStartSync.Content = TextResources.LM_ButtonDone;
                }
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // From here on the GoTo helpers do nothing, even if a pending response still arrives.
            isPageActive = false;
        }

        #region API CALLS

        /*
         * SUBSCRIBER and SUBSCRIPTION WEB SERVICES
         */

        private void InitiateSubscriber()
        {
            LearnMoreProgressBar.Visibility = Visibility.Visible;
            #region OTHER CODE
            // currentRequest is set before the broadcast so a cancelled reply can resend exactly
            // this request.
            currentRequest = SubscribeServiceManager.ACTION_INITIATE_SUBSCRIBER;
            Action<Intent, Exception> request = this.GotResponse;
            Intent intent = new Intent(SubscribeServiceManager.ACTION_INITIATE_SUBSCRIBER);
            // The version id comes from the terms reply when one was received, else the fixed
            // default.
            if (mVersionId == null)
            {
                intent.putExtra(SubscribeServiceManager.SUBSCRIBER_VERSIONID, "1_eng");
            }
            else
            {
                intent.putExtra(SubscribeServiceManager.SUBSCRIBER_VERSIONID, mVersionId);
            }
            intent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, (Action<Intent, Exception>)request);
            // The reply comes back through GotResponse with the initiate-subscriber response
            // action.
            mContext.sendBroadcast(intent);
            #endregion
        }

        /// <summary>
        /// In the code shown this is reached only from ResendRequest; its reply is handled in the
        /// is-valid-subscriber branch of GotResponse.
        /// </summary>
        private void CheckSubscriber()
        {
            LearnMoreProgressBar.Visibility = Visibility.Visible;

            currentRequest = SubscribeServiceManager.ACTION_IS_VALID_SUBSCRIBER;
            Action<Intent, Exception> request = this.GotResponse;
            Intent intent = new Intent(SubscribeServiceManager.ACTION_IS_VALID_SUBSCRIBER);
            intent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, (Action<Intent, Exception>)request);
            mContext.sendBroadcast(intent);
        }

        /// <summary>
        /// First step of the first-use chain; a reply carrying a version id triggers
        /// InitiateSubscriber.
        /// </summary>
        private void GetTermsAndConditions()
        {
            LearnMoreProgressBar.Visibility = Visibility.Visible;

            currentRequest = SubscribeServiceManager.ACTION_GET_TERMS_AND_CONDITIONS;
            Action<Intent, Exception> request = this.GotResponse;
            Intent intent = new Intent(SubscribeServiceManager.ACTION_GET_TERMS_AND_CONDITIONS);
            intent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, (Action<Intent, Exception>)request);
            mContext.sendBroadcast(intent);
        }

        /*
         * WEB SERVICES HANDLER
         */

        public void GotResponse(Intent outIntent, Exception ex)
        {
            LearnMoreProgressBar.Visibility = Visibility.Visible;
            // With no exception the reply is dispatched by its action name; a null intent or an
            // unknown action does nothing, and among exceptions only an exact WebException is
            // handled.
            if (ex == null)
            {
                if (outIntent != null)
                {
                    string action = outIntent.getAction();

                    if (action.Equals(SubscribeServiceManager.RESPONSE_SOAP_FAULT_EXCEPTION))
                    {
                        // The counter is kept by RetrySettingsManager across requests: at the
                        // limit the max-errors page opens; below it, a count of 1 is stored as 2
                        // and the error page shows the fault.
                        int NumOfRetriesSuccessiveErrors = RetrySettingsManager.getCurErrorCount();
                        if (NumOfRetriesSuccessiveErrors == CyraRel.MAX_SOAP_RETRIES)
                        {
                            GoToMaxRetryPage();
                        }
                        else
                        {
                            RetrySettingsManager.updateCurErrorCount(NumOfRetriesSuccessiveErrors + 1);
                            HandleInitiateSubSoapFaults(outIntent);
                        }
                    }
                    else if (action.Equals(SubscribeServiceManager.RESPONSE_EXCEPTION))
                    {
                        // TryGetValue writes null when the key is missing, so a missing code is
                        // treated as -1.
                        Object respExcptionCode = -1;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_EXCEPTION_ERROR_CODE, out respExcptionCode);
                        HandleResponseException(respExcptionCode == null ? -1 : (int)respExcptionCode);
                    }
                    else if (action.Equals(SubscribeServiceManager.RESPONSE_INITIATE_SUBSCRIBER))
                    {
                        Object OutValue;
                        // The status value is cast to HttpStatusCode, and HandleInitiateSubStatus
                        // acts only on OK.
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_INITIATE_SUBSCRIBER_STATUS, out OutValue);
                        System.Net.HttpStatusCode status = (System.Net.HttpStatusCode)OutValue;
                        HandleInitiateSubStatus(status);
                    }
                    else if (action.Equals(SubscribeServiceManager.RESPONSE_IS_VALID_SUBSCRIBER))
                    {
                        Object loadTone;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_IS_VALID_SUBSCRIBER_RESULT, out loadTone);
                        // An ordinal match with VALIDSUB sets the flag; any other text clears it,
                        // and HandleSubStatus then does nothing.
                        string isValid = loadTone.ToString();
                        if (isValid.Equals(SubscribeServiceManager.VALIDSUB, StringComparison.Ordinal))
                        {
                            isValidSubscriber = true;
                        }
                        else
                        {
                            isValidSubscriber = false;
                        }
                        HandleSubStatus();
                    }
                    else if (action.Equals(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS))
                    {
                        Object versionId;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS_VERSIONID, out versionId);
                        // A missing version id ends the chain here with no further request and no
                        // navigation.
                        if (versionId != null)
                        {
                            mVersionId = versionId.ToString();
                            InitiateSubscriber();
                        }
                    }
                }
            }
            else
            {
                Type type = ex.GetType();
                // The exact type is compared, so a subclass of WebException is not handled.
                if (type == typeof(WebException))
                {
                    Log.d(Tag + "GotResponse::Exception is of type System.Net.WebException");
                    WebException webEx = (WebException)ex;
                    HandleWebException(webEx, outIntent);
                }
            }
        }

        /*
         * WEB SERVICE HANDLERS
         */

        private void HandleSubStatus()
        {
            // Stores terms accepted as 1 and firstLaunch false, then picks the next page; an
            // invalid subscriber leaves the page as it is.
            if (isValidSubscriber)
            {
                PhonebackupSyncCoreServices.setPreference(this.mClient, "TermsAndConditions", 1);
                PhonebackupSyncCoreServices.setPreference(mClient, "firstLaunch", false);

                // Then check if any contacts are in the phone
                ContactStoreUtils objStore = new ContactStoreUtils();
                // One or more existing contacts send the user to the remove-contacts page; zero
                // goes straight to the main menu.
                if (objStore.GetContactCount() > 0)
                {
                    GoToRemoveContactsPage();
                }
                else
                {
                    GoToSyncPage();
                }
            }

        }

        private void HandleResponseException(int retCode)
        {
            // Both listed codes show a message box from a background task and terminate the app
            // once OK is chosen; every other code, including -1 for a missing code, is ignored.
            switch (retCode)
            {
                //Wifi
                case 8217:
                    Task.Factory.StartNew(() =>
                        {
                            MessageBoxResult result;
                            result = (MessageBoxResult)MyMessageBox.Show(TextResources.WifiErrorTxt, TextResources.WifiErrorTitle, TextResources.WifiErrorButtonOK, null);

                            if (result == MessageBoxResult.OK)
                            {
                                Application.Current.Terminate();
                            }
                        });
                    break;

                //Network unavailable
                case 8218:
                    Task.Factory.StartNew(() =>
                    {
                        MessageBoxResult result;
                        result = (MessageBoxResult)MyMessageBox.Show(TextResources.NetworkUnavailable, TextResources.NetworkUnavailableTitle, TextResources.WifiErrorButtonOK, null);

                        if (result == MessageBoxResult.OK)
                        {
                            Application.Current.Terminate();
                        }
                    });
                    break;

                default:
                    break;
            }
        }

        private void HandleInitiateSubStatus(System.Net.HttpStatusCode aStaus)
        {
            // Only OK counts as success; any other status leaves the page without feedback or
            // navigation.
            switch (aStaus)
            {
                case System.Net.HttpStatusCode.OK:
                    isValidSubscriber = true;
                    HandleSubStatus();
                    break;
                default:
                    break;
            }
        }

        private void HandleInitiateSubSoapFaults(Intent aOutIntent)
        {
            // The message stays empty unless the fault status and the fault message are both
            // present; error type "-1" is always sent.
            string faultMessage = "";
            if (aOutIntent != null)
            {
                Object gg;
                aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTSTATUS, out gg);
                if (gg != null)
                {
                    Object singleSubscriptionKeyword;
                    aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTMESSAGE, out singleSubscriptionKeyword);
                    if (singleSubscriptionKeyword != null)
                    {
                        faultMessage = singleSubscriptionKeyword.ToString();
                    }
                }
            }
            this.GoToErrorPage("-1", faultMessage);
        }

        private void HandleWebException(WebException wbEx, Intent outIntent)
        {
            // A cancelled request is resent on the UI thread without touching the retry counter;
            // any other status is counted like a SOAP fault, and a null outIntent gives an empty
            // message.
            if (wbEx.Status == WebExceptionStatus.RequestCanceled)
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate ()
                {
                    ResendRequest();
                });

            }
            else
            {
                int NumOfRetriesSuccessiveErrors = RetrySettingsManager.getCurErrorCount();
                if (NumOfRetriesSuccessiveErrors == CyraRel.MAX_SOAP_RETRIES)
                {
                    GoToMaxRetryPage();
                }
                else
                {
                    RetrySettingsManager.updateCurErrorCount(NumOfRetriesSuccessiveErrors + 1);
                    HandleInitiateSubSoapFaults(outIntent);
                }
            }

        }
        #endregion

        #region HELPERS

        /// <summary>
        /// Repeats whichever of the three requests was sent last; an unknown action does nothing.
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

        private void SetButtonsEnabled(bool a_MakeEnabled)
        {
            if (a_MakeEnabled)
            {
                L_M_ButtonStartSync.IsEnabled = true;
            }
            else
            {
                L_M_ButtonStartSync.IsEnabled = false;
            }
        }

        #region NAVIGATE TO
        /*
         * NAVIGATE METHODS
         */

        private void GoToSyncPage()
        {
            if (isPageActive)
            {
                // Queued on the page Dispatcher so navigation runs on the UI thread whatever
                // thread delivered the response.
                Dispatcher.BeginInvoke(delegate()
                {
                    // Opens the main menu with DoAuth=true and an initiated value marking this
                    // first-use path.
                    NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml?DoAuth=true&initiated=FromExstFirstUse", UriKind.Relative));
                });
            }
        }

        private void GoToErrorPage(string aErrorType, string msg)
        {
            if (isPageActive)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    // The fault message is appended to the query string as it is.
                    NavigationService.Navigate(new Uri("/Sources/ErrorPages/OtherError.xaml?errortype=" + aErrorType + "&message=" + msg, UriKind.Relative));
                });
            }
        }

        private void GoToMaxRetryPage()
        {
            if (isPageActive)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/MaxErrors.xaml", UriKind.Relative));
                });
            }
        }

        private void GoToRemoveContactsPage()
        {
            if (isPageActive)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/RemoveExistingContacts.xaml", UriKind.Relative));
                });
            }
        }

        private void GoToAboutPage()
        {
            if (isPageActive)
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    NavigationService.Navigate(new Uri("/Sources/Pages/About.xaml", UriKind.Relative));
                });
            }
        }
        #endregion

        #endregion



    }
}
