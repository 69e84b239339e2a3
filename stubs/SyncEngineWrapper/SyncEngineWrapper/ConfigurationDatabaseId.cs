// Stands in for the native sync engine's SyncEngineWrapper.ConfigurationDatabaseId.
namespace SyncEngineWrapper
{
    public enum ConfigurationDatabaseId
    {
        ADDRESSBOOK = 1,
        MEDIA = 2
    }
}
