// Stands in for the phone's System.Windows.ApplicationUnhandledExceptionEventArgs (Silverlight).
using System;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }
}
