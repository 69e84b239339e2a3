/*
 * Shows the upgrade prompt in one of two forms and handles its buttons. DisplayBlock reads
 * App.upgradeMessageType to set the title, message and which of the remind and website buttons is
 * visible, so it has to run before the prompt is shown. Upgrade and Website open a browser. Remind
 * stores a reminder time in the first application-info item and, like Dismiss, hides the control
 * through the main page's wrapper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

using telneLia.Views;
using telneLia.Common_Classes;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;
using lanmeVo;
using Microsoft.Phone.Tasks;
using telneLia.Model;
using System.IO.IsolatedStorage;
using telneLia.ViewModel;
using telneLia.Resources;


namespace telneLia.Views
{
    public partial class SoftHardBlockControl : UserControl
    {
        public SoftHardBlockControl()
        {
            InitializeComponent();

            LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
            // The height leaves room for the system tray, using App.systemTrayHeight.
            LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;
        }

        public void DisplayBlock()
        {
            lanmeVoDebug.WriteLine("SoftHardBlockControl -> DisplayBlock : " + ((App)Application.Current).upgradeMessageType);
            ((App)Application.Current).lorvoTix.WtOnScreenView("/virtual/updateApp", "updateApp", "Mbl-lanmeVo Update App Pg");
            lanmeVoDebug.WriteLine("SoftHardBlockControl -> DisplayBlock : Cysarex Upgrade page shown");

            // Only SOFT_BLOCK gives the optional form with a remind button. Any other message type
            // gets the required form, with the remind button hidden and the website button shown.
            if (((App)Application.Current).upgradeMessageType == App.UpgrageMessageType.SOFT_BLOCK)
            {
                titleTxtBlk.Text = AppResources.Upgrade_Available;
                messageTxtBlk.Text = AppResources.Upgrade_Available_Msg;
                RemindBtn.Visibility = Visibility.Visible;
                WebsiteBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                titleTxtBlk.Text = AppResources.Upgrade_Required;
                messageTxtBlk.Text = AppResources.Upgrade_Required_Msg;
                RemindBtn.Visibility = Visibility.Collapsed;
                WebsiteBtn.Visibility = Visibility.Visible;
            }
        }

        private void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/updateApp", "updateApp", "Mbl-lanmeVo Update App Pg", "/virtual/updateApp", "Mbl-lanmeVo_Mbl-lanmeVoUpdateApp_Body", "Upgrade");
            lanmeVoDebug.WriteLine("SoftHardBlockControl -> UpgradeBtn_Click : Cysarex Upgrade button clicked");
            // The store page is opened as a plain absolute URL in the browser through
            // WebBrowserTask.
            Uri marketplaceDetailTask = new Uri("http://www.windowsphone.com/en-us/store/app/myat-t/4cc12d74-5ebc-df11-9eae-00237de2db9e", UriKind.Absolute);
            WebBrowserTask wb = new WebBrowserTask();
            wb.Uri = marketplaceDetailTask;
            wb.Show();
        }

        private void RemindBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).lorvoTix.WtOnButtonClick("/virtual/updateApp", "updateApp", "Mbl-lanmeVo Update App Pg", "/virtual/updateApp", "Mbl-lanmeVo_Mbl-lanmeVoUpdateApp_Body", "Remind Me Later");
            lanmeVoDebug.WriteLine("SoftHardBlockControl -> UpgradeBtn_Click : Cysarex Remind button clicked");
            DateTime now = DateTime.Now;
            lanmeVoDebug.WriteLine("SoftHardBlockControl -> RemindBtn_Click : now " + now);
            // The reminder is the local time now plus 15 days, keeping the same time of day.
            now = now.AddDays(15);
            lanmeVoDebug.WriteLine("SoftHardBlockControl -> RemindBtn_Click : now + 15 days " + now);

            // Uses the first entry of AllAPIItems, so at least one application-info item must
            // exist. The changed item is then passed to UpdateAPII.
            ApplicationInfoItem newAPItem = App.AppInfoVM.AllAPIItems[0];
            newAPItem.SoftBlockReminder = now;

            App.AppInfoVM.UpdateAPII(newAPItem);

            ((App)Application.Current).theMainPage.mainWrapperControl.HideSoftHard();
        }

        private void WebSiteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The link is built from the current DSS_PREFIX, so it changes with the configured web
            // service prefix.
            string url = webServiceURL.DSS_PREFIX + "/lanmevo";
            lanmeVoDebug.WriteLine("SoftHardBlockControl -> WebSiteBtn_Click : url " + url);
            Uri marketplaceDetailTask = new Uri(url, UriKind.Absolute);
            WebBrowserTask wb = new WebBrowserTask();
            wb.Uri = marketplaceDetailTask;
            wb.Show();            
        }

        /// <summary>
        /// Hides the prompt without recording a reminder, unlike RemindBtn_Click.
        /// </summary>
        private void DismissBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.HideSoftHard();
        }
    }
}
