// Stands in for the phone's Microsoft.Phone.Shell.ShellToast (Microsoft.Phone.dll): Show() is recorded for
// the host to print.
using System;
using PhoneHostRuntime;

namespace Microsoft.Phone.Shell
{
    public class ShellToast
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public Uri NavigationUri { get; set; }

        public void Show()
        {
            HostRecords.Add("toast", Title + " | " + Content + (NavigationUri != null ? " -> " + NavigationUri.OriginalString : string.Empty));
        }
    }
}
