// Stands in for the phone's System.Windows.Navigation.NavigatingCancelEventArgs (Silverlight).
using System;
using System.ComponentModel;

namespace System.Windows.Navigation
{
    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
            IsCancelable = true;
            IsNavigationInitiator = true;
        }

        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public bool IsCancelable { get; private set; }
        public bool IsNavigationInitiator { get; private set; }
    }
}
