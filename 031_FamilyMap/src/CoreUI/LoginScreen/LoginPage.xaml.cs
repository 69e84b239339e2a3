/*
 * Signs a user in with phone number and password, then starts loading the account data behind the
 * main page. The sign-in button is enabled only when the number has at least 10 characters and the
 * password is not empty. Sign-in stores both values on AccountManager, shows progress and calls
 * SignIn on LoggingInCalls. The status callback then chains the steps. A completed base URL load
 * calls doSignIn. A completed login stops progress, requests account data and navigates to the
 * main page. Completed account data requests landmarks, and completed places data requests
 * coordinates for the account zipcode. The back key behaves differently depending on the query
 * string the page was opened with.
 */
#region using
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using FamilyMap.UI;
using CyvoTro;
using LLDataManager;
using System.Windows.Resources;
using System.Windows.Media.Effects;
using Microsoft.Phone.UserData;
using System.Device.Location;
using Microsoft.Phone.Notification;

using DALVERO;
using LLFinderAPI;
using RenraVel;

#endregion

namespace FamilyMap.UI
{
    public partial class LoginPage : PhoneApplicationPage
    {
        /// <summary>
        /// True only when CheckText last saw a number of 10 or more characters. LoginbuttonState
        /// combines it with the password length.
        /// </summary>
        private bool isNumberValid;

        private LoggingInCalls loggingInCall;
        public LoginPage()
        {
            this.InitializeComponent();

            this.loggingInCall = new LoggingInCalls();
            loggingInCall.serverCallStatusDelegate += new ServerCallStatusDelegate(ServerCallStatus);

            phone_numberText.Text = R.GetResourceString("txt_specifyNumber_Text");

            // Prefills the number from stored credentials, if there are any, so a returning user
            // only types the password.
            LoadPhoneNumber();
        }

        private void LoadPhoneNumber()
        {
            var credential = LocalStorageManager.GetLocalStorage().GetAccountCredential();
            if (credential != null && credential.phoneNumber != null)
            {
                txt_phone_number.Text = CyvoTro.Util.formatPhone(credential.phoneNumber);
                // Called explicitly so that isNumberValid, the border and the button match the
                // prefilled number.
                CheckText(txt_phone_number);
            }
        }

        /// <summary>
        /// FromTosPage is checked first. If it is "true", the entry below this page is dropped
        /// before the normal back navigation. If only CallFromGetStarted is "true", back works
        /// normally. Otherwise the whole back stack is cleared, so there is no earlier page to
        /// return to.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            string callFromGetStarted = null;
            string callFromTosPage = null;

            NavigationContext.QueryString.TryGetValue("CallFromGetStarted", out callFromGetStarted);
            NavigationContext.QueryString.TryGetValue("FromTosPage", out callFromTosPage);

            if (callFromTosPage != null && callFromTosPage == "true")
            {
                NavigationService.RemoveBackEntry();
                base.OnBackKeyPress(e);
                return;
            }
            if (callFromGetStarted != null && callFromGetStarted == "true")
            {
                base.OnBackKeyPress(e);
                return;
            }
            // RemoveBackEntry returns null once the stack is empty, which ends the loop.
            while (NavigationService.RemoveBackEntry() != null)
            {

            }
        }

        #region helper functions
        /// <summary>
        /// Hides the progress overlay and re-enables sign-in whether or not the fields are still
        /// valid.
        /// </summary>
        void StopProgress()
        {
            progress_grid.Visibility = System.Windows.Visibility.Collapsed;
            btn_signin.IsEnabled = true;
            pb_signIn.IsIndeterminate = false;
        }

        void ShowProgress()
        {
            progress_grid.Visibility = System.Windows.Visibility.Visible;
            btn_signin.IsEnabled = false;
            pb_signIn.IsIndeterminate = true;
        }
        #endregion

        #region server Call Status Delegate

        /// <summary>
        /// Routes each call's status to its handler. Call names not listed are ignored.
        /// </summary>
        public void ServerCallStatus(ServerCallName callType, Constants.ServerCallStatus callStatus, object extraPara)
        {
            switch (callType)
            {
                case ServerCallName.ELoadingBaseURL:
                    LoadingBaseURLHandler(callStatus, extraPara);
                    break;
                case ServerCallName.ELoginCall:
                    LoginHandler(callStatus, extraPara);
                    break;
                case ServerCallName.EAccountData:
                    AccountDataHandler(callStatus, extraPara);
                    break;
                case ServerCallName.ECooridnateData:
                    GeoCoordinateHandler(callStatus, extraPara);
                    break;
                case ServerCallName.EPlacesData:
                    PlacesDataHandler(callStatus, extraPara);
                    break;
            }
        }

        /// <summary>
        /// Only completion continues the chain, here to landmarks; a failure here stops the chain
        /// without any UI change.
        /// </summary>
        private void AccountDataHandler(Constants.ServerCallStatus callStatus, object extraPara)
        {
            if (callStatus == Constants.ServerCallStatus.ECompeleted)
            {
                // get Landmark
                loggingInCall.GetLandmarks();
            }
        }

        private void PlacesDataHandler(Constants.ServerCallStatus callStatus, object extraPara)
        {
            if (callStatus == Constants.ServerCallStatus.ECompeleted)
            {
                // Reads the zipcode from the account data loaded earlier in the chain.
                loggingInCall.GetCoordForZipcode(AccountManager.Instance.AccountData.zipcode);
            }
        }

