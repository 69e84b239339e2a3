/*
 * Contract for saving a value under a string token and restoring it later as a given type.
 */
namespace lanmeVo.Serialization
{
    public interface IDataStorage
    {
        bool Backup(string token, object value);
        T Restore<T>(string token);
    }
}
