// Stands in for the phone's Microsoft.Phone.Tasks.SmsComposeTask (Microsoft.Phone.dll): composing a text message is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class SmsComposeTask
    {
        public string To { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "SmsComposeTask" + " To=" + To + " Body=" + Body);
        }
    }
}
