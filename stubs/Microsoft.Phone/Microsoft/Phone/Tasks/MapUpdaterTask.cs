// Stands in for the phone's Microsoft.Phone.Tasks.MapUpdaterTask (Microsoft.Phone.dll): opening the map updater is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class MapUpdaterTask
    {
        public void Show()
        {
            HostRecords.Add("launcher", "MapUpdaterTask");
        }
    }
}
