/*
 * Code-behind for the account page: each navigation to it sets IsReady on the shared account view
 * model. The Wi-Fi uploads toggle switches its label between the on and off strings, and only
 * unchecking it also shows a warning box.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Valraria.Resources.Localization;
using ixvono.Utils.Phone;
using ixvono.Counters;
using Valraria.Model.Analytics;

namespace Valraria.View.Account
{
    public partial class AccountView : PhoneApplicationPage
    {
        public AccountView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Set after the base call, and again on every navigation to the page, including
            // returning via Back.
            ViewModel.ViewModelLocator.AccountStatic.IsReady = true;
        }

        private void WifiUploads_Unchecked(object sender, RoutedEventArgs e)
        {
            WifiUploads.Content = AppResources.WIFI_OFF_STRING;
            MessageBox.Show(AppResources.ACCOUNT_WIFI_UPLOAD_WARNING);
        }

        private void WifiUploads_Checked(object sender, RoutedEventArgs e)
        {
            WifiUploads.Content = AppResources.WIFI_ON_STRING;
        }
    }
}
