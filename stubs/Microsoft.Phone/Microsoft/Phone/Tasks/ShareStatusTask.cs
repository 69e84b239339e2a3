// Stands in for the phone's Microsoft.Phone.Tasks.ShareStatusTask (Microsoft.Phone.dll): sharing a status is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class ShareStatusTask
    {
        public string Status { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "ShareStatusTask" + " Status=" + Status);
        }
    }
}
