using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Threading;
using System;

namespace SelreNo
{
    /// <summary>
    /// Safely Loads and Saves XML files to IsolatedStorage
    /// </summary>
    public class IsolatedStorage<T>
    {
        /// <summary>
        /// Object used for internally locking the file while in use
        /// </summary>
        private object fileLock = new object();

        /// <summary>
        /// Asynchronously loads a file from IsolatedStorage
        /// </summary>
        /// <param name="fileName">the fileName of the file to load</param>
        /// <param name="completed">the callback to execute upon completion.</param>
        /// <param name="handleException">The callback to execute when a problem occurs.</param>
        public void BeginLoad(string fileName, WaitCallback completed, Action<Exception> handleException)
        {
            // Runs on a pool thread, so completed fires off the UI thread and must marshal UI work
            // itself.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    // Loading or saving holds fileLock, so a load and a save on the same instance
                    // never overlap.
                    T data;

                    // Obtain lock
                    lock (fileLock)
                    {
                        // Synchronously load file
                        data = LoadFromFile(fileName);
                    }// Release lock

                    // If exists, execute completed callback.
                    if (completed != null)
                        completed(data);
                }
                catch (Exception e)
                {
                    // If handler exists, execute, otherwise ignore.
                    if (handleException != null)
                        handleException(e);
                }
                // Exceptions from the completed callback are also routed to handleException.
                return;
            });
        }

        /// <summary>
        /// Asynchronously saves a file to IsolatedStorage
        /// </summary>
        /// <param name="fileName">The name of the file for saving</param>
        /// <param name="data">The data to save</param>
        /// <param name="completed">The callback to execute upon completion.</param>
        /// <param name="handleException">The callback to execute when a problem occurs.</param>
        public void BeginSave(string fileName, T data, Action completed, Action<Exception> handleException)
        {
            // data is captured by reference, so changes made to it before the work item runs are
            // saved.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    // Obtain lock
                    lock (fileLock)
                    {
                        // Synchronously save the object
                        SaveToFile(fileName, data);
                    } // Release lock

                    // If exists, execute completed callback.
                    if (completed != null)
                        completed();
                }
                catch (Exception e)
                {
                    // If handler exists, execute, otherwise ignore.
                    if (handleException != null)
                        handleException(e);
                }

                return;
            });
        }

        /// <summary>
        /// Synchronously loads a file from IsolatedStorage.
        /// </summary>
        /// <param name="fileName">the fileName of the file to load</param>
        /// <returns>null if error, data otherwise</returns>
        public T LoadFromFile(string fileName)
        {
            // A missing or unreadable file yields default(T), null for reference types, never an
            // exception.
            T data = default(T);
            // Every error, including a malformed XML file, is swallowed here.
            try
            {
                // Get the isolated storage.
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // check if file exists..
                    if (isf.FileExists(fileName))
                    {
                        // Deserialize file to this object.
                        XmlSerializer xs = new XmlSerializer(typeof(T));
                        // FileMode.Open is safe here because FileExists was checked just above.
                        using (IsolatedStorageFileStream file = isf.OpenFile(fileName, FileMode.Open))
                            data = (T)xs.Deserialize(file);
                    }
                }
            }
            catch (Exception)
            {
            }

            return data;

        }

        /// <summary>
        /// Synchronously saves a file to IsolatedStorage.
        /// </summary>
        /// <param name="fileName">The name of the file for saving</param>
        /// <param name="data">The data to save</param>
        private void SaveToFile(string fileName, T data)
        {
            // Deletes then recreates the file; a failure between the two leaves no file, and the
            // error is rethrown to the caller.
            try
            {
                // Get IsolatedStorage
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Create XML Serializer.
                    XmlSerializer xs = new XmlSerializer(typeof(T));

                    // If File Exists, delete
                    if (isf.FileExists(fileName))
                        isf.DeleteFile(fileName);

                    // Write to IsolatedStorage
                    using (StreamWriter sw = new StreamWriter(isf.OpenFile(fileName, FileMode.CreateNew)))
                        xs.Serialize(sw, data);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
