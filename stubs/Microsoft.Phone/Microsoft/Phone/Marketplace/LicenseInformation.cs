// Stands in for the phone's Microsoft.Phone.Marketplace.LicenseInformation (Microsoft.Phone.dll): the host
// has no store, so the app is unpaid and runs as a trial.
namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        public bool IsTrial()
        {
            return true;
        }
    }
}
