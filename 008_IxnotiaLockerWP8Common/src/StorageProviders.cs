using System.IO.IsolatedStorage;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.WP8.Common{
    /// <summary>
    /// A Windows Phone 8 specific implentation of <see cref="IStorageProviders"/>. Wraps access to a single <see cref="StorageProvider"/>
    /// </summary>
    public class StorageProviders : IStorageProviders
    {
        #region Singleton private

        /// <summary>
        /// The constructor is private so instances come only from Instance.
        /// </summary>
        private StorageProviders()
        {}

        /// <summary>
        /// Gets the current instance of the <see cref="StorageProviders"/> provider.
        /// </summary>
        public static StorageProviders Instance {
            // The single instance is created on first access.
            get { return _instance ?? (_instance = new StorageProviders()); }
        }

        #endregion

        #region Implementation of IStorageProviders

        /// <summary>
        /// Gets a <see cref="IStorageProvider" /> for use at the application level (not the local level). 
        /// </summary>
        /// <returns>
        /// A <see cref="IStorageProvider" /> for use at the application level (not the local level).
        /// </returns>
        public IStorageProvider UserStoreForApplication()
        {
            // Each call opens a new store handle wrapped in a new provider. The caller owns it and
            // disposing it closes that handle.
            return new StorageProvider(IsolatedStorageFile.GetUserStoreForApplication());
        }

        #endregion

        #region Private

        private static StorageProviders _instance;

        #endregion
    }
}
