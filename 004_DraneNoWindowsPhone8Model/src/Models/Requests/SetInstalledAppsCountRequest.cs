/*
 * Personalized request that reports an installed app count; the property is nullable even though
 * it is marked required.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SetInstalledAppsCountRequest : PersonalizedRequest
    {
        [Required]
        public int? InstalledAppsCount
        {
            get;
            set;
        }
    }
}
