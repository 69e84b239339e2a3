// Replaces the phone's Microsoft.Phone.Data.Linq.Extensions: the schema updater of a DataContext.
using System.Data.Linq;

namespace Microsoft.Phone.Data.Linq
{
    public static class Extensions
    {
        public static DatabaseSchemaUpdater CreateDatabaseSchemaUpdater(this DataContext dataContext)
        {
            return new DatabaseSchemaUpdater(dataContext);
        }
    }
}
