/*
 * Exposes database lifecycle calls that do nothing; DatabaseExists always returns true and the
 * connection string is not kept.
 */
namespace com.tortatra.phonebackupprefdatabase.model
{
    public class SharedDataContext
    {
        public SharedDataContext(string connectionString)
        {

        }

        public void CreateDatabase()
        {
        }

        public bool DatabaseExists()
        {
            return true;
        }

        public void DeleteDatabase()
        {
        }
    }
}
