// Stands in for the phone's Microsoft.Phone.Tasks.WebBrowserTask (Microsoft.Phone.dll): opening a web page is recorded for the host to print.
using System;
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public string URL { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "WebBrowserTask " + (Uri != null ? Uri.OriginalString : URL));
        }
    }
}
