/*
 * Decides whether an update exists by comparing the running package's version string with
 * AvailableVersion.
 */
using System;
using Windows.ApplicationModel;

namespace FenreVo.Model.Shared
{
    public class UpdateInfo
    {
        private Boolean _updateAvailable = false;
 
        public string CurrentVersion
        {
            get
            {
                PackageId pkgId = Windows.ApplicationModel.Package.Current.Id;
                return pkgId.Version.Major + "." + pkgId.Version.Minor + "." + pkgId.Version.Revision;
            }
        }

        public string AvailableVersion { get; set; }
        public bool ForceUpdate { get; set; }

        public bool UpdateAvailable
        {
            get
            {
                if (CurrentVersion.Equals(AvailableVersion))
                    _updateAvailable = false;
                else
                    _updateAvailable = true;
                return _updateAvailable;
            }
            set { _updateAvailable = value; }
        }
    }
}
