/*
 * Body that lists newly added app installations as full objects and removed ones by Guid only;
 * both lists start null.
 */
using System;
using System.Collections.Generic;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class UpdateInstalledAppsRequestBody
    {
        public List<ApplicationInstallation> Added
        {
            get;
            set;
        }
        public List<Guid> Removed
        {
            get;
            set;
        }
    }
}
