using Microsoft.Phone.Data.Linq;
using Microsoft.Phone.Data.Linq.Mapping;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Windows.Controls;
using telneLia.Controller;

namespace telneLia.Model
{
    // Database context is used to map the database to objects
    public class LoginsDataContext : DataContext
    {
        // Create a reference to a table in the cache databse
        public Table<Login> Logins;
        /// <summary>
        /// Login types live in the same database as logins, so one SubmitChanges covers both
        /// tables.
        /// </summary>
        public Table<LoginType> LoginTypes;

        // Pass the connection string to the base class
        public LoginsDataContext(string connectionString) : base(connectionString) { }
    }
}