        /// <summary>
        /// On success, the progress reset and the navigation are queued on the UI thread. Account
        /// data is requested first, so the rest of the chain runs while the main page opens.
        /// </summary>
        private void LoginHandler(Constants.ServerCallStatus callStatus, object extraPara)
        {
            if (callStatus == Constants.ServerCallStatus.ECompeleted)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // Track event
                    RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.EFlash.ToString(), "login successfully", ATTFM_WP8_GAEvents.EFlashGoHome.ToString());
                    StopProgress();
                });

                loggingInCall.GetAccountData();
                Dispatcher.BeginInvoke(NavigateToMainPage);
            }
            else if (callStatus == Constants.ServerCallStatus.EFailed)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // The tracked failure text combines a resource string with the exception
                    // message.
                    Exception ex = (extraPara as Exception);
                    // Track event
                    RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.EFlash.ToString(), R.GetResourceString("login_failed") + ex.Message, ATTFM_WP8_GAEvents.ESubmitFailed.ToString());
                    StopProgress();
                });

                // The popup is queued after the tracking and progress reset.
                Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), extraPara as Exception);
            }
        }

        private void LoadingBaseURLHandler(CyvoTro.Constants.ServerCallStatus callStatus, object extraPara)
        {
            if (callStatus == Constants.ServerCallStatus.ECompeleted)
            {
                // This uses doSignIn, not the SignIn that started the process.
                loggingInCall.doSignIn();
            }
            else if (callStatus == Constants.ServerCallStatus.EFailed)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    StopProgress();
                });

                Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), extraPara as Exception);
            }
        }

        private void GeoCoordinateHandler(Constants.ServerCallStatus callStatus, object extraPara)
        {
            // Every status, including the default case, does nothing, so coordinate results end
            // the chain.
            switch (callStatus)
            {
                case Constants.ServerCallStatus.EStarted:
                    break;
                case Constants.ServerCallStatus.ECompeleted:
                    break;
                case Constants.ServerCallStatus.EFailed:
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// There are three cases: empty text, a PhoneNumber that is null or shorter than 10, and a
        /// valid number. LoginbuttonState runs for any sender, which is how password changes update
        /// the button. For example, a 10-character number with an empty password leaves the button
        /// disabled.
        /// </summary>
        void CheckText(object sender)
        {
            if (sender == txt_phone_number)
            {
                if (string.IsNullOrEmpty(txt_phone_number.Text))
                {
                    border_phone.BorderBrush = Constant.ColorDefault;
                    isNumberValid = false;
                }
                else if (txt_phone_number.PhoneNumber == null || txt_phone_number.PhoneNumber.Length < 10)
                {
                    border_phone.BorderBrush = Constant.ColorDefault;
                    isNumberValid = false;
                }
                else
                {
                    border_phone.BorderBrush = Constant.ColorCorrect;
                    isNumberValid = true;
                }
            }
            LoginbuttonState();
        }

        public void LoginbuttonState()
        {
            if (isNumberValid && txt_password.Password.Length > 0)
            {
                btn_signin.IsEnabled = true;
            }
            else
            {
                btn_signin.IsEnabled = false;
            }
        }

        private void txt_phone_number_TextChanged(object sender, RoutedEventArgs e)
        {
            CheckText(sender);
        }

        #region textbox events

        /// <summary>
        /// Enter in the number box moves to the password box. Enter in the password box takes focus
        /// off it and signs in only if the button is enabled, passing null arguments.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (sender == txt_phone_number)
                {
                    txt_password.Focus();
                }
                else if (sender == txt_password)
                {
                    Focus();
                    if (btn_signin.IsEnabled)
                    {
                        Btn_signin_Click(null, null);
                    }
                }
            }
        }

        #endregion

        #region button events
        private void Btn_signin_Click(object sender, RoutedEventArgs e)
        {
            // Only the number is checked here; a non-empty password is ensured through the
            // button's enabled state.
            if (isNumberValid)
            {
                AccountManager.Instance.UserName = txt_phone_number.PhoneNumber;
                AccountManager.Instance.Passwd = txt_password.Password;

                DoSignIn();
            }
        }

        #endregion

        /// <summary>
        /// The hint is shown only while the password is empty. CheckText then recomputes the button
        /// state.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender == txt_password)
            {
                if (string.IsNullOrEmpty(txt_password.Password))
                {
                    txt_password_hint.Visibility = Visibility.Visible;
                }
                else
                {
                    txt_password_hint.Visibility = Visibility.Collapsed;
                }
            }
            CheckText(sender);
        }

        void DoSignIn()
        {
            // Progress starts before the call so the button cannot be pressed twice.
            ShowProgress();
            loggingInCall.SignIn();
        }

        void NavigateToMainPage()
        {
            // Runs just before the main page is opened.
            EventManager.EventMan().CheckingLocatedTime();

            NavigationService.Navigate(new Uri("/CoreUI/MainPage/MainPage.xaml", UriKind.Relative));
        }

        #region textblock tapping

        private void Forgot_Password_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/LoginScreen/ForgotPage.xaml", UriKind.Relative));
        }

        private void Signup_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/SignupScreen/SignupScreen.xaml", UriKind.Relative));
        }
        #endregion

        private void LoginFailed()
        {
            // do not show anything on login failure
        }

        private void txt_phone_number_LostFocus(object sender, RoutedEventArgs e)
        {
            // The sender check limits this to the number box. Only lengths 1 to 9 set the error
            // colour and clear isNumberValid. Empty or null input is left to CheckText.
            if (sender == txt_phone_number && txt_phone_number.PhoneNumber != null && txt_phone_number.PhoneNumber.Length < 10
                 && txt_phone_number.PhoneNumber.Length > 0)
            {

                border_phone.BorderBrush = Constant.ColorError;
                txt_phone_number.Visibility = System.Windows.Visibility.Visible;
                isNumberValid = false;
            }
        }
    }
}
