/*
 * Declares the IStorage contract for the storage classes and a factory that hands out one cached
 * shared store and one cached local store. Write and Read default to encrypting and decrypting
 * when callers leave out the flags. The implementations use explicit interface members, so they
 * are reached only through an IStorage reference, which is what the factory returns.
 */
using System;
using System.Linq;



namespace Nokia.Noa.Storage
{
    /// <summary>
    /// Storage access request class
    /// </summary>
    /// 
    public interface IStorage : IDisposable
    {
        /// <summary>
        /// Saves text to given file and with the given encrypted option
        /// </summary>
        /// <param name="filename">filenam used for saving</param>
        /// <param name="text">text to be saved in the given file</param>
        /// <param name="encrypt">flag to identify if the text shall be encrypted</param>
        void Write(string filename, string text, bool encrypt = true);

        /// <summary>
        /// Read from the given filename
        /// </summary>
        /// <param name="filename">filename to read from</param>
        /// <param name="decrypt">flag to check if the data read from file is encrypted</param>
        /// <param name="largeFile">this flag determines the behaviour while reading, Read large chunks of buffer or read sequentially reading smaller data</param>
        /// <returns>returns the text read from the file</returns>
        string Read(string filename, bool decrypt = true, bool largeFile = false);

        /// <summary>
        /// Deletes the given file
        /// </summary>
        /// <param name="filename">filename to delete</param>
        void Delete(string filename);

        /// <summary>
        /// Checks if the file exists
        /// </summary>
        /// <param name="filename">filename to be checked</param>
        /// <returns>true if file exists</returns>
        bool StoreExists(string filename);
    }

    /// <summary>
    /// Each accessor creates its instance on the first call and returns that same object for the
    /// rest of the process. The implementations' Dispose methods release nothing, so a returned
    /// instance stays usable after it is disposed.
    /// </summary>
    public static class StorageFactory
    {
        /// <summary>
        /// Accessor to shared storage instance
        /// </summary>
        /// <returns>Initialized shared storage instance</returns>
        public static IStorage SharedStore()
        {
            // The first call builds SharedStoreApollo, which opens the shared folder. If that
            // fails, the cached instance stays and acts as an empty store for the rest of the run.
            if (_sharedStore == null)
            {
                     _sharedStore = new SharedStoreApollo();
            }

            return _sharedStore;
        }

        /// <summary>
        /// Accessor to local storage instance
        /// </summary>
        /// <returns>Initialized local storage instance</returns>
        public static IStorage LocalStore()
        {
            if (_localStore == null)
            {
                _localStore = new ApplicationStorage();
            }

            return _localStore;
        }

        /// <summary>
        /// Cached instance of shared storage
        /// </summary>
        static IStorage _sharedStore;

        /// <summary>
        /// Cached instance of local storage
        /// </summary>
        static IStorage _localStore;
    }
}
