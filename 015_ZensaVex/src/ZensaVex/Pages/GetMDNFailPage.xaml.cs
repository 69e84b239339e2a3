/*
 * Manual phone-number entry page, reached when a number could not be obtained or billed. The
 * constructor fills the texts from properties and hooks the phone-number controller's result
 * event. OnNavigatedTo shows or collapses the could-not-bill notice according to the NoMDN query
 * flag. SubscribeBtn_Click validates the typed number, shows the busy indicator and submits.
 * SendComplete then either shows a problem alert or, when Result is zero, opens the PIN page with
 * the number and Subscribe=True. A key filter and a telephone-number input scope restrict what is
 * typed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ZensaVex.Controller;
using Mirovia.Radio;
using Mirovia.Controller.Alerts;
using System.Globalization;
using Platform;

namespace ZensaVex.Pages
{
    public partial class GetMDNFailPage : PhoneApplicationPage
    {
        /// <summary>
        /// One controller per page instance, reused for every submit and cancelled by the back key.
        /// </summary>
        private ATTMDNController MDNController;
        /// <summary>
        /// Copied from the text box at submit time, so SendComplete forwards the number that was
        /// submitted rather than whatever the box holds when the reply arrives.
        /// </summary>
        private string mdntext;

        public GetMDNFailPage()
        {
            InitializeComponent();

            Title.Text = PropertiesManager.GetProperty("AlertTitle") as string;
            // Starts blank; OnNavigatedTo fills it only when NoMDN=True arrives.
            CouldNotBill.Text = string.Empty;
            MDNInstructions.Text = PropertiesManager.GetProperty("PleaseEnterNumber2") as string;
            GeneralAOC.Text = PropertiesManager.GetProperty("BuyPageSubscribeText") as string + "\n\n" + PropertiesManager.GetProperty("AboutText")
                    + "\n\n" + PropertiesManager.GetProperty("BuyPagePriceText");
            MDNInstructions2.Text = PropertiesManager.GetProperty("SMSReminder2") as string;
            DataWarning.Text = PropertiesManager.GetProperty("DataUsageReminder") as string;
            MDNController = new ATTMDNController();
            MDNController.WebAPIResultEvent += new WebAPIResultDelegate(this.SendComplete);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (BaseRadioApplication.NavigateHome())
                return;

            if (this.NavigationContext.QueryString.ContainsKey("NoMDN"))
            {
                try
                {
                    // NoMDN=True shows the notice, and False clears and collapses it. A value
                    // bool.Parse rejects becomes NotSupportedException, and with no NoMDN key the
                    // notice keeps its initial state.
                    if (bool.Parse(this.NavigationContext.QueryString["NoMDN"]))
                    {
                        this.CouldNotBill.Text = "This device coud not be billed";
                        this.CouldNotBill.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this.CouldNotBill.Text = string.Empty;
                        this.CouldNotBill.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                catch (Exception)
                {
                    throw new NotSupportedException();
                }
            }

        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (MDNController != null)
                MDNController.CancelRequest();

            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();

            base.OnBackKeyPress(e);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.BackToHome();
        }

        private void SubscribeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Rejects input shorter than 10 characters or starting with 0 or 1. For example,
            // 0123456789 and 555123 fail while 5551234567 passes; longer input is not rejected
            // here.
            if (MDNText.Text.Length < 10 || MDNText.Text.StartsWith("0") ||
                MDNText.Text.StartsWith("1"))
            {
                // DoGoHome is false, so the user stays on the page to correct the number.
                SendProblemAlert("We were unable to update your subscription. Please check that you entered the 10 digit phone number correctly.", false);
                return;
            }

            // The busy indicator is shown only for a number that passed the check, and
            // SendComplete hides it first thing.
            BaseRadioApplication.DisplayBusy();

            this.mdntext = MDNText.Text;

            MDNController.SubmitToServer(mdntext);
        }

        private void SendComplete(WEBAPI_RESULT result)
        {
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
                    // A zero Result means the number was accepted. Any other value shows the
                    // server Message, and its OK button leads home.
                    if (MDNController.Result != 0)
                        SendProblemAlert(MDNController.Message, true);
                    else
                    {
                        // Uses the same query as the purchase page; for example, 5551234567 gives
                        // MDN=5551234567&Subscribe=True.
                        BaseRadioApplication.DisplayPage(new Uri(String.Format(CultureInfo.InvariantCulture,
                        "/ZensaVex;component/Pages/EnterPINPage.xaml?MDN={0}&Subscribe={1}",
                        System.Net.HttpUtility.UrlEncode(mdntext), System.Net.HttpUtility.UrlEncode(true.ToString())), UriKind.Relative));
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

            // Only the validation alert passes false; every server outcome passes true and returns
            // home on OK.
            if (DoGoHome)
                alert.RightButtonHandler = CloseAlert;
            else
                alert.RightButtonHandler = BaseRadioApplication.CloseAlert;

            alert.Message = Message;
            alert.Title = "AT&T Radio";

            BaseRadioApplication.DisplayAlert(alert);
        }

        private static void CloseAlert(object sender, RoutedEventArgs args)
        {
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.BackToHome();
        }

        private void MDNText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the Subscribe button without pressing it.
            if (e.Key == Key.Enter)
            {
                SubscribeBtn.Focus();
                return;
            }

            else if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back)
                return;

            // Reached for any key other than Enter, a numeric-keypad digit or Back; marking it
            // handled filters it out of the field.
            e.Handled = true;
        }

        private void MDNText_Loaded(object sender, RoutedEventArgs e)
        {

        InputScope scope = new InputScope();
        InputScopeName name = new InputScopeName();
        // Requests the telephone-number keyboard for this field.
        name.NameValue = InputScopeNameValue.TelephoneNumber;

        scope.Names.Add(name);

        MDNText.InputScope = scope;
        }
    }
}
