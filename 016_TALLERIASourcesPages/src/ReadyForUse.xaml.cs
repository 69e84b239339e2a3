using IXNOTIAAppResources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace TALLERIA.Sources.Pages
{
    public partial class ReadyForUse : PhoneApplicationPage
    {

        public ReadyForUse()
        {
            //Set the ready for use URI
            InitializeComponent();
            SetReadyForUseUri();
        }

        /// <summary>
        /// set the readfy for use url
        /// </summary>
        public void SetReadyForUseUri()
        {
            // No UriKind is given, so the resource must parse as an absolute URI or construction
            // fails.
            ReadyForUseURI.NavigateUri = new Uri(TextResources.Ready4Use_URI);
        }

        #region Event handler
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            GoToMainPage();
        }

        /// <summary>
        /// Goes to the main page on pressing back key when there is a previous page.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // With no previous page the default Back behaviour proceeds and leaves the app;
            // otherwise a fresh main menu is opened, and the default back navigation is
            // cancelled.
            if (NavigationService.CanGoBack)
            {
                e.Cancel = true;
                GoToMainPage();
            }
        }

        #endregion

        /// <summary>
        /// Navigate to the main menu
        /// </summary>
        private void GoToMainPage()
        {
            Dispatcher.BeginInvoke(() => { NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml", UriKind.Relative)); });
        }

    }
}
