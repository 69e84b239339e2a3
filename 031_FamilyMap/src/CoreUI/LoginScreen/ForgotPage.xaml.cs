/*
 * Lets the user request a password reset for a phone number, showing progress while the request
 * runs. Typing in the number box enables the reset button only when the number has at least 10
 * characters. Pressing the button first loads the base URL through LoggingInCalls if
 * AccountManager has no API URL yet, and that call's status callback then continues the reset. The
 * reset subscribes this page to AccountManager's success and failure callbacks, and whichever
 * fires first detaches both. Success shows a message box whose dismissal goes back to the previous
 * page, while failure stops the progress and shows an error popup.
 */
#region using
using System;
using DALVERO;
using CyvoTro;
using LLDataManager;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using System.Windows.Resources;
using Microsoft.Phone.Notification;

using LLFinderAPI;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;

using RenraVel;

using FamilyMap.UI;
#endregion

namespace FamilyMap.UI
{
    public partial class ForgotPage : PhoneApplicationPage
    {
        /// <summary>
        /// Loads the base URL when no API URL is known; it reports back through ServerCallStatus.
        /// </summary>
        LoggingInCalls loggingInCall;
        /// <summary>
        /// Set to true only by CheckText for a number of 10 or more characters; LostFocus can clear
        /// it. It gates btn_forgot_Click.
        /// </summary>
        public bool isEveryFieldCorrect;

        public ForgotPage()
        {
            this.InitializeComponent();
            this.loggingInCall = new LoggingInCalls();
            loggingInCall.serverCallStatusDelegate += new ServerCallStatusDelegate(ServerCallStatus);
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }

        #region helper functions
        /// <summary>
        /// Undoes ShowProgress. It re-enables the button whatever the field's state and lets the
        /// watermark grid take input again.
        /// </summary>
        void StopProgress()
        {
            this.btn_forgot.IsEnabled = true;
            pb_reset.IsIndeterminate = false;
            grid_watermatk_text.IsHitTestVisible = true;
        }

        /// <summary>
        /// Blocks a second request while one runs by disabling the button and hit testing on the
        /// grid, and starts the indeterminate bar.
        /// </summary>
        void ShowProgress()
        {
            this.btn_forgot.IsEnabled = false;
            pb_reset.IsIndeterminate = true;
            grid_watermatk_text.IsHitTestVisible = false;
        }
        #endregion
        #region server Call Status Delegate

        /// <summary>
        /// Only the base URL load is handled here; status reports for any other call name are
        /// ignored.
        /// </summary>
        public void ServerCallStatus(ServerCallName callType, Constants.ServerCallStatus callStatus, object extraPara)
        {
            switch (callType)
            {
                case ServerCallName.ELoadingBaseURL:
                    LoadingBaseURLHandler(callStatus, extraPara);
                    break;
            }
        }

