/*
 * Builds the About page. The constructor fills two hyperlink targets from resource strings and
 * then appends the app version to the version label. Each of these steps has its own try/catch, so
 * a failure is only logged and the later steps still run. The back key and the first button both
 * lead to MainMenu. Two other buttons open the terms page and LearnMore, and LearnMore is given
 * initiated=FromAbout in its query string.
 */
namespace TALLERIA.Sources.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    using IXNOTIAAppResources;
    using com.tortatra.basis;    

    public partial class About : PhoneApplicationPage
    {
        /** The Constant TAG. */
        private const string TAG = "About - ";
        /// <summary>
        /// Public query value that is passed as initiated= whenever this page opens LearnMore.
        /// </summary>
        public const string INITIATED_ABOUT = "FromAbout";
        private App _myApp = (App)(Application.Current);
        private IPhonebackupClient _client;
        public About()
        {
            // The client must be read before SetVersion runs, because SetVersion hands it to
            // IxnotiaVersion.
            _client = _myApp.Client;
            // InitializeComponent must run before the three setters, since they write to named
            // XAML elements such as About_URL and About_Version.
            InitializeComponent();
            SetAboutUrl();
            SetAboutPrivacyUrl();
            SetVersion();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The default back navigation is cancelled and a forward navigation to MainMenu is
            // queued instead, so back from this page returns to MainMenu rather than popping the
            // journal.
            e.Cancel = true;
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml", UriKind.Relative));
            });

        }

        private void FirstReUseButtonYes_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/MainMenu.xaml", UriKind.Relative));
            });
        }

        private void SetAboutUrl()
        {
            try
            {
               // With UriKind.Absolute, the Uri constructor throws on a relative or malformed
               // resource string. The catch then logs the error and leaves the link target as it
               // was.
               About_URL.NavigateUri = new Uri(TextResources.About_AAB_URI, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                Log.e(TAG + "SetAboutUrl : " + ex.Message);
            }
        }

        private void SetAboutPrivacyUrl()
        {
            try
            {
                AboutPrivacy_URL.NavigateUri = new Uri(TextResources.About_Privacy_URI, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                Log.e(TAG + "SetAboutPrivacyUrl : " + ex.Message);
            }
        }

        private void SetVersion()
        {
            try
            {
                IxnotiaVersion ixnotiaVersion = new IxnotiaVersion(_client, _myApp);
                // This appends rather than replaces: the label text from XAML is kept, and a space
                // plus the returned version string is added after it.
                About_Version.Text = About_Version.Text + " " + ixnotiaVersion.getStringIxnotiaVersion();
            }
            catch (Exception ex)
            {
                Log.e(TAG + "SetVersion : " + ex.Message);
            }
        }

        private void About_TnC_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/AboutTnCPage.xaml", UriKind.Relative));
            });
        }

        private void About_LeanMore_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigationService.Navigate(new Uri("/Sources/Pages/LearnMore.xaml?initiated=" + INITIATED_ABOUT, UriKind.Relative));
            });
        }

    }
}
