/*
 * Hides the application bar of the frame's current page while this page is shown, and restores its
 * earlier visibility on leaving. Loaded stores that state in fields that OnNavigatedFrom reads
 * back, so it relies on Loaded having run first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using dorledex.CustomControls;

namespace NextGenTV
{
    public partial class Alerts : PhoneApplicationPage
    {

        private bool appBarVisibility;
        PhoneApplicationFrame frame;
        PhoneApplicationPage page;

        public Alerts()
        {
            InitializeComponent();

        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            frame = Application.Current.RootVisual as PhoneApplicationFrame;
            page = frame.Content as PhoneApplicationPage;
            // Saved before hiding, so the earlier state is what gets restored, visible or not.
            appBarVisibility = page.ApplicationBar.IsVisible;
            page.ApplicationBar.IsVisible = false;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            page.ApplicationBar.IsVisible = appBarVisibility;
        }
    }
}
