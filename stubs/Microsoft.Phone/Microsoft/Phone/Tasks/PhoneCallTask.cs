// Stands in for the phone's Microsoft.Phone.Tasks.PhoneCallTask (Microsoft.Phone.dll): placing a call is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }

        public string DisplayName { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "PhoneCallTask" + " PhoneNumber=" + PhoneNumber + " DisplayName=" + DisplayName);
        }
    }
}