        /// <summary>
        /// Completed continues the reset, and ResetPassword moves itself onto the UI thread. Failed
        /// queues its UI work on the dispatcher. Any other status, such as a start notice, does
        /// nothing.
        /// </summary>
        private void LoadingBaseURLHandler(Constants.ServerCallStatus callStatus, object extraPara)
        {
            if (callStatus == Constants.ServerCallStatus.ECompeleted)
            {
                ResetPassword();
            }
            else if (callStatus == Constants.ServerCallStatus.EFailed)
            {
                Dispatcher.BeginInvoke(() => ResetPasswordFailed());

                // Queued after the progress reset, so the page is usable again before the popup is
                // shown.
                Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), extraPara as Exception);
            }
        }
        #endregion

        /// <summary>
        /// Shows a non-full-screen box with a single left button. Progress stops only after the box
        /// is shown, so the button stays disabled until the success message is up.
        /// </summary>
        public void SuccessResultOnMainThread()
        {
            CustomMessageBox messageBox = new CustomMessageBox()
            {
                Content = new TextBlock()
                {
                    Text = R.GetResourceString("forgot_pass_success_text"),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(14, 51, 14, 13),
                },
                LeftButtonContent = R.GetResourceString("positive_btn_txt"),
                IsFullScreen = false,
            };
            messageBox.Dismissed += new EventHandler<DismissedEventArgs>(SuccessMessageBoxDismissed);
            messageBox.Show();
            StopProgress();
        }
        void SuccessMessageBoxDismissed(object sender, DismissedEventArgs e)
        {
            NavigationService.GoBack();
        }

        public void ResetPasswordFailed()
        {
            StopProgress();
        }

        /// <summary>
        /// If ApiUrl is null, the return hands the reset to LoadingBaseURLHandler, which calls
        /// ResetPassword on completion. Without the return the request would run before any URL
        /// exists.
        /// </summary>
        void StartResetPassword()
        {
            ShowProgress();
            if (AccountManager.Instance.ApiUrl == null)
            {
                loggingInCall.LoadingBaseURL();
                return;
            }
            ResetPassword();
        }

        /// <summary>
        /// Runs on the dispatcher because it is also called from the base URL status callback.
        /// </summary>
        public void ResetPassword()
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.btn_forgot.IsEnabled = false;
                // Track event
                RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.EReset.ToString(), R.GetResourceString(""), ATTFM_WP8_GAEvents.ENone.ToString());

                AccountManager.Instance.ForgotPassword(txt_phone_number.PhoneNumber);
                // Both handlers are added on each request. Each handler removes both, so one
                // response detaches the page from the singleton.
                AccountManager.Instance.SuccessCallbackWithobject += new AccountReqSuccessNotifierWithObject(this.RequestCredentialSuccess);
                AccountManager.Instance.aFailedWithExceptionCallback += new AccountReqFailWithException(this.RequestCredentialFailed);
            });
        }

        void RequestCredentialSuccess(Object obj)
        {
            // Removing with a new delegate instance works because delegates compare equal on
            // target and method. Without this, later requests would invoke this page again.
            AccountManager.Instance.SuccessCallbackWithobject -= new AccountReqSuccessNotifierWithObject(this.RequestCredentialSuccess);
            AccountManager.Instance.aFailedWithExceptionCallback -= new AccountReqFailWithException(this.RequestCredentialFailed);

            DeliveryResult result = (DeliveryResult)obj;
            bool bPinReset = result.authReset;
            bool bResendCode = result.resend;
            // The result's flags are read, but the success path shown is the same for every
            // result.
            Dispatcher.BeginInvoke(SuccessResultOnMainThread);
        }

        void RequestCredentialFailed(Exception ee)
        {
            AccountManager.Instance.SuccessCallbackWithobject -= new AccountReqSuccessNotifierWithObject(this.RequestCredentialSuccess);
            AccountManager.Instance.aFailedWithExceptionCallback -= new AccountReqFailWithException(this.RequestCredentialFailed);

            // The progress reset is queued before the error popup, matching the base URL failure
            // path.
            Dispatcher.BeginInvoke(ResetPasswordFailed);

            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopup), ee);
        }

        private void btn_forgot_Click(object sender, RoutedEventArgs e)
        {
            if (isEveryFieldCorrect)
            {
                StartResetPassword();
            }
        }

        private void txt_phone_number_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckText(sender);
        }

        private void txt_phone_number_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only lengths 1 to 9 are marked as errors. An empty or null number keeps its current
            // border.
            if (txt_phone_number.PhoneNumber != null && txt_phone_number.PhoneNumber.Length < 10
                 && txt_phone_number.PhoneNumber.Length > 0)
            {
                border_phone.BorderBrush = Constant.ColorError;
                isEveryFieldCorrect = false;
                btn_forgot.IsEnabled = false;
            }
        }



        private void txt_phone_number_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// While typing, a short number gets the default border rather than the error colour, which
        /// appears only on LostFocus. For example, 9 characters shows the default border until
        /// focus leaves, then shows the error colour.
        /// </summary>
        void CheckText(object sender)
        {
            if (sender == txt_phone_number)
            {
                if (string.IsNullOrEmpty(txt_phone_number.PhoneNumber) || txt_phone_number.PhoneNumber.Length < 10)
                {
                    border_phone.BorderBrush = Constant.ColorDefault;
                    isEveryFieldCorrect = false;
                    btn_forgot.IsEnabled = false;
                }
                else
                {
                    border_phone.BorderBrush = Constant.ColorCorrect;
                    isEveryFieldCorrect = true;
                    btn_forgot.IsEnabled = true;
                }
            }
        }
    }
}
