// Stands in for the phone's Microsoft.Phone.Tasks.ShareMediaTask (Microsoft.Phone.dll): sharing a media file is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class ShareMediaTask
    {
        public string FilePath { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "ShareMediaTask" + " FilePath=" + FilePath);
        }
    }
}
