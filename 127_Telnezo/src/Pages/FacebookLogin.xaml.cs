/*
 * Hosts a web browser for a Facebook sign-in and relays events between it and the page's view
 * model. When the page loads, browser cookies are cleared before the view model's login command
 * runs. Each completed browser navigation passes its URI to the view model's navigated command.
 * While the page is registered, any Uri sent over the default Messenger makes the browser navigate
 * there.
 */
using System;
using Telnezo.Pages;
using Telnezo.ViewModels;
using System.Windows;
using System.Windows.Navigation;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using GalaSoft.MvvmLight.Messaging;


namespace Telnezo.Pages
{
    public partial class FacebookLogin : PageBasedView
    {
        private FacebookPageViewModel viewModel;

        public FacebookLogin()
        {
            this.InitializeComponent();

            // Uses "as", so viewModel is null if the DataContext is another type, and both command
            // handlers below would then throw.
            this.viewModel = this.DataContext as FacebookPageViewModel;
            this.Loaded += OnFacebookLoginLoaded;
            this.Unloaded += this.FacebookLogin_Unloaded;

            this.web.Navigated += OnWebBrowserNavigated;
            this.web.IsScriptEnabled = true;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Facebook login page");

            base.OnNavigatedTo(e);

            // Registration happens on each navigation to the page and is removed in the Unloaded
            // handler.
            Messenger.Default.Register<Uri>(this, OnBrowserNavigateTo);
        }

        void FacebookLogin_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<Uri>(this);
        }

        private void OnBrowserNavigateTo(Uri uri)
        {
            this.web.Navigate(uri);
        }

        private async void OnFacebookLoginLoaded(object sender, RoutedEventArgs e)
        {
            // The cookie clear is awaited first so that a previous browser session does not carry
            // into the new sign-in.
            await web.ClearCookiesAsync();
            this.ExecuteCommand(this.viewModel.LoginCommand, null);
        }

        private void OnWebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            this.ExecuteCommand(this.viewModel.BrowserNavigatedCommand, e.Uri);
        }
    }
}
