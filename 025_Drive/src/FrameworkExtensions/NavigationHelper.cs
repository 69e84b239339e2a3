using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// Navigation of the app's root frame.
    /// </summary>
    public static class NavigationHelper
    {
        private const string DefaultUri = "/_default";

        private static PhoneApplicationFrame Frame
        {
            get { return Application.Current.RootVisual as PhoneApplicationFrame ?? ((App)Application.Current).RootFrame; }
        }

        public static void Navigate(string uri)
        {
            Frame.Navigate(new Uri(uri, UriKind.Relative));
        }

        /// <summary>Goes to the page with the parameters as its query string.</summary>
        public static void Navigate(string uri, IDictionary<string, string> parameters)
        {
            Navigate(uri + Drive.Utils.UriParamHelper.ToQueryString(parameters));
        }

        /// <summary>Goes to the page the app starts on (the uri mapper picks it), keeping the given page's query.</summary>
        public static void NavigateToDefault(Uri currentUri)
        {
            string uri = currentUri == null ? "" : currentUri.OriginalString;
            int query = uri.IndexOf('?');
            Navigate(DefaultUri + (query < 0 ? "" : uri.Substring(query)));
        }

        /// <summary>True for an address outside the app: one with a scheme, or the phone's own pages (app://).</summary>
        public static bool IsExternalAddress(Uri uri)
        {
            return uri != null && (uri.IsAbsoluteUri || uri.OriginalString.StartsWith("app://"));
        }

        public static void RemoveBackEntry()
        {
            if (Frame.BackStack.Any())
                Frame.RemoveBackEntry();
        }

        public static void RemoveAllBackEntries()
        {
            while (Frame.BackStack.Any())
                Frame.RemoveBackEntry();
        }

        public static void PopBack()
        {
            if (Frame.CanGoBack)
                Frame.GoBack();
        }

        /// <summary>Goes back to the first page of the back stack.</summary>
        public static void PopToFirstPage()
        {
            while (Frame.BackStack.Count() > 1)
                Frame.RemoveBackEntry();
            PopBack();
        }

        /// <summary>Goes back to the last visit of the given page (it stays where it is when it is not in the back stack).</summary>
        public static void PopToPage(string pageUri)
        {
            if (!Frame.BackStack.Any(e => e.Source.OriginalString.StartsWith(pageUri)))
                return;
            while (!Frame.BackStack.First().Source.OriginalString.StartsWith(pageUri))
                Frame.RemoveBackEntry();
            PopBack();
        }
    }
}
