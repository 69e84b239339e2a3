/*
 * Page code-behind that loads its markup-defined content when constructed and reports an analytics
 * view each time the page is navigated to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Telnezo.Pages
{
    public partial class AboutPage : PageBasedView
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The view is sent before the base handler runs, tagged with the app-wide tracking id
            // and the name "About page".
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("About page");
            base.OnNavigatedTo(e);
        }
    }
}
