/*
 * PIN entry page that completes either a new subscription or the registration of an existing one.
 * OnNavigatedTo reads the phone number and a Subscribe flag from the query string. EnterBtn_Click
 * checks the PIN length, builds a subscription controller from the PIN, the number and the
 * inverted flag, and starts it. The completion handler maps the numeric result to a property text,
 * chosen by the same flag, and shows it in an alert whose OK either returns home or simply closes
 * so the PIN can be entered again. The flag also decides which instruction text appears above the
 * field.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using ZensaVex.Controller;
using Mirovia.Radio;
using Mirovia.Controller.Alerts;
using System.Net.NetworkInformation;
using Platform;

namespace ZensaVex.Pages
{
    public partial class EnterPINPage : PhoneApplicationPage
    {
        /// <summary>
        /// Null until the first Enter press. Each valid press replaces it with a new controller,
        /// and the back key cancels whichever one is current.
        /// </summary>
        IXNOTIARadioSubscriptionController SubController;

        /// <summary>
        /// Stays null when the query string has no MDN key; it is passed on as BillingMDN and shown
        /// in the subscription instructions.
        /// </summary>
        private string MDN;

        /// <summary>
        /// False unless the query string carries Subscribe. True means a new subscription; false
        /// means registering an existing one.
        /// </summary>
        private bool IsSubscription;

        public EnterPINPage()
        {
            InitializeComponent();

            Title.Text = PropertiesManager.GetProperty("AlertTitle") as string;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // When NavigateHome returns true, the query string is not read and both fields keep
            // their current values.
            if (BaseRadioApplication.NavigateHome())
                return;

            if (this.NavigationContext.QueryString.ContainsKey("MDN"))
            {
                this.MDN = this.NavigationContext.QueryString["MDN"];
            }


            if (this.NavigationContext.QueryString.ContainsKey("Subscribe"))
            {
                try
                {
                    // bool.Parse accepts True or False in any letter case. Any other value,
                    // including an empty one, is rethrown as NotSupportedException, and the
                    // original exception is dropped.
                    this.IsSubscription = bool.Parse(this.NavigationContext.QueryString["Subscribe"]);
                }
                catch (Exception)
                {
                    throw new NotSupportedException();
                }
            }

        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Cancels a pending subscription request, then hides the busy and alert overlays
            // before the normal back handling.
            if (SubController != null)
                SubController.onCancel();

            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();

            base.OnBackKeyPress(e);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.BackToHome();
        }

        private void EnterBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the length is checked, so any four or more characters pass: "AB1" is refused,
            // while "AB12" and "AB123" go through.
            if (PINText.Text.Length < 4)
            {
                ShowSimpleAlert("Please enter the 4 digit alphanumeric PIN sent to your phone via SMS.",
                false);
                return;
            }

            SubController = new IXNOTIARadioSubscriptionController();
            SubController.SubscriberMDNID = PINText.Text;
            SubController.BillingMDN = MDN;
            // AlreadySub is the inverse of the Subscribe flag, so a page opened with
            // Subscribe=True sends AlreadySub=false.
            SubController.AlreadySub = !IsSubscription;

            // The completion handler is attached before onSubscription starts the request.
            SubController.SubscriptionCompleted += new EventHandler<BaseRadioControllers.Controller.SubscriptionCompletedArgs>(SubController_SubscriptionCompleted);
            SubController.onSubscription(true);
        }

        /// <summary>
        /// Subscription and registration share codes but show different texts; 600 and 602 show the
        /// 601 failure text in both, and 603 alone keeps the user here to re-enter the PIN.
        /// </summary>
        private void SubController_SubscriptionCompleted(object sender, BaseRadioControllers.Controller.SubscriptionCompletedArgs e)
        {
            // Every alert in both branches returns home on OK except 603. Unlisted codes, such as
            // 605, fall to default and show the same text as a failure.
            if (IsSubscription)
            {
                switch (e.Result)
                {
                    case 200:
                        ShowSimpleAlert(PropertiesManager.GetProperty("BuyPageSuccessText") as string, true);
                        break;
                    case 600:
                        ShowSimpleAlert(PropertiesManager.GetProperty("BuyPageFailText") as string, true);
                        break;
                    case 601:
                        ShowSimpleAlert(PropertiesManager.GetProperty("BuyPageFailText") as string, true);
                        break;
                    case 602:
                        ShowSimpleAlert(PropertiesManager.GetProperty("BuyPageFailText") as string, true);
                        break;
                    case 603:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Subscribe603") as string, false);
                        break;
                    case 604:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Subscribe604") as string, true);
                        break;
                    default:
                        ShowSimpleAlert(PropertiesManager.GetProperty("BuyPageFailText") as string, true);
                        break;
                }

            }
            else
            {
                // Registration outcomes read the Registration-prefixed property keys; 200 is the
                // only success text.
                switch (e.Result)
                {
                    case 200:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Registration200") as string, true);
                        break;
                    case 600:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Registration601") as string, true);
                        break;
                    case 601:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Registration601") as string, true);
                        break;
                    case 602:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Registration601") as string, true);
                        break;
                    case 603:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Registration603") as string, false);
                        break;
                    case 604:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Registration604") as string, true);
                        break;
                    default:
                        ShowSimpleAlert(PropertiesManager.GetProperty("Registration601") as string, true);
                        break;
                }
            }

        }

        private void ShowSimpleAlert(string Result, bool DoGoHome)
        {
            Alert alert = new Alert();
            alert.LeftButtonText = string.Empty;
            alert.LeftButtonHandler = null;
            alert.RightButtonText = "OK";
            // When DoGoHome is false, as for 603 and the too-short PIN, the local CloseAlert is
            // not attached, so nothing here leaves the page.
            if (DoGoHome)
                alert.RightButtonHandler = CloseAlert;
            else
                alert.RightButtonHandler = BaseRadioApplication.CloseAlert;
            alert.Message = Result;
            alert.Title = "AT&T Radio";

            BaseRadioApplication.DisplayAlert(alert);
        }

        /// <summary>
        /// Runs in order: hide busy, hide alert, then go home. Only alerts created with DoGoHome
        /// true use it.
        /// </summary>
        private static void CloseAlert(object sender, RoutedEventArgs args)
        {
            BaseRadioApplication.HideBusy();
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.BackToHome();
        }

        private void PINText_Loaded(object sender, RoutedEventArgs e)
        {

            // A plain text input scope, so the on-screen keyboard offers letters as well as digits
            // for the alphanumeric PIN.
            InputScope scope = new InputScope();
            InputScopeName name = new InputScopeName();
            name.NameValue = InputScopeNameValue.Text;

            scope.Names.Add(name);

            PINText.InputScope = scope;
        }

        private void PINText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter only moves focus to the Enter button and does not press it; submitting still
            // needs a tap.
            if (e.Key == Key.Enter)
                EnterBtn.Focus();
        }

        private void GoBackLnk_Click(object sender, RoutedEventArgs e)
        {
            // Goes back one page, whereas CancelBtn_Click jumps straight home.
            BaseRadioApplication.NavigateBack();
        }

        private void PINInstructions_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads fields set in OnNavigatedTo, so it relies on that having run first. A null MDN
            // is concatenated as an empty string.
            if (IsSubscription)
                PINInstructions.Text = "Please enter the unique pass code sent to phone number " + MDN + " to subscribe this device to AT&T radio.";
            else
                PINInstructions.Text = PropertiesManager.GetProperty("EnterPassPin") as string;
        }
    }
}
