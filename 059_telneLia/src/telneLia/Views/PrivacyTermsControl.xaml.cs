/*
 * Shows one of two fixed web pages in a web view sized to the phone's orientation, with a dismiss
 * button that asks the main page's wrapper control to hide it. The constructor and the orientation
 * handler both go through CheckOrientation, which sizes the top bar and web view from the host
 * content size. GoToSite picks a URL by index and navigates to it. After each navigation,
 * MainWebView_Navigated calls setCookie, which builds a document.cookie script, runs it inside the
 * page through eval, and logs the cookies the browser reports.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Text;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using lanmeVo;
 
namespace telneLia.Views
{
    public partial class PrivacyTermsControl : UserControl
    {
        /// <summary>
        /// Set to true at the start of every setCookie call, before the script runs, so it stays
        /// true even when the script fails.
        /// </summary>
        public bool cookieLoaded;
        public string URLParams;
        public PrivacyTermsControl(PageOrientation orientation)
        {
            InitializeComponent();
            
            CheckOrientation(orientation);
        }

        public void PrivacyTermsControl_OrientationChanged(object sender, EventArgs e)
        {
            // The cast assumes the event carries OrientationChangedEventArgs; any other argument
            // type throws InvalidCastException.
            PageOrientation orientation = ((OrientationChangedEventArgs)e).Orientation;
            
            CheckOrientation(orientation);
        }


        private void CheckOrientation(PageOrientation orientation)
        {
            // Landscape swaps the host content's dimensions. With 480x800 content, landscape gives
            // a width of 800-72=728 and a height of 480. Portrait gives a width of 480 and a
            // height of 800 minus systemTrayHeight minus 72.
            if (orientation == PageOrientation.LandscapeLeft || orientation == PageOrientation.LandscapeRight)
            {
                TopBarGrid.Width = (Application.Current.Host.Content.ActualHeight) - 72;
                MainWebView.Width = (Application.Current.Host.Content.ActualHeight) - 72;
                MainWebView.Height = (Application.Current.Host.Content.ActualWidth);
            }
            else
            {
                TopBarGrid.Width = (Application.Current.Host.Content.ActualWidth);
                MainWebView.Width = (Application.Current.Host.Content.ActualWidth);
                MainWebView.Height = (Application.Current.Host.Content.ActualHeight) - App.systemTrayHeight - 72;
            }
        }        

        public void GoToSite(int goToSite)
        {
            String myUrl = "";

            // Any index other than 0 or 1 leaves myUrl empty, and the absolute Uri constructor
            // then throws UriFormatException.
            if (goToSite == 0)
            {
                myUrl = "https://www.carrier.example/gen-mobile/privacy-policy?pid=2506";
            }
            else if (goToSite == 1)
            {
                myUrl = "https://www.carrier.example/gen-mobile/general?pid=11561"; 
            }

            lanmeVoDebug.WriteLine("PrivacyTermsControl -> GoToSite : site " + myUrl);

            MainWebView.Navigate(new Uri(myUrl, UriKind.Absolute));
        }

        private void setCookie(String name, String value, String path = "", String domain = "", Boolean isSecure = false, String expires = "")
        {
            cookieLoaded = true;

            StringBuilder cookieStr = new StringBuilder();
            // The name and value go unescaped into a quoted script literal; only the page's
            // escape() encodes the value. For ("accessDomain","native","/") the final script is
            // document.cookie = "accessDomain=" + escape("native") + ";path=/;version=0";
            cookieStr.AppendFormat("document.cookie = \"{0}=\" + escape(\"{1}\") + \"", name, value);
            if (!string.IsNullOrEmpty(expires))
            {
                cookieStr.AppendFormat(";expires={0}", expires);
            }
            if (!string.IsNullOrEmpty(path))
            {
                cookieStr.AppendFormat(";path={0}", path);
            }
            cookieStr.AppendFormat(";version=0\";", domain);

            lanmeVoDebug.WriteLine("PrivacyTermsControl -> setCookie : cookieStr = " + cookieStr);

            // Every exception from the script call or the cookie read is swallowed, so a failed
            // write shows only as missing log lines.
            try
            {
                // eval runs the built string in the currently loaded page, so the cookie is set
                // for whichever page just arrived.
                object results = MainWebView.InvokeScript("eval", new string[] { cookieStr.ToString() });
                lanmeVoDebug.WriteLine("PrivacyTermsControl -> setCookie : results = " + results);
                // Reads back the browser's cookies for logging only; nothing here depends on the
                // count.
                CookieCollection cookieCollection = MainWebView.GetCookies();
                lanmeVoDebug.WriteLine("PrivacyTermsControl -> setCookie : cookie count = " + cookieCollection.Count);
                foreach (Cookie cookie in cookieCollection)
                {
                    lanmeVoDebug.WriteLine("PrivacyTermsControl -> setCookie : cookie found = " + cookie.Name + "=" + cookie.Value + " ;domain = " + cookie.Domain);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs after each completed navigation, including links followed inside the page, so the
        /// cookie is written again on every page.
        /// </summary>
        private void MainWebView_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            //Set special private cookie
            setCookie("accessDomain", "native", "/", ".carrier.example", false);
        }

        private void MainWebView_Navigating(object sender, NavigatingEventArgs e)
        {
        }

        private void MainWebView_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {

            lanmeVoDebug.WriteLine("PrivacyTermsControl -> MainWebView_NavigationFailed : ");
        }

        private void MainWebView_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void MainWebView_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            
        }

        private void MainWebView_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void MainWebView_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Depends on the app's main page and its wrapper control being set when the button is
        /// pressed.
        /// </summary>
        private void DismissBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)(Application.Current)).theMainPage.mainWrapperControl.HidePrivacyTerms();
        }
    }
}
