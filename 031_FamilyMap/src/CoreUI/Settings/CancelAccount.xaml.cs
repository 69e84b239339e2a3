/*
 * Shows the cancel-account text, an HTML string loaded from resources, in a WebBrowser that stays
 * hidden until the load completes. A successful load hides the spinner, reveals the browser and
 * records a tracking event. A failed navigation shows the error text instead. The Done button
 * returns to the previous page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using FamilyMap.Resources;
using CouldFMLib;
using CoreUI;
using ObjCClient;
using FamilyMap.Phone;
using RenraVel;

namespace FamilyMap.UI
{
    public partial class CancelAccount : PhoneApplicationPage
    {
        public CancelAccount()
        {
            InitializeComponent();
            this.web_browser.LoadCompleted += this.WebViewLoaded;
            this.web_browser.NavigationFailed += this.NavigationFailed;
            // Kept collapsed until LoadCompleted, so no half-loaded content is shown.
            this.web_browser.Visibility = System.Windows.Visibility.Collapsed;
            string text = R.GetResourceString("CancelAccountText");
            this.web_browser.NavigateToString(text);
        }

        private void WebViewLoaded(object sender, NavigationEventArgs e)
        {
            this.progress_bar.IsIndeterminate = false;
            this.grid_erro_spiner.Visibility = System.Windows.Visibility.Collapsed;
            this.web_browser.Visibility = System.Windows.Visibility.Visible;
            RenraVelEngine.Instance.Track(RenraVel.ATTFM_WP8_GAEvents.Family_Tracker.ToString(),"",RenraVel.ATTFM_WP8_GAEvents.CancelAccount.ToString());
        }

        private void NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            this.txt_error.Visibility = System.Windows.Visibility.Visible;
            // The browser stays collapsed on failure, and only the error text is shown.
            this.progress_bar.IsIndeterminate = false;
        }

        private void ApplicationBarIconButtonDone_Click(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

    }
}
