/*
 * Drives the main regulatory information page. When the page is reached through a deep link,
 * OnNavigatedTo checks the decoded navigation URI and sends the root frame on to the matching
 * survey, notification, note, privacy, color or named page, or shows a reset confirmation.
 * Otherwise it loads the view model's data and chooses which panels to show. The globalLaunch flag
 * is set from the launch query value in OnNavigatedTo and cleared in OnNavigatedFrom, which also
 * drops back entries when leaving for a purgeBackStack privacy URI or a survey page. Tap, click
 * and pointer handlers open detail pages or recolor the policies link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Net;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Windows.Resources;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using Regulatory.Resources;
using System.Windows.Media;
using Nokia.Analytics;
using Microsoft.Phone.Tasks;

namespace Regulatory
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// True only while the page was opened with launch=outside; it switches OnNavigatedTo to
        /// the compact layout when DPP or SAR data exist, and OnNavigatedFrom resets it.
        /// </summary>
        bool globalLaunch = false;
        Dictionary<string, String> appParams = new Dictionary<string, string>();
        Dictionary<string, String> sessionParams = new Dictionary<string, string>();

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // Set the data context to the view model
            DataContext = App.ViewModel;

            // Only a device reporting a physical resolution of exactly 1080 by 1920 gets the
            // smaller layout; if the property is missing, TryGetValue returns false and the XAML
            // sizes stay as they are.
            object resolution;

            //ADAPT TO 1080P @ 360PPI
            if ((DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out resolution))
                && ((Size)resolution).Equals(new Size(1080, 1920)))
            {
                // Each text block and the info rectangle are multiplied by 0.8, so a 20-point font
                // becomes 16; this runs once per page instance, in the constructor.
                ReleaseInfoHeader.FontSize = ReleaseInfoHeader.FontSize * .8;
                ReleaseInfoText.FontSize = ReleaseInfoText.FontSize * .8;
                PoliciesAndAgreements.FontSize = PoliciesAndAgreements.FontSize * .8;
                EnhancementsInfoText.FontSize = EnhancementsInfoText.FontSize * .8;
                CountryOfOrigin.FontSize = CountryOfOrigin.FontSize * .8;
                SARTextICNIRP.FontSize = SARTextICNIRP.FontSize * .8;
                MaxSARICNIRP.FontSize = MaxSARICNIRP.FontSize * .8;
                SARTextIndia.FontSize = SARTextIndia.FontSize * .8;
                MaxSARIndia.FontSize = MaxSARIndia.FontSize * .8;
                InfoRectangle.Width = InfoRectangle.Width * .8;
                InfoRectangle.Height = InfoRectangle.Height * .8;
                
            }            
        }

        private void ReleaseInfo_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Opens the update information page on this app's own navigation stack.
            NavigationService.Navigate(new Uri("/UpdateInfo.xaml", UriKind.RelativeOrAbsolute));
        }

        private void PoliciesAndAgreements_MouseEnter(object sender, MouseEventArgs e)
        {
            // The theme accent color marks the link while the pointer is over it; MouseLeave below
            // restores the theme foreground color.
            Color accent = (Color)Application.Current.Resources["PhoneAccentColor"];
            PoliciesAndAgreements.Foreground = new SolidColorBrush(accent);
        }

        private void PoliciesAndAgreements_MouseLeave(object sender, MouseEventArgs e)
        {
            Color foreground = (Color)Application.Current.Resources["PhoneForegroundColor"];
            PoliciesAndAgreements.Foreground = new SolidColorBrush(foreground);
        }

        private void PoliciesAndAgreements_Click(object sender, RoutedEventArgs args)
        {
            NavigationService.Navigate(new Uri("/privacy.xaml", UriKind.RelativeOrAbsolute));
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // In OnNavigatedFrom the URI is the destination, decoded first so the substring checks
            // match text that arrived percent-encoded.
            string url = HttpUtility.UrlDecode(e.Uri.ToString());

            // remove back stack from source ONLY when:
            //      a) relaunch with old parameter to open regulatory with different page. Case: Analytics load
            //      b) relaunch with new parameter called nokiafeedback. Indicates analytics to be opened / reopened. Or Android calling old deeplink.

            if (url.Contains("purgeBackStack"))
            {
                //For metrics, preserve back page BUT we do not show it
                PurgeBackEntries();
            }
            else if (url.Contains("/NPSSurvey;component/NetPromoterScore.xaml"))
            {
                // Leaving for either survey page goes through PurgeBackEntries just like the
                // purgeBackStack case.
                PurgeBackEntries();
            }
            else if (url.Contains("/NPSSurvey;component/NotificationPage.xaml"))
            {
                PurgeBackEntries();
            }

            // Cleared on every departure, so the compact layout stays off until OnNavigatedTo
            // reads launch=outside again.
            globalLaunch = false;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Records this page as the current screen in App's shared state.
            App.CurrentScreen = "MainPage";

            // The branches below test the decoded URI by substring, in order, so the first
            // matching deep link wins; the ordinary page setup in the final else runs only when
            // none match and action is not reset.
            string url = HttpUtility.UrlDecode(e.Uri.ToString());

            if (url.Contains("encodedLaunchUri=nokiafeedback://app/?"))
            {
                // Every deep-link branch makes LayoutRoot visible before handing navigation to the
                // root frame.
                LayoutRoot.Visibility = Visibility.Visible;
                // Everything after the last '?' becomes the survey query; a decoded URI ending in
                // app/?id=5&x=1 forwards id=5&x=1, and any earlier '?' segments are dropped.
                var value = url.Split(new char[] { '?' });
                url = value[value.Length - 1];
                App.RootFrame.Navigate(new Uri("/NPSSurvey;component/NetPromoterScore.xaml?" + url, UriKind.Relative));
            }
            else if (url.Contains("encodedLaunchUri=nokiafeedback://consent"))
            {
                LayoutRoot.Visibility = Visibility.Visible;
                // The consent link carries no query of its own, so a fixed launchNACConsent=true
                // flag is sent instead.
                App.RootFrame.Navigate(new Uri("/NPSSurvey;component/NetPromoterScore.xaml?launchNACConsent=true", UriKind.Relative));
            }
            else if (url.Contains("encodedLaunchUri=nokiafeedback://device/?"))
            {
                LayoutRoot.Visibility = Visibility.Visible;
                // Same last-'?' extraction as the app link, but the result goes to the
                // notification page.
                var value = url.Split(new char[] { '?' });
                url = value[value.Length - 1];
                App.RootFrame.Navigate(new Uri("/NPSSurvey;component/NotificationPage.xaml?" + url, UriKind.Relative));
            }
            //ADAPT Reboot Deeplink
            else if (url.Contains("encodedLaunchUri=nokiacommonui://reboot/?v=1.0"))
            {   
                LayoutRoot.Visibility = Visibility.Visible;
                // The Reboot query key selects the reboot note on the shared NotePage.
                App.RootFrame.Navigate(new Uri("/FUELib;component/Pages/NotePage.xaml?Reboot", UriKind.Relative));
            }
            else if (url.Contains("encodedLaunchUri=nokiacommonui://policies"))
            {
                LayoutRoot.Visibility = Visibility.Visible;

                // With a query, the tail after the last '?' is appended after the marker, so a
                // tail of tab=terms gives privacy.xaml?purgeBackStack&tab=terms; OnNavigatedFrom
                // looks for that marker in the destination.
                if (url.Contains("?"))
                {
                    //If we have a query we want to navigate to the privacy page and preserve the query info
                    var value = url.Split(new char[] { '?' });
                    var substring = value[value.Length - 1]; //query string may have more than one =
                    url = string.Format("/Regulatory;component/privacy.xaml?purgeBackStack&{0}", substring);                    
                }
                else
                {
                    url = string.Format("/Regulatory;component/privacy.xaml?purgeBackStack");
                }

                App.RootFrame.Navigate(new Uri(url, UriKind.Relative));
            }
            else if (url.Contains("encodedLaunchUri=nokiacommonui://colorvariant")) //color change
            {
                LayoutRoot.Visibility = Visibility.Visible;
                App.RootFrame.Navigate(new Uri("/Regulatory;component/ColorVariantPage.xaml", UriKind.Relative));
            }
            else if (url.Contains("encodedLaunchUri=regui:ShowPage?Des="))
            {
                LayoutRoot.Visibility = Visibility.Visible;
                // Splitting on "Des=" and taking the last piece uses whatever follows the final
                // Des= as the relative target, so a link ending Des=/UpdateInfo.xaml navigates
                // there.
                var value = url.Split(new String[] { "Des=" }, StringSplitOptions.None);
                Boolean b = App.RootFrame.Navigate(new Uri(value.Last(), UriKind.Relative));

            }
            //ADAPT special reset
            else if (NavigationContext.QueryString.ContainsKey("action") && NavigationContext.QueryString["action"].Equals("reset"))
            {
                try
                {
                    LayoutRoot.Visibility = Visibility.Visible;
                    // The confirmation appears only when no deep-link branch matched and the query
                    // has action=reset.
                    CustomMessageBox messageBox = new CustomMessageBox()
                    {
                        Caption = "special phone reset",
                        Message = "This is a special phone reset, that will reset phone to default factory settings while preserving maps data, retail mode content and customization data. User generated data will be deleted.",
                        LeftButtonContent = "reset",
                        RightButtonContent = "cancel"
                    };
                    messageBox.Dismissed += ((s1, e1) =>
                    {
                        // The left button runs the special reset through NrsRuntime; any other
                        // result, including dismissal without a choice, ends the app.
                        switch (e1.Result)
                        {
                            case CustomMessageBoxResult.LeftButton:
                                NrsRuntime.CNrsRuntime nrsRuntime = new NrsRuntime.CNrsRuntime();
                                nrsRuntime.SpecialPhoneReset(); // perform special phone reset
                                break;

                            default:
                                Application.Current.Terminate();
                                break;
                        }
                    });
                    messageBox.Show();
                }
                catch (Exception ex) { }
            }
            else
            {
                // Query keys come from NavigationContext; globalLaunch is true only for
                // launch=outside exactly, and a missing key leaves launch empty and the flag
                // false.
                string launch = string.Empty;

                //Check if this is a global launch; Need this to set the correct URI when launching web links from the privacy page.
                try
                {
                    //Check if I have a query
                    if (NavigationContext.QueryString.ContainsKey("launch"))
                        launch = NavigationContext.QueryString["launch"];

                    globalLaunch = launch.Equals("outside");
                }
                catch
                {
                    launch = string.Empty;
                    globalLaunch = false;
                }
                
                // These loads run before the availability flags are read for the visibility
                // choices below.
                App.ViewModel.LoadOBAList();
                App.ViewModel.LoadIdList();
                App.ViewModel.LoadCountryOfOriginInfo();
                App.ViewModel.LoadDPPImage();
                App.ViewModel.LoadSARInfo();

                // A global launch with DPP or SAR data shows only those sections, so SAR data
                // without a DPP image shows just SARPanel; with neither, it falls back to the
                // normal text panels and hides both.
                if(globalLaunch)
                {
                    if (App.ViewModel.DPPImage_Available || App.ViewModel.SAR_Available)
                    {
                        TitlePanel.Visibility = Visibility.Collapsed;
                        PrivacyLinkPanel.Visibility = Visibility.Collapsed;
                        EnhancementsInfoPanel.Visibility = Visibility.Collapsed;
                        MoreInfoPanel.Visibility = Visibility.Collapsed;
                        DPPImage.Visibility = App.ViewModel.DPPImage_Available ? Visibility.Visible : Visibility.Collapsed;
                        SARPanel.Visibility = App.ViewModel.SAR_Available ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                    {
                        TitlePanel.Visibility = Visibility.Visible;
                        PrivacyLinkPanel.Visibility = Visibility.Visible;
                        EnhancementsInfoPanel.Visibility = Visibility.Visible;
                        MoreInfoPanel.Visibility = Visibility.Visible;
                        DPPImage.Visibility = Visibility.Collapsed;
                        SARPanel.Visibility = Visibility.Collapsed;
                    }
                }
                else
                { 
                    // A normal launch always shows the text panels and adds the DPP and SAR
                    // sections when they are available.
                    TitlePanel.Visibility = Visibility.Visible;
                    PrivacyLinkPanel.Visibility = Visibility.Visible;
                    EnhancementsInfoPanel.Visibility = Visibility.Visible;
                    MoreInfoPanel.Visibility = Visibility.Visible;
                    DPPImage.Visibility = App.ViewModel.DPPImage_Available ? Visibility.Visible : Visibility.Collapsed;
                    SARPanel.Visibility = App.ViewModel.SAR_Available ? Visibility.Visible : Visibility.Collapsed;
                }
            
                
                //ALWAYS Clear back stack for any other case
                while (this.NavigationService.CanGoBack)
                    this.NavigationService.RemoveBackEntry();
            }
        }


        /// <summary>
        /// Calls RemoveBackEntry while the loop index is below BackStack.Count(), which is read
        /// again on every pass as entries are removed.
        /// </summary>
        private void PurgeBackEntries()
        {
            for (int i = 0; i < this.NavigationService.BackStack.Count(); i++)
            {
                this.NavigationService.RemoveBackEntry();
            }
        }

        private void TestOBAsButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens TestPage within this app.
            NavigationService.Navigate(new Uri("/TestPage.xaml", UriKind.Relative));
        }

    }
}
