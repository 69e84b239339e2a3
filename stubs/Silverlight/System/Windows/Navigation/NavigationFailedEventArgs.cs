// Stands in for the phone's System.Windows.Navigation.NavigationFailedEventArgs (Silverlight).
using System;

namespace System.Windows.Navigation
{
    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }
}
