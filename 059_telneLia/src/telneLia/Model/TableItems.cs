using System;
using System.Data.Linq.Mapping;

namespace telneLia.Model
{
    /// <summary>
    /// The one row of ApplicationInfo.sdf: what the app has already shown (EULA, coaching markers)
    /// and when the soft upgrade block reminds again.
    /// </summary>
    [Table]
    public class ApplicationInfoItem
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int AppInfoId { get; set; }
        [Column]
        public bool EulaShown { get; set; }
        [Column(CanBeNull = true)]
        public bool AlreadyBeenHere { get; set; }
        [Column]
        public bool CoachingMarkersShown { get; set; }
        [Column]
        public DateTime SoftBlockReminder { get; set; }
    }

    /// <summary>
    /// A mobile navigation menu as the server's JSON, one row for each language (MobNav.sdf).
    /// </summary>
    [Table]
    public class MobNavJSONItem
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int MobNavId { get; set; }
        [Column]
        public string JsonString { get; set; }
        [Column]
        public string LanguageType { get; set; }
    }

    /// <summary>
    /// A site that opens in the phone's browser rather than in the app (Sites.sdf).
    /// </summary>
    [Table]
    public class SiteToLaunchBrowser
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int SiteId { get; set; }
        [Column]
        public string SiteURL { get; set; }
    }
}
