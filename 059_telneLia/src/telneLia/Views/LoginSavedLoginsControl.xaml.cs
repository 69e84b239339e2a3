/*
 * Shows the saved-login list and starts a login from a tapped entry: accounts with a stored
 * LoginToken log in at once, and the others first ask for a password through the main wrapper
 * control, which returns it via ReceivePassword. editToggle switches a tap between logging in and
 * opening the account for editing in the parent LoginControl. While a login runs, ActiveUIGuard
 * swaps the list for a progress dialog. AdjustUILoginResponse or cancelBtn_Click later either
 * closes the login UI or brings the list back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using telneLia.Resources;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using lanmeVo;
using System.Linq;
using telneLia.Model;
using telneLia.Utils;


namespace telneLia.Views
{
    public partial class LoginSavedLoginsControl : UserControl
    {
        /// <summary>
        /// Owning login control; its ShowControl switches screens and its isLoggingIn flag is set
        /// here for the length of each login attempt.
        /// </summary>
        public LoginControl parentLoginCntrl;
        /// <summary>
        /// Name shown in the progress dialog; LoginAction sets it before ActiveUIGuard reads it,
        /// and cancel clears it.
        /// </summary>
        public string loggingInUserNameToDisplay = null;
        /// <summary>
        /// When true, tapping a saved login opens it for editing instead of logging in.
        /// </summary>
        public bool editToggle = false;
        /// <summary>
        /// Password from the prompt, kept until LoginAction passes it to the web client for
        /// accounts without a token.
        /// </summary>
        public String receivedPassword = null;
        /// <summary>
        /// Set by startLogin; LoginAction and cancelBtn_Click read it, so cancel needs a prior
        /// startLogin.
        /// </summary>
        public Login loginSelected = null;
        public double loginLogoHeight = 172;

        public LoginSavedLoginsControl()
        {
            InitializeComponent();

            // Sizes the grid to the whole host content area.
            MainGrid.Width = Application.Current.Host.Content.ActualWidth;
            MainGrid.Height = Application.Current.Host.Content.ActualHeight;

            bottomVersionTxtBlk.Text = "v " + webServiceURL.APP_VERSION_VIEWABLE;

            buildUIListOfLogins();

            // The list gets what is left after the system tray, header bar and a fixed 250 for the
            // other controls; e.g. 800 - 32 - 60 - 250 = 458.
            SavedLoginsScrollViewer.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight - ((App)Application.Current).hdrBarHeight.Value - 250;

            // Server details are hidden in production, but their text is still filled in below.
            if (webServiceURL.IS_PRODUCTION)
            {
                webServerURLTxtBlk.Visibility = Visibility.Collapsed;
                mobileServerURLTxtBlk.Visibility = Visibility.Collapsed;
                EnviromentText.Visibility = System.Windows.Visibility.Collapsed;
            }

            webServerURLTxtBlk.Text = "DSS/BEST Server - " + webServiceURL.DSS_PREFIX;
            mobileServerURLTxtBlk.Text = "Mobile Nav Prefix - " + webServiceURL.MOBNAV_PREFIX;
            
        }
        
        /// <summary>
        /// The code treats the host dimensions as the portrait ones and swaps them in landscape.
        /// For example, with 480x800 content the grid becomes 728 wide (800 - 72) and 480 high, and
        /// the list gets 480 - 269 = 211.
        /// </summary>
        public void LoginSavedLoginsControl_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            PageOrientation newOrientation = e.Orientation;

            if (newOrientation == PageOrientation.LandscapeRight
                || newOrientation == PageOrientation.LandscapeLeft)
            {
                this.MainGrid.Height = Application.Current.Host.Content.ActualWidth; 
                this.MainGrid.Width = Application.Current.Host.Content.ActualHeight - 72;
                this.SavedLoginsScrollViewer.Height  = MainGrid.Height - 269;                
            }
            else
            {
                this.MainGrid.Width = Application.Current.Host.Content.ActualWidth;
                this.MainGrid.Height = Application.Current.Host.Content.ActualHeight;
                this.SavedLoginsScrollViewer.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight - ((App)Application.Current).hdrBarHeight.Value - 250;
            }
        }

        public void buildUIListOfLogins()
        {
            // ItemsSource is cleared first because Items cannot be changed while a source is
            // bound; rebinding makes the list regenerate its items.
            this.savedLoginsListBox.ItemsSource = null;
            this.savedLoginsListBox.Items.Clear();
            this.savedLoginsListBox.ItemsSource = App.LoginsVM.AllLogins;
        }

        /// <summary>
        /// Hides the main grid and shows the progress dialog with the user name; in the light theme
        /// the dialog is shown at zero opacity.
        /// </summary>
        public void ActiveUIGuard()
        {
            MainGrid.Visibility = Visibility.Collapsed;
            loginPrgssDialog.Visibility = Visibility.Visible;
            this.loginPrgssUsrTxtBlk.Text = loggingInUserNameToDisplay;
            this.loginPrgssBr.Visibility = Visibility.Visible;
            if (Visibility.Visible == (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"])
            {
                this.loginPrgssDialog.Opacity = 0;
            }
        }

        /// <summary>
        /// Reverses ActiveUIGuard, hiding the dialog and bar and showing the grid again.
        /// </summary>
        public void DeactivateUIGuard()
        {
            this.loginPrgssDialog.Visibility = Visibility.Collapsed;
            this.loginPrgssBr.Visibility = Visibility.Collapsed;

            this.MainGrid.Visibility = Visibility.Visible;

        }
              
        /// <summary>
        /// Flips between login and edit mode, reports the click as "Done" or "Edit", swaps the
        /// button label and title, then rebinds the list.
        /// </summary>
        private void toggleEditBtn_Click(object sender, RoutedEventArgs e)
        {
            if (editToggle)
            {
                ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg", "/virtual/login", 
                    "Mbl-lanmeVo_Mbl-lanmeVoLoginPg_Body", "Done");

                editToggle = false;
                this.editBtn.Content = AppResources.Edit;
                this.loginTtlTxtBlk.Text = AppResources.Log_in_with_a_saved_account;
                buildUIListOfLogins();
            }
            else
            {
                ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg", "/virtual/login",
                    "Mbl-lanmeVo_Mbl-lanmeVoLoginPg_Body", "Edit");

                editToggle = true;
                this.editBtn.Content = AppResources.Done;
                this.loginTtlTxtBlk.Text = AppResources.Edit_saved_accounts;
                buildUIListOfLogins();
            }
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's Tag carries the Login it belongs to.
            HyperlinkButton btn = sender as HyperlinkButton;
            Login theLogin = btn.Tag as Login;
            // Nothing is deleted unless the user confirms with OK.
            MessageBoxResult result = MessageBox.Show(AppResources.Delete_Login_Message, AppResources.Delete_Login, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg", "/virtual/login",
                    "Mbl-lanmeVo_Mbl-lanmeVoLoginPg_Body", "Delete Login");
                
                App.LoginsVM.DeleteLogin(theLogin, false);
                buildUIListOfLogins();
                // After the last login is removed, edit mode is left and the parent switches to
                // its new-login screen.
                if (App.LoginsVM.AllLogins.Count == 0)
                {
                    editToggle = false;
                    this.editBtn.Content = AppResources.Edit;
                    this.buildUIListOfLogins();
                    parentLoginCntrl.ShowControl(LoginControl.LoginGUIStateEM.NewLogin);
                }
            }  
        }

        private void savedLoginsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Resetting SelectedIndex to -1 at the end raises this event again; this check ignores
            // that second call.
            if (this.savedLoginsListBox.SelectedIndex != -1)
            {
                if (editToggle)
                {
                    // Looks up the item by its index in AllLogins, which is the list's bound
                    // source, so both share one order.
                    Login aLogin = App.LoginsVM.AllLogins.ElementAt(this.savedLoginsListBox.SelectedIndex);
                    // The object casts force a reference comparison against the first type
                    // returned for "GoPhone"; logins of that type open no edit screen.
                    if ((object)aLogin.Type != (object)App.LoginsVM.FindLoginTypeByName("GoPhone")[0])
                    {
                        ((App)Application.Current).currentLogin = aLogin;
                        lanmeVoDebug.WriteLine("LoginSavedLoginsControl -> savedLoginsListBox_SelectionChanged : edit login " + ((App)Application.Current).currentLogin.UserNameToDisplay);
                        parentLoginCntrl.ShowControl(LoginControl.LoginGUIStateEM.EditLoginFromSavedLogin);
                    }
                }
                else
                {
                    startLogin(App.LoginsVM.AllLogins.ElementAt(this.savedLoginsListBox.SelectedIndex));
                }
                // Clearing the selection lets the same entry be tapped again.
                this.savedLoginsListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// With a non-empty LoginToken the login starts at once with saving on; otherwise a
        /// password prompt opens and the flow continues in ReceivePassword.
        /// </summary>
        public void startLogin(Login loginToUse)
        {
            this.loginSelected = loginToUse;

            if (loginSelected.LoginToken.Length > 0)
                LoginAction(true);
            else
                PromptForPassword();

        }

        private void newLoginBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg", "/virtual/login",
                "Mbl-lanmeVo_Mbl-lanmeVoLoginPg_Body", "Log in to a different account");

            parentLoginCntrl.ShowControl(LoginControl.LoginGUIStateEM.NewLoginFromSavedLogin);
        }
        
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // "Y" is reported when the selected login has a token, "N" when it used a password.
            string isUserBasedAuth = "N";
            if (loginSelected.LoginToken.Length > 0)
                isUserBasedAuth = "Y";

            ((App)Application.Current).lorvoTix.WtOnCustomEvent("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg", "/virtual/login",
                "Mbl-lanmeVo_Login_SUB", "-1", isUserBasedAuth, ((App)Application.Current).currentLogin.LoginId.ToString());
            ((App)Application.Current).webServClient.loginAuth.ClearConnection();
            ((App)Application.Current).webServClient.currentDispatcher = null;
            ((App)Application.Current).webServClient.currentDispatcher = Application.Current.RootVisual.Dispatcher;
            this.DeactivateUIGuard();
            parentLoginCntrl.isLoggingIn = false;
            loggingInUserNameToDisplay = null;
        }

        private void PromptForPassword()
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowEnterPassword(this);
        }

        /// <summary>
        /// Callback from the password prompt; an empty password is taken as giving up and only
        /// restores the list UI.
        /// </summary>
        public void ReceivePassword(String passwordStr, bool isPasswordSaved)
        {
            this.Focus();
            ((App)Application.Current).theMainPage.mainWrapperControl.HideEnterPassword();
            if (passwordStr.Length > 0)
            {
                receivedPassword = passwordStr;
                LoginAction(isPasswordSaved);
            }
            else
                AdjustUILoginResponse(false);
        }

        /// <summary>
        /// Sets the logging-in flag, name and progress UI before contacting the server so the guard
        /// is up while authentication runs.
        /// </summary>
        private void LoginAction(bool isSavePassword)
        {
            NetworkUtils.PrintNetworkStatus();

            parentLoginCntrl.isLoggingIn = true;
            loggingInUserNameToDisplay = loginSelected.UserNameToDisplay;
            this.ActiveUIGuard();
            ((App)Application.Current).currentLogin = loginSelected;
            // Each attempt gets a new client stored on App, so cancel and later calls reach this
            // attempt's client.
            webServiceClient webClient = new webServiceClient();
            ((App)Application.Current).webServClient = webClient;
            webClient.IsSavePassword = isSavePassword;
            
            // Token logins send an empty password; the others use the one from ReceivePassword.
            if (((App)Application.Current).currentLogin.LoginToken.Length > 0)
                webClient.password = "";
            else
                webClient.password = receivedPassword;

            if (webClient.currentDispatcher == null)
            {
                webClient.currentDispatcher = Application.Current.RootVisual.Dispatcher;
            }
            // The parent control is passed to StartAuthService.
            webClient.StartAuthService(this.parentLoginCntrl);
        }

        /// <summary>
        /// Ends the logging-in state; true closes the whole login UI, false just brings the
        /// saved-login list back.
        /// </summary>
        public void AdjustUILoginResponse(bool hideLogin)
        {
            parentLoginCntrl.isLoggingIn = false;
            if (hideLogin)
                ((App)Application.Current).theMainPage.mainWrapperControl.HideLogin();
            else
                this.DeactivateUIGuard();
        }

        private void getSupportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Builds an absolute Uri from the configured prefix; a prefix that is not absolute
            // makes the Uri constructor throw.
            string link = webServiceURL.ECOM_PREFIX + "/esupport";
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(link, UriKind.Absolute);
            webBrowserTask.Show();
        }

        private void shopIXNOTIABtn_Click(object sender, RoutedEventArgs e)
        {
            string link = webServiceURL.ECOM_PREFIX + "/shopmobile/globalnav/shopatt.html";
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(link, UriKind.Absolute);
            webBrowserTask.Show();
        }

        private void findAStoreBtn_Click(object sender, RoutedEventArgs e)
        {
            string link = "https://m.carrier.example/find-a-store.m.html";
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(link, UriKind.Absolute);
            webBrowserTask.Show();
        }

        private void contactIXNOTIABtn_Click(object sender, RoutedEventArgs e)
        {
            string link = webServiceURL.CONTACT_URL;
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(link, UriKind.Absolute);
            webBrowserTask.Show();
        }

        /// <summary>
        /// Repeats the constructor's server and version text set-up on every layout pass.
        /// </summary>
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (webServiceURL.IS_PRODUCTION)
            {
                webServerURLTxtBlk.Visibility = Visibility.Collapsed;
                mobileServerURLTxtBlk.Visibility = Visibility.Collapsed;
                EnviromentText.Visibility = System.Windows.Visibility.Collapsed;
            }

            webServerURLTxtBlk.Text = "DSS/BEST Server - " + webServiceURL.DSS_PREFIX;
            mobileServerURLTxtBlk.Text = "Mobile Nav Prefix - " + webServiceURL.MOBNAV_PREFIX;
            bottomVersionTxtBlk.Text = "v " + webServiceURL.APP_VERSION_VIEWABLE;
        }

        /// <summary>
        /// Opens the forgot-password flow through the main wrapper control with argument 0.
        /// </summary>
        private void forgetPasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowForgotUserPassword(0);
        }

        /// <summary>
        /// Opens the registration status view through the main wrapper control, passing true.
        /// </summary>
        private void newRegistTxtBlk_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowRegistrationStatus(true);

        }
    }
}
