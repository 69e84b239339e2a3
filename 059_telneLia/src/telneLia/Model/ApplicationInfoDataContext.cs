using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace telneLia.Model
{
    /// <summary>
    /// Class created to handle the Application information which will be loaded once during the session
    /// </summary>

    public class ApplicationInfoDataContext : DataContext
    {
        /// <summary>
        /// LINQ to SQL on the phone opens the local database file named in the connection string.
        /// </summary>
        public ApplicationInfoDataContext(string connectionString) : base(connectionString) { }
        /// <summary>
        /// The DataContext fills this Table field when the context is built; ApplicationInfoItem
        /// has to be mapped as a table.
        /// </summary>
        public Table<ApplicationInfoItem> AppInfoItems;
    }
}
