/*
 * Page code-behind that loads its markup-defined content and, on every navigation to it, reports a
 * view to the analytics tracker.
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
    public partial class AddFriendsOptionsPage : PageBasedView
    {
        public AddFriendsOptionsPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The view is reported under the name "Add friend page" through the app-wide tracking
            // id, before the base navigation handling runs.
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Add friend page");
            base.OnNavigatedTo(e);
        }
    }
}
