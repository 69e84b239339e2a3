// Stands in for the phone's Microsoft.Phone.Tasks.MarketplaceDetailTask (Microsoft.Phone.dll): opening a store page is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }

        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            HostRecords.Add("launcher", "MarketplaceDetailTask" + " ContentIdentifier=" + ContentIdentifier + " ContentType=" + ContentType);
        }
    }
}
