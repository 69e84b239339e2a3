using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using System.Reflection;
using SelreNo.View;

namespace SelreNo
{
    public partial class AboutPage : PageCommon
    {
        public AboutPage()
        {
            InitializeComponent();
            version.Text = getAppVersionInfo();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Logs the about page being shown each time it is navigated to, including on return.
            App.m_syndication.submitRequestLog(170, -1, -1, "");
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            App.m_syndication.submitClickLog("1686", "", "");
        }

        public static string getAppVersionInfo()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] nameParts = asm.FullName.Split(',');
            // The '=' is turned into a space so the first piece reads " Version 1"; only its
            // trailing number survives the format.
            string[] versionParts = nameParts[1].Replace('=', ' ').Split('.');

            return string.Format("{0}.{1} ({2})", versionParts[0], versionParts[1], versionParts[3]);
        }

        private void OnFeedbackLinkClicked(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();

            emailComposeTask.To = "feedback@app.example";
            emailComposeTask.Body = "";
            emailComposeTask.Subject = "Feedback from SelreNo " + getAppVersionInfo() + " for Windows Phone";
            // The click log is sent after the compose screen is requested, so it is recorded even
            // though the app may be paused at that point.
            emailComposeTask.Show();
            App.m_syndication.submitClickLog("1674", "", "");
        }

        private void OnTermsClicked(object sender, RoutedEventArgs e)
        {
            App.m_syndication.submitClickLog("1670", "", "");
        }

        private void OnPrivacyClicked(object sender, RoutedEventArgs e)
        {
            App.m_syndication.submitClickLog("1671", "", "");
        }

        private void OnLegalClicked(object sender, RoutedEventArgs e)
        {
            App.m_syndication.submitClickLog("1672", "", "");
        }

        private void OnAttributionsClicked(object sender, RoutedEventArgs e)
        {
            App.m_syndication.submitClickLog("1673", "", "");
        }

        private void OnCopyRightClicked(object sender, RoutedEventArgs e)
        {
            App.m_syndication.submitClickLog("1685", "", "");
        }

        private void BrowserNavigate(string strUri)
        {
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = strUri;
            webBrowserTask.Show();
        }
    }
}
