// Replaces Sterling's ISterlingDatabase: the engine's register of databases.
using Wintellect.Sterling.Database;

namespace Wintellect.Sterling
{
    public interface ISterlingDatabase
    {
        ISterlingDatabaseInstance RegisterDatabase<T>(ISterlingDriver driver) where T : BaseDatabaseInstance, new();
    }
}
