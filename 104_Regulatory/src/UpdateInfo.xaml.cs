/*
 * Opens an external update web page on arrival. Back navigation from that page is passed on to the
 * previous page, or the app closes when there is nowhere to go back to.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using Microsoft.Phone.Tasks;

namespace Regulatory
{
    public partial class UpdateInfo : PhoneApplicationPage
    {
        public UpdateInfo()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Without this check, returning from the browser would open the update page again in a
            // loop.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
                else
                {
                    // Terminating covers the case where this page is the first in the back stack.
                    Application.Current.Terminate();
                }
                return;
            }

            // The update page opens on every arrival at this page other than a return from the browser.
            new WebBrowserTask { Uri = new Uri("http://www.vendor.example/lumia-update", UriKind.Absolute) }.Show();
        }
    }
}
