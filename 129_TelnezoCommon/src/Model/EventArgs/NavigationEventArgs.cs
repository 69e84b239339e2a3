/*
 * Arguments for a completed navigation, carrying the page content and the Uri. Only the longer
 * constructor sets the navigation mode and the initiator flag, and no value can be changed from
 * outside.
 */
using System;

namespace Telnezo.Common.Model.EventArgs
{
    // http://msdn.microsoft.com/en-us/library/system.windows.navigation.navigationeventargs%28v=VS.95%29.aspx
    public class NavigationEventArgs
    {
        /// <summary>
        /// Here NavigationMode keeps its default value and IsNavigationInitiator stays false.
        /// </summary>
        public NavigationEventArgs(Object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public NavigationEventArgs(Object content, Uri uri, NavigationMode navigationMode, bool isNavigationInitiator)
        {
            Content = content;
            IsNavigationInitiator = isNavigationInitiator;
            NavigationMode = navigationMode;
            Uri = uri;
        }

        public Object Content { get; private set; }

        public bool IsNavigationInitiator { get; private set; }

        public NavigationMode NavigationMode { get; private set; }

        public Uri Uri { get; private set; }
    }
}
