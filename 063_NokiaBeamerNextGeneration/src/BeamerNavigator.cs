using System;
using Microsoft.Phone.Controls;

namespace Nokia.Beamer.NextGeneration
{
    /// <summary>
    /// Provides the URLs used for in-app navigation
    /// between a set of predefined URLs.
    /// </summary>
    public static class BeamerNavigator
    {
        /// <summary>
        /// Paths are relative to the app package root and are built with UriKind.Relative in
        /// NavigateToURL.
        /// </summary>
        private static readonly string URL_CONNECTED = "/Views/Connected.xaml";
        private static readonly string URL_HOME = "/Views/Home.xaml";
        private static readonly string URL_SCANNER = "/Views/Scanner.xaml";
        private static readonly string URL_SHARE = "/Views/Share.xaml";
        private static readonly string URL_WELCOME = "/Views/Welcome.xaml";
        private static readonly string URL_VIEWFINDER = "/Views/ViewFinderPage.xaml";
        private static readonly string URL_ABOUT = "/Views/Menu/About.xaml";
        private static readonly string URL_ADDPARTICIPANTS = "/Views/Menu/AddParticipants.xaml";
        private static readonly string URL_COPYRIGHT = "/Views/Menu/Copyright.xaml";
        private static readonly string URL_SETTINGS = "/Views/Menu/Settings.xaml";
        private static readonly string URL_HELP = "/Views/Help/Help.xaml";

        /// <summary>
        /// Navigates to the QR scanner Uri.
        /// </summary>
        public static void NavigateToQRScanner()
        {
            // Each NavigateTo method only wraps NavigateToURL, so adding a page means adding a
            // path constant and a matching method.
            NavigateToURL(URL_SCANNER);
        }
        /// <summary>
        /// Navigates to the start Uri.
        /// </summary>
        public static void NavigateToWelcome()
        {
            NavigateToURL(URL_WELCOME);
        }
        /// <summary>
        /// Indicates is the Uri is the first start screen
        /// </summary>
        public static bool IsWelcome(Uri uri)
        {
            // This is a substring match, so a query string or fragment after the page path still
            // counts as the welcome page.
            return uri.ToString().Contains(URL_WELCOME);
        }
        /// <summary>
        /// Navigates to the copyright page Uri.
        /// </summary>
        public static void NavigateToCopyright()
        {
            NavigateToURL(URL_COPYRIGHT);
        }
        /// <summary>
        /// Navigates to the about page Uri.
        /// </summary>
        public static void NavigateToAbout()
        {
            NavigateToURL(URL_ABOUT);
        }
        /// <summary>
        /// Navigates to the ready to share Uri.
        /// </summary>
        public static void NavigateToShare()
        {
            NavigateToURL(URL_SHARE);
        }
        /// <summary>
        /// Navigates to the connected Uri.
        /// </summary>
        public static void NavigateToConnected()
        {
            NavigateToURL(URL_CONNECTED);
        }
        /// <summary>
        /// Navigates to the home page Uri.
        /// </summary>
        public static void NavigateToHome()
        {
            NavigateToURL(URL_HOME);
        }
        /// <summary>
        /// Navigates to the Add Participants page Uri.
        /// </summary>
        public static void NavigateToAddParticipants()
        {
            NavigateToURL(URL_ADDPARTICIPANTS);
        }
        /// <summary>
        /// Navigates to the settings page Uri.
        /// </summary>
        public static void NavigateToSettings()
        {
            NavigateToURL(URL_SETTINGS);
        }
        /// <summary>
        /// Navigates to the view finder page Uri.
        /// </summary>
        public static void NavigateToViewFinder()
        {
            NavigateToURL(URL_VIEWFINDER);
        }
        /// <summary>
        /// Navigates to the help wizard page Uri.
        /// </summary>
        public static void NavigateToHelp()
        {
            NavigateToURL(URL_HELP);
        }

        /// <summary>
        /// Relies on App.RootFrame already existing; navigation adds to the frame's back stack, and
        /// a path with no page behind it fails only when the frame tries to load it.
        /// </summary>
        public static void NavigateToURL(string url)
        {
            App.RootFrame.Navigate(new Uri(url, UriKind.Relative));
        }
    }
}
