/*
 * Lets the user change or delete the password of the current login. On construction it sizes its
 * two grid rows from the screen height. On update it either starts authentication with a fresh web
 * service client or clears the stored tokens. ActiveUIGuard and DeactivateUIGuard swap the editing
 * grid for a progress dialog while a request runs. UpdateAction(Login) and AdjustUI end the flow
 * by saving the login and asking the parent LoginControl to show the saved-logins list, or the
 * new-login screen when no logins remain. The current login, the logins view model and the web
 * service client are shared through App.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using lanmeVo;
using System.Windows.Threading;
using lanmeVo.CysaRex;
using telneLia.Views;
using telneLia.Model;

namespace telneLia.Views {
    public partial class LoginEditUserControl : UserControl {

        #region Private Member Variables


        #endregion

        #region Public Member Variables

        /// <summary>
        /// Set by whoever creates this control. AdjustUI, deleteBtn_Click and UpdateAction all
        /// dereference it, so it must be assigned before any of them runs.
        /// </summary>
        public LoginControl parentLoginCntrl;

        /// <summary>
        /// Fixed height of the first grid row; the constructor also subtracts its value when sizing
        /// the second row.
        /// </summary>
        public GridLength topLgnImgHeight = new GridLength(102);
        public GridLength mainLgnSectionHeight = new GridLength(2);

        #endregion

        #region Public Methods

        public LoginEditUserControl() {
            InitializeComponent();

            // The second row gets what remains of the screen. With an 800 high screen, a 32 tray
            // and a 72 header bar, 800 - 32 - 72 - 102 - 40 - 78 gives 476.
            mainLgnSectionHeight = new GridLength(Application.Current.Host.Content.ActualHeight - App.systemTrayHeight 
                - ((App)Application.Current).hdrBarHeight.Value - topLgnImgHeight.Value - 40 - 78) ;

            MainGrid.RowDefinitions[0].Height = topLgnImgHeight;
            MainGrid.RowDefinitions[1].Height = mainLgnSectionHeight;
        }

        public void ActiveUIGuard() {

            MainGrid.Visibility = Visibility.Collapsed;
            loginPrgssDialog.Visibility = Visibility.Visible;

            // Reads currentLogin, so a current login must be set before the guard is shown.
            loginPrgssUsrTxtBlk.Text = ((App)Application.Current).currentLogin.UserNameToDisplay;
            loginPrgssBr.Visibility = Visibility.Visible;
        }

        public void DeactivateUIGuard() {
            loginPrgssDialog.Visibility = Visibility.Collapsed;
            loginPrgssBr.Visibility = Visibility.Collapsed;
            MainGrid.Visibility = Visibility.Visible;
        }

        public void AdjustUI(Boolean backToSavedLogin) {
            lanmeVoDebug.WriteLine("LoginEditUserControl -> AdjustUI : ");
            DeactivateUIGuard();
            // Only a true argument navigates away; false just restores the editing grid.
            if (backToSavedLogin) {             
                //check to see if we need to show signup login screen
                if (App.LoginsVM.AllLogins.Count > 0) {
                    parentLoginCntrl.ShowControl(LoginControl.LoginGUIStateEM.SavedLogins);
                } else {
                    parentLoginCntrl.ShowControl(LoginControl.LoginGUIStateEM.NewLogin);
                }
            } 
        }

        private void passwordPB_PasswordChanged(Object sender, RoutedEventArgs e) {
        }

        private void forgotPasswordBtn_Click(Object sender, RoutedEventArgs e) {
            ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/updatePassword", "updatePassword", "Mbl-lanmeVo Update Password Pg",
                         "/virtual/updatePassword", "Mbl-lanmeVo_Mbl-lanmeVoUpdatePasswordPg_Body", "Forgot Password");

            lanmeVoDebug.WriteLine("LoginEditUserControl -> forgotPasswordBtn_Click : Cysarex forgot password button click");
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowForgotUserPassword(0);
        }

        private void updateBtn_Click(Object sender, RoutedEventArgs e) {
            UpdateAction();
        }

        private void deleteBtn_Click(Object sender, RoutedEventArgs e) {
            // The login is removed only when the user confirms with OK; Cancel leaves everything
            // as it is.
            MessageBoxResult result = MessageBox.Show(telneLia.Resources.AppResources.Delete_Login_Message,
                                                                telneLia.Resources.AppResources.Delete_Login, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK) {
                ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/updatePassword", "updatePassword", "Mbl-lanmeVo Update Password Pg",
                             "/virtual/updatePassword", "Mbl-lanmeVo_Mbl-lanmeVoUpdatePasswordPg_Body", "Delete Login");

                lanmeVoDebug.WriteLine("LoginEditUserControl -> deleteBtn_Click : Cysarex delete login button click");
                // The order matters: delete, then rebuild the saved list, then call AdjustUI.
                // AdjustUI checks the login count, so deleting the last login leads to the
                // new-login screen.
                App.LoginsVM.DeleteLogin(((App)Application.Current).currentLogin, true);
                parentLoginCntrl.savedLoginCntrl.buildUIListOfLogins();
                AdjustUI(true);
            }
        }

        /// <summary>
        /// Drops the pending connection and points the client back at the root visual's dispatcher
        /// before the editing grid returns.
        /// </summary>
        private void cancelBtn_Click(Object sender, RoutedEventArgs e) {
            lanmeVoDebug.WriteLine("LoginEditUserControl -> cancelBtn_Click : ");
            ((App)Application.Current).webServClient.loginAuth.ClearConnection();
            ((App)Application.Current).webServClient.currentDispatcher = null;
            ((App)Application.Current).webServClient.currentDispatcher = Application.Current.RootVisual.Dispatcher;
            DeactivateUIGuard();
        }

        private void UpdateAction() {
            // The flag is raised before the branch, so it is set even when no request is sent.
            parentLoginCntrl.isLoggingIn = true;
            // A non-empty password other than the literal five asterisks starts a new
            // authentication. It uses a fresh client that replaces App's client and carries the
            // password and the save flag.
            if (passwordPassBx.Password.Length > 0 && passwordPassBx.Password != "*****") {
                ActiveUIGuard();
                webServiceClient myWebServiceClient = new webServiceClient();
                ((App)Application.Current).webServClient = myWebServiceClient;
                ((App)Application.Current).webServClient.IsSavePassword = true;
                ((App)Application.Current).webServClient.password = passwordPassBx.Password;
                ((App)Application.Current).webServClient.currentDispatcher = Application.Current.RootVisual.Dispatcher;
                ((App)Application.Current).webServClient.StartAuthService(parentLoginCntrl);
            } else {
                // Here the box is empty or holds five asterisks. An empty box clears both stored
                // tokens and saves the login, while five asterisks leave the login untouched.
                // Either way the flow returns to the saved logins.
                if (passwordPassBx.Password != "*****") {
                    ((App)Application.Current).currentLogin.AuthToken = "";
                    ((App)Application.Current).currentLogin.LoginToken = "";
                    App.LoginsVM.UpdateLogin(((App)Application.Current).currentLogin);
                }
                AdjustUI(true);
            }
        }

        public void UpdateAction(Login tempLogin) {
            // Only a login with the same user name as the current one is applied: its auth token
            // is cleared and its login token is copied from tempLogin before saving. Any other
            // login is ignored, but the screen still returns to the saved logins.
            if (tempLogin.UserName.Equals(((App)Application.Current).currentLogin.UserName)) {
                ((App)Application.Current).currentLogin.AuthToken = "";
                ((App)Application.Current).currentLogin.LoginToken = tempLogin.LoginToken;
                App.LoginsVM.UpdateLogin(((App)Application.Current).currentLogin);
            } 
            AdjustUI(true);
        }

        #endregion

    }
}
