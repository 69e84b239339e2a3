// Replaces Sterling's database register: a registered database keeps its tables on the driver given.
using Wintellect.Sterling.Database;

namespace Wintellect.Sterling
{
    internal sealed class SterlingDatabase : ISterlingDatabase
    {
        internal bool IsActive { get; set; }

        public ISterlingDatabaseInstance RegisterDatabase<T>(ISterlingDriver driver) where T : BaseDatabaseInstance, new()
        {
            var database = new T();
            database.Attach(driver);
            SterlingEngine.Log(SterlingLogLevel.Information, "Registered database " + database.Name);
            return database;
        }
    }
}
