/*
 * Arguments describing a navigation about to happen: the target Uri and NavigationMode, whether it
 * can be cancelled and whether this app started it. The constructors set all of these, and they
 * cannot be changed from outside.
 */
using System;

namespace Telnezo.Common.Model.EventArgs
{
    // http://msdn.microsoft.com/en-us/library/system.windows.navigation.navigatingcanceleventargs%28v=VS.95%29.aspx
    public class NavigatingCancelEventArgs
    {
        /// <summary>
        /// With this shorter constructor, IsCancelable and IsNavigationInitiator stay false.
        /// </summary>
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            NavigationMode = mode;
            Uri = uri;
        }

        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode, bool isCancelable, bool isNavigationInitiator)
        {
            IsCancelable = isCancelable;
            IsNavigationInitiator = isNavigationInitiator;
            NavigationMode = mode;
            Uri = uri;
        }

        public bool IsCancelable { get; private set; }

        public bool IsNavigationInitiator { get; private set; }

        public NavigationMode NavigationMode { get; private set; }

        public Uri Uri { get; private set; }
    }
}
