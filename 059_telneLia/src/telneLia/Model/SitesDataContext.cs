using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Data.Linq.Mapping;
using System.Data.Linq;
namespace telneLia.Model
{
    /// <summary>
    /// The purpose of this class is to host site which need launchers
    /// </summary>
    public class SitesDataContext : DataContext
    {
        public SitesDataContext(string connectionString) : base(connectionString) { }
        /// <summary>
        /// Both tables need mapped entity types, and the context creates these Table fields when it
        /// is constructed.
        /// </summary>
        public Table<SiteToLaunchBrowser> SitesToLaunchBrowser;       
        public Table<SiteThatNeedLaunchButton> SitesThatNeedLaunchButton;
    }
}
