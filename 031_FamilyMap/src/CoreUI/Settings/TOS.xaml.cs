/*
 * Shows the terms of service from the local file tos.html in a web browser control, with a spinner
 * until loading finishes. A stack of visited URIs lets the hardware back key step back through
 * pages inside the browser before leaving. Query parameters select first-run mode, which changes
 * the app bar button text, hides the settings header and controls where Accept leads. In other
 * cases Accept simply goes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using LLDataManager;
using RenraVel;
using FamilyMap.Resources;
using System.Collections.Generic;
using System.ComponentModel;

namespace FamilyMap.UI
{
    public partial class TOS : PhoneApplicationPage
    {
        /// <summary>
        /// Set when the query string has CallFromGetStarted=true. In this mode the app bar stays
        /// visible only on the first loaded page.
        /// </summary>
        private Boolean isFirstTime = false;
        /// <summary>
        /// Set when the query string has Login=true. In first-run mode it sends Accept to the login
        /// page instead of signup.
        /// </summary>
        private Boolean isLogin = false;
        /// <summary>
        /// Holds every URI the browser has reached, including failed ones. The top entry is the
        /// current page.
        /// </summary>
        private Stack<Uri> NavigationUriStack;


        public TOS()
        {
            InitializeComponent();
            txt_error.Text = R.GetResourceString("WebpageLoadingError");
            txt_error.Visibility = Visibility.Collapsed;
            progress_bar.IsIndeterminate = true;
            web_browser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(WebViewLoaded);
            web_browser.NavigationFailed += new NavigationFailedEventHandler(NavigationFailed);
            web_browser.Navigated += new EventHandler<NavigationEventArgs>(WebBrowserNavigated);
            // The browser stays hidden until WebViewLoaded reveals it and collapses the spinner
            // grid.
            web_browser.Visibility = Visibility.Collapsed;
            NavigationUriStack = new Stack<Uri>();
            LoadWebPage();
        }

        private void WebViewLoaded(object sender, NavigationEventArgs e)
        {
            progress_bar.IsIndeterminate = false;
            grid_erro_spiner.Visibility = Visibility.Collapsed;
            web_browser.Visibility = Visibility.Visible;
        }

        private void NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Failed URIs are still pushed, so the back key can step past them.
            BrowserLoadedUrl(e.Uri);
            txt_error.Visibility = Visibility.Visible;

            progress_bar.IsIndeterminate = false;
        }

        private void WebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            BrowserLoadedUrl(e.Uri);
        }

        /// <summary>
        /// In first-run mode the bar shows for the first page (stack count 0) and hides from the
        /// second page on (count 1 or more). Outside first-run mode it is always shown. The URI is
        /// pushed after this check.
        /// </summary>
        private void BrowserLoadedUrl(Uri url)
        {
            if (isFirstTime && NavigationUriStack.Count >= 1)
            {
                ApplicationBar.IsVisible = false;

            }
            else
            {
                ApplicationBar.IsVisible = true;
            }
            NavigationUriStack.Push(url);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The app bar is built only on New navigation, so the flags and bar are not rebuilt
            // when the page is returned to.
            if (e.NavigationMode == NavigationMode.New)
            {

                String result = null;
                NavigationContext.QueryString.TryGetValue("CallFromGetStarted", out result);
                if (result != null)
                {
                    if (result == "true")
                    {
                        isFirstTime = true;
                    }
                }


                String loginString = null;
                NavigationContext.QueryString.TryGetValue("Login", out loginString);
                if (loginString != null)
                {
                    if (loginString == "true")
                    {
                        isLogin = true;
                    }
                }


                ApplicationBar = new ApplicationBar();
                ApplicationBar.Mode = ApplicationBarMode.Default;
                ApplicationBar.Opacity = (double)App.Current.Resources["AppBarOpacity"];
                ApplicationBar.IsVisible = true;
                ApplicationBar.IsMenuEnabled = true;

                ApplicationBar.BackgroundColor = Constant.ApplicationBarBackgroundColor;
                ApplicationBar.ForegroundColor = Constant.ApplicationBarForegroundColor;

                // The bar starts hidden, and BrowserLoadedUrl shows it once a page arrives.
                ApplicationBar.IsVisible = false;

                ApplicationBarIconButton appBarAccept = new ApplicationBarIconButton();
                appBarAccept.IconUri = new Uri("/Assets/ApplicationBarIcons/icon_ok.png", UriKind.Relative);
                appBarAccept.Click += new EventHandler(ApplicationBarIconButtonAcceptClick);
                if (isFirstTime)
                {
                    appBarAccept.Text = AppResources.tos_accept;
                }
                else
                {
                    appBarAccept.Text = AppResources.tos_done;
                }


                ApplicationBar.Buttons.Add(appBarAccept);

                if (isFirstTime)
                {
                    stack_settings.Visibility = Visibility.Collapsed;
                    web_browser.Margin = new Thickness(24, 53, 24, 0);
                }

            }
        }

        private void ApplicationBarIconButtonAcceptClick(object sender, EventArgs e)
        {
            if (isFirstTime)
            {
                // Stores GetStartedKey as false before going on to login or signup.
                LocalStorageManager.GetLocalStorage().AddKeyValueInStorage("GetStartedKey", false);
                if (isLogin)
                {
                    NavigationService.Navigate(new Uri("/CoreUI/LoginScreen/LoginPage.xaml?autologin=false&FromTosPage=true", UriKind.Relative));
                }
                else
                {
                    NavigationService.Navigate(new Uri("/CoreUI/SignupScreen/SignupScreen.xaml?FromTosPage=true", UriKind.Relative));
                }
            }
            else
            {
                NavigationService.GoBack();
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // The current page is popped and discarded, then the previous one is popped and
            // reloaded. Navigated pushes it back, so for example [tos, a, b] becomes [tos, a].
            // With one entry or none, normal back navigation runs.
            if (NavigationUriStack.Count > 1)
            {
                NavigationUriStack.Pop();
                web_browser.Navigate(NavigationUriStack.Pop());
                e.Cancel = true;
            }
            else
            {
                base.OnBackKeyPress(e);
            }
        }

        public void LoadWebPage()
        {

            // A relative URI, so the browser loads the bundled tos.html.
            Uri webPage = new Uri("tos.html", UriKind.Relative);
            web_browser.Navigate(webPage);
        }

    }
}
