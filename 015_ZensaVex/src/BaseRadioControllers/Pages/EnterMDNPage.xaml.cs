/*
 * Runs the phone page where the user types a 10-digit phone number and submits it to the server.
 * The button handler does a basic check on the number, shows the busy indicator and passes the
 * number to an ATTMDNController. That controller reports back through WebAPIResultEvent to
 * SendComplete, which either shows an error alert or opens the PIN page with the same number. The
 * number is saved in the mdntext field between the submit and the callback, because SendComplete
 * runs later and needs it to build the next page's URL.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ZensaVex.Controller;
using Microsoft.Phone.Controls;
using Mirovia.Controller.Alerts;
using Mirovia.Radio;
using Platform;
using System.Net;
using System.Windows.Input;

namespace BaseRadioControllers.Pages
{
    public partial class EnterMDNPage : PhoneApplicationPage
    {
        /// <summary>
        /// Created once per page instance and subscribed to in the constructor, so every submission
        /// from this page reports back to SendComplete.
        /// </summary>
        ATTMDNController MDNController;
        public EnterMDNPage()
        {
            InitializeComponent();

            Title.Text = PropertiesManager.GetProperty("AlertTitle") as string;
            MDNInstructions.Text = PropertiesManager.GetProperty("PleaseEnterNumber") as string;
            MDNInstructions2.Text = PropertiesManager.GetProperty("SMSReminder") as string;
            DataWarning.Text = PropertiesManager.GetProperty("DataUsageReminder") as string;

            MDNController = new ATTMDNController();
            MDNController.WebAPIResultEvent += SendComplete;

            CancelBtn.Click += CancelBtn_Click;
            EnterBtn.Click += EnterBtn_Click;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            BaseRadioApplication.NavigateHome();
        }

        /// <summary>
        /// Before the default back navigation, this cancels any pending submission and removes the
        /// busy and alert overlays, so they do not stay on screen after the page is gone.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (MDNController != null)
            {
                MDNController.CancelRequest();
            }
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();

            base.OnBackKeyPress(e);
        }

        void EnterBtn_Click(object sender, RoutedEventArgs e)
        {

            // Only the length and the first character are checked: "5551234567" passes, while
            // "555123" (too short) and "1555123456" (leading 1) are rejected. Rejected input gets
            // an alert that does not return home, so the user can fix the number.
            if (MDNText.Text.Length < 10 || MDNText.Text.StartsWith ("0") || MDNText.Text.StartsWith ("1"))
            {
                SendProblemAlert("We were unable to update your subscription. Please check that you entered the 10 digit phone number correctly.", false);
            }
            else
            {
                BaseRadioApplication.DisplayBusy();
                // The number is saved before the request starts, because SendComplete needs it
                // once the asynchronous result comes back.
                mdntext = MDNText.Text;
                MDNController.SubmitToServer(mdntext);
            }
        }

        string mdntext;
        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.BackToHome();
        }

        private void SendComplete(WEBAPI_RESULT result)
        {
            BaseRadioApplication.HideBusy();
            // A CANCEL result is treated the same as ERROR. A transport SUCCESS still needs
            // MDNController.Result to be SUCCESS, and otherwise the server's own message is shown.
            switch (result)
            {
                case WEBAPI_RESULT.CANCEL:
                case WEBAPI_RESULT.ERROR:
                    SendProblemAlert("We were unable to connect to the server. Please try again later.", true);
                    break;
                case WEBAPI_RESULT.SUCCESS:
                    if (MDNController.Result != MDN_RESULT.SUCCESS)
                    {
                        SendProblemAlert(MDNController.Message, true);
                    }
                    else
                    {
                        // Subscribe is set to false.ToString(), which is "False". Both values are
                        // URL-encoded so the number cannot break the query string.
                        String newurl = string.Format(System.Globalization.CultureInfo.InvariantCulture, "/ZensaVex;component/Pages/EnterPINPage.xaml?MDN={0}&Subscribe={1}", HttpUtility.UrlEncode(mdntext), HttpUtility.UrlEncode(false.ToString()));
                        BaseRadioApplication.DisplayPage(new Uri(newurl, UriKind.Relative));
                    }
                    break;
                
            }
        }

        private void SendProblemAlert(string Message, bool DoGoHome)
        {
            Alert alert = new Alert();
            alert.LeftButtonText = string.Empty;
            alert.LeftButtonHandler = null;
            alert.RightButtonText = "OK";
            // Server and connection failures send the user home when OK is pressed. Input errors
            // use the application's own close handler instead.
            if (DoGoHome)
            {
                alert.RightButtonHandler = CloseAlert;
            }
            else
            {
                alert.RightButtonHandler = BaseRadioApplication.CloseAlert;
            }

            alert.Message = Message;
            alert.Title = "VALDARIX Radio";
            BaseRadioApplication.DisplayAlert(alert);
        }

        /// <summary>
        /// Static because it uses only application-wide calls. It clears the busy indicator and the
        /// alert before returning home.
        /// </summary>
        private static void CloseAlert(object sender, RoutedEventArgs args)
        {
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.BackToHome();
        }

        private void MDNText_Loaded(object sender, RoutedEventArgs e)
        {
            // A Number input scope makes the on-screen keyboard open in its numeric layout for the
            // phone-number box.
            InputScope scope = new InputScope();
            InputScopeName name = new InputScopeName();
            name.NameValue = InputScopeNameValue.Number;
            scope.Names.Add(name);
            MDNText.InputScope = scope;
        }
    }
}
