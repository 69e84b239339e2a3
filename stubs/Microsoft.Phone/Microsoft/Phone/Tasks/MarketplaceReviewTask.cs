// Stands in for the phone's Microsoft.Phone.Tasks.MarketplaceReviewTask (Microsoft.Phone.dll): opening the app's review page is recorded for the host to print.
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public sealed class MarketplaceReviewTask
    {
        public void Show()
        {
            HostRecords.Add("launcher", "MarketplaceReviewTask");
        }
    }
}
