using System;
using CyvoTro;
using System.Windows;
using System.Windows.Navigation;
using DALVERO;
using LLDataManager;
using Microsoft.Phone.Controls;

namespace FamilyMap.UI
{
    /// <summary>
    /// Sign-up's first step: the parent's phone number, email and password; the service sends a
    /// verification code to the phone, which VerificationScreen then asks for.
    /// </summary>
    public partial class SignupScreen : PhoneApplicationPage
    {
        private LoggingInCalls loggingInCall;

        public SignupScreen()
        {
            InitializeComponent();
            loggingInCall = new LoggingInCalls();
            loggingInCall.serverCallStatusDelegate += ServerCallStatus;
        }

        /// <summary>Coming back from the verification screen, the fields hold what was typed before.</summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string value;
            if (NavigationContext.QueryString.TryGetValue("PHONE", out value)) txt_phone_number.Text = value;
            if (NavigationContext.QueryString.TryGetValue("EMAIL", out value)) txt_email.Text = value;
            if (NavigationContext.QueryString.TryGetValue("PASSWORD", out value)) txt_password.Password = value;
        }

        private void Button_Signup_Click(object sender, RoutedEventArgs e)
        {
            progress_bar.IsIndeterminate = true;
            btn_signup.IsEnabled = false;
            // As on the sign-in pages: without the service's address yet, it is loaded first.
            if (AccountManager.Instance.ApiUrl == null)
                loggingInCall.LoadingBaseURL();
            else
                RequestCode();
        }

        private void ServerCallStatus(ServerCallName callType, Constants.ServerCallStatus callStatus, object extraPara)
        {
            if (callType != ServerCallName.ELoadingBaseURL)
                return;
            if (callStatus == Constants.ServerCallStatus.ECompeleted)
                Dispatcher.BeginInvoke(RequestCode);
            else if (callStatus == Constants.ServerCallStatus.EFailed)
                CodeFailed(extraPara as Exception);
        }

        private void RequestCode()
        {
            SignupManager.Instance.successCallback += CodeSent;
            SignupManager.Instance.failedCallback += CodeFailed;
            SignupManager.Instance.RequestCredential(new TDescriptor { data = txt_phone_number.PhoneNumber, type = "PHONENUMBER" });
        }

        private void CodeSent(object deliveryResult)
        {
            RemoveDelegates();
            Dispatcher.BeginInvoke(() => NavigationService.Navigate(new Uri("/CoreUI/SignupScreen/VerificationScreen.xaml?EMAIL=" + Uri.EscapeDataString(txt_email.Text)
                + "&PHONE=" + Uri.EscapeDataString(txt_phone_number.PhoneNumber) + "&PASSWORD=" + Uri.EscapeDataString(txt_password.Password), UriKind.Relative)));
        }

        private void CodeFailed(Exception ee)
        {
            RemoveDelegates();
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle), ee);
        }

        private void RemoveDelegates()
        {
            SignupManager.Instance.successCallback -= CodeSent;
            SignupManager.Instance.failedCallback -= CodeFailed;
            Dispatcher.BeginInvoke(() =>
            {
                progress_bar.IsIndeterminate = false;
                btn_signup.IsEnabled = true;
            });
        }
    }
}
