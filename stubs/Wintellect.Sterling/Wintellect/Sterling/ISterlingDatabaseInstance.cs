// Replaces Sterling's ISterlingDatabaseInstance: saves and loads objects of the database's tables by key.
namespace Wintellect.Sterling
{
    public interface ISterlingDatabaseInstance
    {
        string Name { get; }

        /// <summary>The object of type T saved under the key, or null when there is none.</summary>
        T Load<T>(object key) where T : class, new();

        /// <summary>Saves the object under the key its table computes, and returns that key.</summary>
        object Save<T>(T instance) where T : class, new();

        void Flush();
    }
}
