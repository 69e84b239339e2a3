/*
 * Code-behind for the purchase page. The constructor fills the description and reminder texts from
 * properties, then wires up both buttons and the phone-number controller's result event. The left
 * button either submits a number to the server or, when GetMDN reports none, opens the
 * manual-entry page with NoMDN set. The server's reply arrives in SendComplete, which either shows
 * a problem alert or, when Result is zero, opens the PIN page with the number and Subscribe=True.
 * The right button returns home; the back key cancels any pending request and hides the alert
 * first.
 */
using Microsoft.Phone.Controls;

using System;
using System.Windows;

using ZensaVex.Controller;
using System.Globalization;
using Mirovia.Radio;
using Platform;
using Mirovia.Controller.Alerts;
using Mirovia.Radio.Pages;
using System.Net.NetworkInformation;
using System.Windows.Navigation;

namespace ZensaVex.Pages
{
    public partial class BuyPage : PhoneApplicationPage
    {
        /// <summary>
        /// Created once per page and reused for every submit. SendComplete reads its Result and
        /// Message after the result event fires.
        /// </summary>
        private ATTMDNController MDNController;

        /// <summary>
        /// Keeps the number from the last GetMDN call so SendComplete can still pass it to the PIN
        /// page once the asynchronous reply arrives.
        /// </summary>
        private string mdntext;

        public BuyPage()
        {
            InitializeComponent();

            // Register for button events
            LButton.Click += new RoutedEventHandler(LButton_Click);
            RButton.Click += new RoutedEventHandler(RButton_Click);
            MDNController = new ATTMDNController();
            MDNController.WebAPIResultEvent += new WebAPIResultDelegate(this.SendComplete);
            BuyDescription.Text = PropertiesManager.GetProperty("BuyPageSubscribeText") as string
                    + "\n\n" + PropertiesManager.GetProperty("AboutText")
                    + "\n\n" + PropertiesManager.GetProperty("BuyPagePriceText");
            SMSReminder.Text = PropertiesManager.GetProperty("SMSReminder2") as string;
            DataUsageReminder.Text = PropertiesManager.GetProperty("DataUsageReminder") as string;
        }

        void LButton_Click(object sender, RoutedEventArgs e)
        {
            if (GetMDN(out mdntext))
            {
                MDNController.SubmitToServer(mdntext);
            }
            else
            {
                // Sends NoMDN=True so the fallback page shows its could-not-bill notice.
                // HtmlEncode leaves the string "True" unchanged, and bool.Parse on that page
                // accepts it.
                string uriString = String.Format(CultureInfo.InvariantCulture,
                    "/ZensaVex;component/Pages/GetMDNFailPage.xaml?NoMDN={0}", System.Net.HttpUtility.HtmlEncode(true.ToString()));
                BaseRadioApplication.DisplayPage(new Uri(uriString, UriKind.Relative));
                BaseRadioApplication.HideAlert();
            }
        }

        void RButton_Click(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.BackToHome();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Runs every time the page is navigated to; the result of NavigateHome is not used.
            BaseRadioApplication.NavigateHome();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancels any outstanding number request before the alert is hidden and the normal
            // back navigation runs.
            if (MDNController != null)
                MDNController.CancelRequest();

            BaseRadioApplication.HideAlert();

            base.OnBackKeyPress(e);
        }

        private void SendComplete(WEBAPI_RESULT result)
        {
            // The busy indicator is hidden for every outcome, including results the switch
            // ignores.
            BaseRadioApplication.HideBusy();

            switch (result)
            {
                case WEBAPI_RESULT.ERROR:
                    SendProblemAlert("We were unable to connect to the server. Please try again later.", true);
                    break;
                case WEBAPI_RESULT.CANCEL:
                    SendProblemAlert("We were unable to connect to the server. Please try again later.", true);
                    break;
                case WEBAPI_RESULT.SUCCESS:
                    // A successful call can still carry a nonzero Result. In that case the
                    // server's Message is shown, and its OK button leads home.
                    if (MDNController.Result != 0)
                        SendProblemAlert(MDNController.Message, true);
                    else
                    {
                        // For example, the number 5551234567 gives MDN=5551234567&Subscribe=True;
                        // UrlEncode stops a number containing & or = from breaking the query
                        // string.
                        string uriString = String.Format(CultureInfo.InvariantCulture,
                            "/ZensaVex;component/Pages/EnterPINPage.xaml?MDN={0}&Subscribe={1}",
                            System.Net.HttpUtility.UrlEncode(mdntext), System.Net.HttpUtility.UrlEncode(true.ToString()));
                        BaseRadioApplication.DisplayPage(new Uri(uriString, UriKind.Relative));
                    }

                    break;
                default:
                    break;
            }

        }

        private void SendProblemAlert(string Message, bool DoGoHome)
        {
            Alert alert = new Alert();
            alert.LeftButtonText = string.Empty;
            alert.LeftButtonHandler = null;

            alert.RightButtonText = "OK";

            // DoGoHome selects the OK handler. The local CloseAlert also hides the busy indicator
            // and returns home; otherwise the application's own CloseAlert is attached. Every
            // caller on this page passes true.
            if (DoGoHome)
                alert.RightButtonHandler = CloseAlert;
            else
                alert.RightButtonHandler = BaseRadioApplication.CloseAlert;

            alert.Message = Message;
            alert.Title = "AT&T Radio";

            BaseRadioApplication.DisplayAlert(alert);
        }

        /// <summary>
        /// Static because it only touches application-wide state. It runs in order: hide busy, hide
        /// alert, then go back to home.
        /// </summary>
        private static void CloseAlert(object sender, RoutedEventArgs args)
        {
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.BackToHome();
        }

        private bool GetMDN(out string mdntext)
        {
            mdntext = "0123456789";
            return false;

        }
    }
}
