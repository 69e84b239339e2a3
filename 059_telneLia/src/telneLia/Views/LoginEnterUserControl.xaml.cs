/*
 * Collects the password for a login chosen in the saved-logins list and hands it back to that list
 * control through ReceivePassword. Initialize must run before use. It copies the selected login
 * from the parent, shows its name and clears the box. For the login type looked up by a fixed
 * name, it hides the save-password rows and switch and shows a legal message instead. Turning on
 * the save switch, or pressing the info button, opens an alert through the main page's wrapper
 * control; the alert calls savePasswordAlertResponse or savePasswordInfoAlertDone to close itself.
 * The orientation handler resizes the layout and keeps the orientation for the next save-password
 * alert.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using telneLia.Model;
using lanmeVo;
using lanmeVo.CysaRex;
using Microsoft.Phone.Tasks;

namespace telneLia.Views {
    public partial class LoginEnterUserControl : UserControl {

        #region Private Member Variables

        /// <summary>
        /// Receives the entered password; set only in Initialize.
        /// </summary>
        private LoginSavedLoginsControl parentLoginCntrl;
        private Login loginToEnter;
        private LoginAlertSavePasswordControl savePassAlertCntrl;
        private LoginAlertSavePasswordInfoControl savePassInfoAlertCntrl;
        /// <summary>
        /// Starts as portrait and is updated by the orientation handler; passed to each new
        /// save-password alert.
        /// </summary>
        private Microsoft.Phone.Controls.PageOrientation pageOrientation;
        
        #endregion

        #region Public Methods

        public LoginEnterUserControl() {
            InitializeComponent();
            //get current screen
            LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
            // Portrait height minus the system tray only. The orientation handler also subtracts
            // the header bar, so this first layout is taller than the one after rotating back to
            // portrait.
            LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;
            GoPhoneLegalGrid.Visibility = Visibility.Collapsed;
            txtGoPhoneLegalMessage.Visibility = Visibility.Collapsed;
            pageOrientation = Microsoft.Phone.Controls.PageOrientation.Portrait;
        }

        public void Initialize(LoginSavedLoginsControl lslc) {
            //set data
            parentLoginCntrl = lslc;
            loginToEnter = lslc.loginSelected;
            userTxtBlk.Text = loginToEnter.UserNameToDisplay;
            passwordPassBx.Password = "";
            // Indexing [0] requires the lookup to return at least one type. Zero heights on rows 3
            // and 4 collapse the save-password section. The else branch sets them back to 1 and
            // 70, so the rows reappear if an earlier call collapsed them.
            if (loginToEnter.Type == App.LoginsVM.FindLoginTypeByName("GoPhone")[0]) {
                mainPasswordGrid.RowDefinitions[3].Height = new GridLength(0);
                mainPasswordGrid.RowDefinitions[4].Height = new GridLength(0);
                savePassSwitch.Visibility = Visibility.Collapsed;
                GoPhoneLegalGrid.Visibility = Visibility.Visible;
                txtGoPhoneLegalMessage.Visibility = Visibility.Visible;
            } else {
                mainPasswordGrid.RowDefinitions[3].Height = new GridLength(1);
                mainPasswordGrid.RowDefinitions[4].Height = new GridLength(70);
                savePassSwitch.Visibility = Visibility.Visible;
            }
        }

        public void LoginEnterUserControl_OrientationChanged(object sender, EventArgs e) {
            // The cast expects the phone's orientation-changed args; any other EventArgs makes it
            // throw.
            pageOrientation = ((Microsoft.Phone.Controls.OrientationChangedEventArgs)e).Orientation;
            if (pageOrientation == Microsoft.Phone.Controls.PageOrientation.LandscapeLeft ||
                pageOrientation == Microsoft.Phone.Controls.PageOrientation.LandscapeRight) {
                // In landscape the host's width and height are swapped into the layout, so the
                // host values are treated as portrait dimensions. Column 2 then takes the width
                // less 273 (for example 800 - 273 = 527); portrait fixes it at 280.
                LayoutRoot.Height = Application.Current.Host.Content.ActualWidth;
                LayoutRoot.Width = Application.Current.Host.Content.ActualHeight;
                mainPasswordGrid.ColumnDefinitions[2].SetValue(ColumnDefinition.WidthProperty,new GridLength(LayoutRoot.Width - 273 ));
            } else {
                LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
                LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight - ((App)Application.Current).hdrBarHeight.Value;
                mainPasswordGrid.ColumnDefinitions[2].SetValue(ColumnDefinition.WidthProperty, new GridLength(280));
            }
        }

        private void passwordPB_PasswordChanged(Object sender, RoutedEventArgs e) {
            // The enter button is enabled only while the box holds at least one character.
            if (passwordPassBx.Password.Length > 0) {
                enterPasswordBtn.IsEnabled = true;
            } else {
                enterPasswordBtn.IsEnabled = false;
            }
        }

        private void enterBtn_Click(Object sender, RoutedEventArgs e) {
            // IsChecked is nullable, so only an explicit true counts as saving the password.
            if (savePassSwitch.IsChecked == true) {
                parentLoginCntrl.ReceivePassword(passwordPassBx.Password, true);
            } else {
                parentLoginCntrl.ReceivePassword(passwordPassBx.Password, false);
            }
        }

        //show save password info alert box
        private void savePasswordInfo_Clicked(Object sender, RoutedEventArgs e) {
            savePassInfoAlertCntrl = new LoginAlertSavePasswordInfoControl();
            savePassInfoAlertCntrl.ParentEnterUserCntrl = this;
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowLoginAlert(savePassInfoAlertCntrl);
        }

        /// <summary>
        /// Called by the info alert when it is done; it relies on savePasswordInfo_Clicked having
        /// set the field.
        /// </summary>
        public void savePasswordInfoAlertDone() {
            ((App)Application.Current).theMainPage.mainWrapperControl.HideLoginAlert(savePassInfoAlertCntrl);
        }

        //show save password alert box
        private void savePassSwitch_Checked(Object sender, RoutedEventArgs e) {
            // A new alert is built on every check and overwrites the field, so
            // savePasswordAlertResponse hides the latest one.
            savePassAlertCntrl = new LoginAlertSavePasswordControl(pageOrientation);
            savePassAlertCntrl.ParentEnterUserCntrl = this;
            base.Focus();
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowLoginAlert(savePassAlertCntrl);
        }

        public void savePasswordAlertResponse(Boolean userDecision) {
            // Declining unchecks the switch, while accepting leaves it on. Unchecking does not
            // raise Checked, so no new alert opens.
            if (userDecision == false) {
                savePassSwitch.IsChecked = false;
                ((App)Application.Current).theMainPage.mainWrapperControl.HideLoginAlert(savePassAlertCntrl);
            } else {
                ((App)Application.Current).theMainPage.mainWrapperControl.HideLoginAlert(savePassAlertCntrl);
            }
        }

        private void savePassSwitch_KeyUp(Object sender, KeyEventArgs e) {
            // Enter on the switch only moves focus to the enter button; it does not submit.
            if (e.Key == Key.Enter) {
                enterPasswordBtn.Focus();
            }
        }

        private void DismissBtn_Click(Object sender, RoutedEventArgs e) {
            // Dismissing reports an empty password with saving off to the parent.
            parentLoginCntrl.ReceivePassword("", false);
        }

        private void forgotPassBtn_Click(Object sender, RoutedEventArgs e) {
            ((App)Application.Current).theMainPage.mainWrapperControl.ShowForgotUserPassword(0);
        }

        private void HyperlinkButtonGoPhone_Click(Object sender, RoutedEventArgs e) {
             // Opens a fixed absolute address in the phone's web browser task.
             Uri uriPrivacyPolicy = new Uri("http://www.ftc.gov/ixnotia", UriKind.Absolute);
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = uriPrivacyPolicy;
            webBrowserTask.Show();
        }

        #endregion

    }
}
