/*
 * Fetches and shows the terms and conditions text. When the page loads, it broadcasts a get-terms
 * intent through the app Context with GotResponse attached as the callback. GotResponse then
 * branches on the returned action. A terms response fills the text block and reveals the accept
 * button. A SOAP fault raises a retry counter kept in RetrySettingsManager and opens either the
 * max-errors page or the generic error page. An exception response with code 8217 or 8218 shows a
 * message box and can lead back to About. Accepting or pressing back navigates to About.
 */
namespace TALLERIA.Sources.Pages
{
    using System;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    using IXNOTIAAppResources;
    using com.quavizo;
    using MelvoBex = com.quavizo.MelvoBex;
    using com.tortatra.app;
    using com.tortatra.basis;
    using com.tortatra.service.phonebackupClient;
    using Phonebackup;
    using System.Threading.Tasks;

    public partial class AboutTnCPage : PhoneApplicationPage
    {
        /// <summary>
        /// App-wide Context taken in the constructor; it is used to send the terms request
        /// broadcast.
        /// </summary>
        private Context mContext;

        public AboutTnCPage()
        {
            InitializeComponent();
            // The request is sent from Loaded, so the response handler writes to controls that
            // InitializeComponent has already created.
            Loaded += TermsAndConditions_Loaded;
            App currentApp = (App)Application.Current;
            mContext = currentApp.context;
        }

