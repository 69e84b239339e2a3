// Stands in for the phone's Microsoft.Phone.Tasks.MapDownloaderTask (Microsoft.Phone.dll): opening the map downloader is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class MapDownloaderTask
    {
        public void Show()
        {
            HostRecords.Add("launcher", "MapDownloaderTask");
        }
    }
}
