/*
 * Shows the license agreement in a web view whose HTML comes from a file packaged with the app,
 * sized from the host screen minus the system tray and resized by the page's orientation events.
 * GoToSite picks the dismiss button label and loads the agreement. The dismiss click records
 * acceptance once on the first application info item, then asks the main wrapper control to hide
 * this control.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Microsoft.Phone.Controls;

using lanmeVo.Services;
using lanmeVo.Services.Responses;
using telneLia.Resources;
using telneLia.Model;
using Newtonsoft.Json;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;

namespace telneLia.Views
{
    public partial class EndUserLicenseAgreementControl : UserControl
    {
        public EndUserLicenseAgreementControl()
        {
            this.InitializeComponent();

            DismissBtn.SetBinding(ContentControl.ContentProperty, new Binding(AppResources.Accept_Button));

            // Host size is read in portrait terms here; the landscape branch of the orientation
            // handler swaps the two values.
            this.LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
            this.LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;

            // The web view leaves 230 units below it for the rest of the layout; with an 800-high
            // host and tray height T it gets 570 minus T.
            this.MainWebView.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight - 230;
        }

        public void GoToSite(int goToSite)
        {
            // Mode 0 labels the button Accept and any other value labels it Done; the click
            // handler does the same work for both labels.
            if(goToSite == 0){
                DismissBtn.Content = AppResources.Accept_Button;
            } else{
                DismissBtn.Content = AppResources.Done_Button;
            }

            // The HTML must be packaged as a resource at this relative path; the whole file is
            // read into one string and passed to NavigateToString.
            StreamResourceInfo sr = Application.GetResourceStream(new Uri("EULA_noniPhone.html", UriKind.Relative));
            StreamReader streamReader = new StreamReader(sr.Stream);
            string content = streamReader.ReadToEnd();
            MainWebView.NavigateToString(content);
        }

        public void EndUserLicenseAgreementControl_OrientationChanged(object sender, EventArgs e)
        {
            PageOrientation orientation = ((OrientationChangedEventArgs)e).Orientation;

            // Both landscape directions size the control the same way, swapping host width and
            // height so it fills the rotated screen; a 480 by 800 host gives a height of 480 and a
            // width of 800 minus the tray.
            if (orientation == PageOrientation.LandscapeLeft || orientation == PageOrientation.LandscapeRight)
            {
                this.LayoutRoot.Height = Application.Current.Host.Content.ActualWidth;
                this.LayoutRoot.Width = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;

                this.MainWebView.Height = Application.Current.Host.Content.ActualWidth;

                this.DismissBtn.Width = 700d;

                if ( orientation == PageOrientation.LandscapeRight)
                {
                    this.LayoutRoot.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("/Assets/Images/landscape-eula-reg.png", UriKind.Relative)), Stretch = Stretch.UniformToFill }; ;
                }
                else
                {
                    this.LayoutRoot.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("/Assets/Images/landscape-eula-reg.png", UriKind.Relative)), Stretch = Stretch.UniformToFill }; ;
                }
            }
            else
            {
                this.LayoutRoot.Width = Application.Current.Host.Content.ActualWidth;
                this.LayoutRoot.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight;

                // Portrait leaves room for the header bar plus 100 more units under the web view,
                // a different margin from the 230 used by the constructor.
                this.MainWebView.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight - App.headerBarHeight - 100;

                this.DismissBtn.Width = 450;

                this.LayoutRoot.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("/Assets/Images/EULA-REG.png", UriKind.Relative)), Stretch = Stretch.UniformToFill }; ;
            }
        }

        private void MainWebView_Navigated(object sender, NavigationEventArgs e)
        {

        }

        private void MainWebView_Navigating(object sender, NavigatingEventArgs e)
        {

        }

        private void MainWebView_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {

        }

        private void MainWebView_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void MainWebView_LoadCompleted(object sender, NavigationEventArgs e)
        {

        }

        private void MainWebView_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void MainWebView_LayoutUpdated(object sender, EventArgs e)
        {

        }

        // Hide EULA after accepted.
        private void DismissBtn_Click(object sender, RoutedEventArgs e)
        {

            // Acceptance is stored only while EulaShown is still false on the first application
            // info item, so repeated taps neither update it nor report the event again;
            // AllAPIItems must hold at least one item. Hiding happens in every case.
            if (!App.AppInfoVM.AllAPIItems[0].EulaShown)
            {
                ApplicationInfoItem apiiTemp = App.AppInfoVM.AllAPIItems[0];
                apiiTemp.EulaShown = true;
                App.AppInfoVM.UpdateAPII(apiiTemp);
                ((App)Application.Current).lorvoTix.WtOnCustomEvent("/virtual/eula", "nativeEULA", "Mbl-lanmeVo Accept Terms Download Pg", "/virtual/eula", "Mbl-lanmeVo_AcceptTerms_Download_SUB", null, null, "");
            }

            ((App)Application.Current).theMainPage.mainWrapperControl.HideEULA();
        }
    }
}
