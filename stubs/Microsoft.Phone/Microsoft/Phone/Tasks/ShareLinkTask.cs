// Stands in for the phone's Microsoft.Phone.Tasks.ShareLinkTask (Microsoft.Phone.dll): sharing a link is recorded for the host to print.
using System;
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class ShareLinkTask
    {
        public string Title { get; set; }

        public Uri LinkUri { get; set; }

        public string Message { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "ShareLinkTask" + " Title=" + Title + " LinkUri=" + LinkUri + " Message=" + Message);
        }
    }
}
