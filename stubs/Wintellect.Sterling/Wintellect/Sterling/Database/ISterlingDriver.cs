// Replaces Sterling's ISterlingDriver: where a database's objects are kept, as text by database, table and key.
namespace Wintellect.Sterling.Database
{
    public interface ISterlingDriver
    {
        void Save(string database, string table, string key, string content);

        /// <summary>The text saved under the key, or null.</summary>
        string Load(string database, string table, string key);
    }
}
