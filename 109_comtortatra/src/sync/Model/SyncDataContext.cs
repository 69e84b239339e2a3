using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace com.tortatra.sync.Model
{
    /// <summary>
    /// LINQ to SQL data context over the local sync database; each Table field below maps one
    /// entity class to a table in the isostore file.
    /// </summary>
    public class SyncDataContext : DataContext
    {
		// Specify a connection string. Substitute the 
		// appropriate file path as necessary.
		public static string DBConnectionString = "Data Source=isostore:/Sync.sdf";

		// Pass the connection string to the base class.
    	public SyncDataContext(string connectionString) : base(connectionString)
		{ }

        /// <summary>
        /// Public Table fields are filled in by the DataContext base constructor, so they need no
        /// explicit initialisation here.
        /// </summary>
        public Table<SyncIdItem> SyncIdItems;
        public Table<LastSyncInfItem> LastSyncInfItems;
        public Table<AccountItem> AccountItems;
        public Table<HistoryItem> HistoryItems;
        public Table<DatabaseHistoryItem> DatabaseHistoryItems;
        public Table<SettingsServiceInfoItem> SettingsServiceInfoItems;
        public Table<SyncLastOperationItem> SyncLastOperationItems;
        public Table<CurrentSyncInfItem> CurrentSyncInfItems;
        public Table<StorageItem> StorageItems;
        public Table<ContactPhotoItem> ContactPhotoItems;
    }
}