        private void ShowHelpPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/About.xaml", UriKind.Relative));
            });
        }
        private void BtnT_CbuttonAccept_Click(object sender, RoutedEventArgs e)
        {
            ShowHelpPage();
            // RemoveBackEntry runs now, before the dispatcher executes the queued Navigate. So it
            // drops the journal entry preceding this page, not this page itself.
            NavigationService.RemoveBackEntry();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {

            // Both calls run in the same dispatcher callback, so RemoveBackEntry follows the
            // Navigate request directly.
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/About.xaml", UriKind.Relative));
                NavigationService.RemoveBackEntry();
            });
        }

        private void GetTermsAndConditions()
        {
            // The callback travels inside the intent under CALLBACK_ACTION. This is how
            // GotResponse is later reached with a result intent or an exception.
            Action<Intent, Exception> callbckAction = GotResponse;
            Intent intent = new Intent(SubscribeServiceManager.ACTION_GET_TERMS_AND_CONDITIONS);
            intent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, callbckAction);

            mContext.sendBroadcast(intent);
        }

        private void TermsAndConditions_Loaded(object sender, RoutedEventArgs e)
        {
            GetTermsAndConditions();
        }

        /// <summary>
        /// Only codes 8217 and 8218 produce a dialog. Any other code, including the -1 used for a
        /// missing code, is ignored and the page stays as it is.
        /// </summary>
        private void HandleResponseException(int retCode)
        {
            switch (retCode)
            {
                case 8217:
                    // The dialog is shown from a worker task. Navigation is marshalled back
                    // through the deployment dispatcher, and only pressing the first button
                    // returns to About.
                    Task.Factory.StartNew(() => {
                        if (MyMessageBoxResult.Button1 == MyMessageBox.Show(TextResources.WifiErrorTxt, TextResources.WifiErrorTitle, TextResources.WifiErrorButtonOK, null))
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ShowHelpPage();
                            });
                        }
                    });
                    break;

                case 8218:
                    Task.Factory.StartNew(() => {
                        // Same flow as 8217, but with the network-unavailable text and title and
                        // the same OK button label.
                        if (MyMessageBoxResult.Button1 == MyMessageBox.Show(TextResources.NetworkUnavailable, TextResources.NetworkUnavailableTitle, TextResources.WifiErrorButtonOK, null))
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ShowHelpPage();
                            });
                        }
                    });
                    break;

                default:
                    break;
            }
        }

        public void GotResponse(Intent outIntent, Exception ex)
        {
            // The progress bar is hidden first, whatever the outcome, and this includes the
            // exception path.
            SetProgressBarVisibility(false);
            if (ex == null)
            {
                if (outIntent != null)
                {
                    string action = outIntent.getAction();
                    if (action.Equals(SubscribeServiceManager.RESPONSE_SOAP_FAULT_EXCEPTION))
                    {
                        if (BAppConfig.DEBUG)
                        {
                            Log.d(Tag + ":GotResponse get soap fault");
                        }

                        // The counter persists in RetrySettingsManager across responses. Example
                        // with a limit of 3 and a stored count of 2: this fault stores 3 and opens
                        // the error page, and the next fault finds 3 and opens MaxErrors instead.
                        int soapErrorCount = MelvoBex.RetrySettingsManager.getCurErrorCount();
                        if (soapErrorCount == com.quavizo.app.CyraRel.MAX_SOAP_RETRIES)
                        {
                            GoToMaxRetryPage();
                        }
                        else
                        {
                            // Pre-increment stores the count plus one before the fault is handled.
                            MelvoBex.RetrySettingsManager.updateCurErrorCount(++soapErrorCount);
                            HandleInitiateSubSoapFaults(outIntent);
                        }
                    }
                    else if (action.Equals(SubscribeServiceManager.RESPONSE_EXCEPTION))
                    {
                        // TryGetValue writes null when the key is missing, so a missing code is
                        // treated as -1.
                        object errorCode = -1;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_EXCEPTION_ERROR_CODE, out errorCode);
                        HandleResponseException(errorCode == null ? -1 : (int)errorCode);
                    }
                    else if (action.Equals(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS))
                    {
                        object langType;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS_LANG, out langType);

                        object text, versionID;
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS_VERSIONID, out versionID);
                        outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS_TEXT, out text);

                        // The accept button becomes visible only after the text has been placed,
                        // so it cannot be pressed before terms arrive.
                        TC_TextMsg1.Text = text.ToString();
                        BtnT_CbuttonAccept.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                // Only a WebException is logged; any other exception type passes with nothing but
                // the hidden progress bar.
                Type exceptionType = ex.GetType();
                if (exceptionType == typeof(WebException))
                {
                    Log.d(Tag + "GotResponse::Exception is of type System.Net.WebException");
                }
            }
        }

        /// <summary>
        /// The fault message is used only when a fault status is also present. Otherwise an empty
        /// message goes to the error page, always with error type -1.
        /// </summary>
        private void HandleInitiateSubSoapFaults(Intent aOutIntent)
        {
            string errorMsg = "";
            object errorMessage;
            aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTSTATUS, out errorMessage);
            if (errorMessage != null)
            {
                object message;
                aOutIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_SOAPFAULT_FAULTMESSAGE, out message);
                if (message != null)
                {
                    errorMsg = message.ToString();
                }
            }
            GoToErrorPage("-1", errorMsg);
        }

        private void GoToErrorPage(String aErrorType, string msg)
        {
            Dispatcher.BeginInvoke(() =>
            {
                // errortype and message are concatenated as the two query-string values of
                // OtherError.xaml, and this page is then removed from the back stack.
                NavigationService.Navigate(new Uri("/Sources/ErrorPages/OtherError.xaml?errortype=" + aErrorType + "&message=" + msg, UriKind.Relative));
                NavigationService.RemoveBackEntry();
            });
        }

        private void GoToMaxRetryPage()
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MaxErrors.xaml", UriKind.Relative));
                NavigationService.RemoveBackEntry();
            });
        }


        /// <summary>
        /// Collapsed removes the bar from layout entirely; this page only ever calls it with false.
        /// </summary>
        public void SetProgressBarVisibility(bool aMakevisible)
        {
            if (aMakevisible)
            {
                TermsProgressBar.Visibility = Visibility.Visible;
            }
            else
            {
                TermsProgressBar.Visibility = Visibility.Collapsed;
            }
        }

    }
}
