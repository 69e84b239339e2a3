// Stand-in for the phone's Windows.Phone.Management.Deployment.InstallationManager (Windows Runtime).
// The packages installed here are the running app itself and those that PHONE_PACKAGES lists
// ("Name|{ProductId}" entries separated by ';'); no package can be installed here, so an install
// request is recorded for the host to print and ends in error.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using PhoneHostRuntime;
using Windows.ApplicationModel;
using Windows.Foundation;

namespace Windows.Phone.Management.Deployment
{
    public static class InstallationManager
    {
        public static IEnumerable<Package> FindPackages()
        {
            List<Package> packages = new List<Package> { Package.Current };
            string listed = Environment.GetEnvironmentVariable("PHONE_PACKAGES");
            foreach (string entry in (listed ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('|');
                packages.Add(new Package(new PackageId(parts[0], parts.Length > 1 ? parts[1] : Guid.Empty.ToString("B"), new Version(1, 0, 0, 0)), AppContext.BaseDirectory));
            }
            return packages;
        }

        public static IEnumerable<Package> FindPackagesForCurrentPublisher()
        {
            return new[] { Package.Current };
        }

        public static IAsyncOperationWithProgress<PackageInstallResult, uint> AddPackageAsync(string title, Uri sourceLocation, string instanceId, string offerId, Uri license)
        {
            WindowsRecords.Add("Install", title + " from " + sourceLocation);
            return AsyncInfo.Run<PackageInstallResult, uint>((token, progress) =>
                Task.FromException<PackageInstallResult>(new NotSupportedException("No package can be installed here: " + title)));
        }

        public static IEnumerable<IAsyncOperationWithProgress<PackageInstallResult, uint>> GetPendingPackageInstalls()
        {
            return new IAsyncOperationWithProgress<PackageInstallResult, uint>[0];
        }
    }
}
