/*
 * Contract with one method returning an IStorageProvider for the application.
 */
namespace Ixnotia.Locker.Interfaces
{
    public interface IStorageProviders
    {
        IStorageProvider UserStoreForApplication();
    }
}
