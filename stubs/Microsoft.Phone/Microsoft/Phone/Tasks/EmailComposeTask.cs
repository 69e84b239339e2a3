// Stands in for the phone's Microsoft.Phone.Tasks.EmailComposeTask (Microsoft.Phone.dll): composing an e-mail is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class EmailComposeTask
    {
        public string To { get; set; }

        public string Cc { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "EmailComposeTask" + " To=" + To + " Cc=" + Cc + " Subject=" + Subject + " Body=" + Body);
        }
    }
}
