using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Phone.Management.Deployment;

namespace DraneNo.WindowsPhone8.Model.PartialClasses
{
    /// <summary>
    /// The apps installed on the phone, by product id, so featured and listed apps can be marked or
    /// left out as installed.
    /// </summary>
    public static class InstalledPackagesManager
    {
        public static List<InstalledApp> InstalledApps { get; private set; }

        public static Task Init()
        {
            InstalledApps = InstallationManager.FindPackages().Select(p => new InstalledApp { ID = Guid.Parse(p.Id.ProductId) }).ToList();
            return Task.FromResult(0);
        }

        public static bool IsInstalled(Guid appId)
        {
            if (InstalledApps == null)
                Init();
            return InstalledApps.Any(a => a.ID == appId);
        }
    }

    public class InstalledApp
    {
        public Guid ID { get; set; }
    }
}
