// Stand-in for the phone's Windows.Phone.Management.Deployment.PackageInstallResult (Windows Runtime).
using Windows.Management.Deployment;

namespace Windows.Phone.Management.Deployment
{
    public sealed class PackageInstallResult
    {
        internal PackageInstallResult(string productId, PackageInstallState installState)
        {
            ProductId = productId;
            InstallState = installState;
        }

        public string ProductId { get; private set; }

        public PackageInstallState InstallState { get; private set; }
    }
}
