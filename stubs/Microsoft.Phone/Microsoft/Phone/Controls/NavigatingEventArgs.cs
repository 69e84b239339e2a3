// Stands in for the phone's Microsoft.Phone.Controls.NavigatingEventArgs (Microsoft.Phone.dll).
using System;
using System.ComponentModel;

namespace Microsoft.Phone.Controls
{
    public class NavigatingEventArgs : CancelEventArgs
    {
        public NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }
}
