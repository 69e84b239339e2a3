using System;
using System.Windows;
using System.Windows.Controls;
using lanmeVo;
using telneLia.Utils;

namespace telneLia.Views
{
    /// <summary>
    /// Login with a user ID and password that are not saved yet; a saved password stores the login
    /// (see ApplicationInfo.WriteLoginID).
    /// </summary>
    public partial class LoginNewUserControl : UserControl
    {
        public LoginControl parentLoginCntrl;
        private LoginAlertSavePasswordControl savePassAlertCntrl;
        private LoginAlertSavePasswordInfoControl savePassInfoAlertCntrl;
        private LoginAlertUserIDInfoControl userIDInfoAlertCntrl;

        public LoginNewUserControl()
        {
            InitializeComponent();
        }

        public void ActiveUIGuard()
        {
            MainStackPanel.Visibility = Visibility.Collapsed;
            loginPrgssUsrTxtBlk.Text = userIDTxtBx.Text;
            loginPrgssDialog.Visibility = Visibility.Visible;
        }

        public void DeactivateUIGuard()
        {
            loginPrgssDialog.Visibility = Visibility.Collapsed;
            MainStackPanel.Visibility = Visibility.Visible;
        }

        public void AdjustUILoginResponse(bool hideLogin)
        {
            parentLoginCntrl.isLoggingIn = false;
            if (hideLogin)
                ((App)Application.Current).theMainPage.mainWrapperControl.HideLogin();
            else
                DeactivateUIGuard();
        }

        private void loginBtn_Click(object sender, RoutedEventArgs e)
        {
            if (userIDTxtBx.Text.Length == 0 || passwordPassBx.Password.Length == 0 || parentLoginCntrl.isLoggingIn)
                return;
            NetworkUtils.PrintNetworkStatus();
            parentLoginCntrl.isLoggingIn = true;
            ActiveUIGuard();
            ((App)Application.Current).currentLogin = null;
            webServiceClient webClient = new webServiceClient();
            ((App)Application.Current).webServClient = webClient;
            webClient.loginID = userIDTxtBx.Text;
            webClient.password = passwordPassBx.Password;
            webClient.IsSavePassword = savePassSwitch.IsChecked == true;
            webClient.currentDispatcher = Application.Current.RootVisual.Dispatcher;
            webClient.StartAuthService(parentLoginCntrl);
        }

        private void userIDInfo_Clicked(object sender, RoutedEventArgs e)
        {
            userIDInfoAlertCntrl = new LoginAlertUserIDInfoControl();
            userIDInfoAlertCntrl.parentCntrl = this;
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowLoginAlert(userIDInfoAlertCntrl);
        }

        public void userIDInfoAlertDone()
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.HideLoginAlert(userIDInfoAlertCntrl);
        }

        private void savePasswordInfo_Clicked(object sender, RoutedEventArgs e)
        {
            savePassInfoAlertCntrl = new LoginAlertSavePasswordInfoControl();
            savePassInfoAlertCntrl.ParentNewUserCntrl = this;
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowLoginAlert(savePassInfoAlertCntrl);
        }

        public void savePasswordInfoAlertDone()
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.HideLoginAlert(savePassInfoAlertCntrl);
        }

        private void savePassSwitch_Checked(object sender, RoutedEventArgs e)
        {
            savePassAlertCntrl = new LoginAlertSavePasswordControl(Microsoft.Phone.Controls.PageOrientation.Portrait);
            savePassAlertCntrl.ParentNewUserCntrl = this;
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowLoginAlert(savePassAlertCntrl);
        }

        public void savePasswordAlertResponse(Boolean userDecision)
        {
            if (userDecision == false)
                savePassSwitch.IsChecked = false;
            ((App)Application.Current).theMainPage.mainWrapperControl.HideLoginAlert(savePassAlertCntrl);
        }

        private void forgotPassBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowForgotUserPassword(0);
        }

        private void registrationBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowRegistrationStatus(true);
        }
    }
}
