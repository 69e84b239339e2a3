// Stands in for the phone's Microsoft.Phone.Tasks.MarketplaceContentType (Microsoft.Phone.dll).
namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications = 1,
        Music = 2
    }
}
