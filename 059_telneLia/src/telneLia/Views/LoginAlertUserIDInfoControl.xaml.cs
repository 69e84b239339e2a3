/*
 * Full-screen alert for new users about access IDs; both buttons return control to the parent
 * login control via userIDInfoAlertDone, and one first opens a registration page in the phone
 * browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Tasks;


namespace telneLia.Views
{
    public partial class LoginAlertUserIDInfoControl : UserControl
    {
        /// <summary>
        /// The creator must set this before either button is clicked, because both handlers call it
        /// directly.
        /// </summary>
        public LoginNewUserControl parentCntrl;

        #region loading a custom warning alert for login for new user taking IDs and a link to get access id

        public LoginAlertUserIDInfoControl()
        {
            InitializeComponent();
            LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
            // Subtracting the system tray height keeps the overlay within the visible content
            // area.
            LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;
            TopBarGrid.Width = Application.Current.Host.Content.ActualWidth;
        }

        private void DismissBtn_Click(object sender, RoutedEventArgs e)
        {
            parentCntrl.userIDInfoAlertDone();
        }

        private void getAccessIDBtn_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask loginPage = new WebBrowserTask();
            loginPage.Uri = new System.Uri("https://www.carrier.example/olam/slidRegistrationAction.olamexecute", UriKind.Absolute);
            loginPage.Show(); 
            // Runs right after Show, so the alert is dismissed as the browser opens.
            parentCntrl.userIDInfoAlertDone();
        } 
        #endregion
    }
}
