/*
 * Caches objects and streams as files in the application's isolated user store, using the key as
 * the file name. Object values go through SaveData<T> and async streams through StreamSaveData,
 * while the Sync variants, FileExist and Delete open the user store directly. A blank key makes a
 * write return without doing anything and makes a read return null; FileExist returns false for
 * it. AddStream and AddStreamSync both remove or truncate an existing entry before writing, so the
 * new content replaces the old.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using Windows.Storage;

namespace Telnezo.Api.Cache {
    public static class IsolatedStorageCacheProvider {

        /// <summary>
        /// A null value is ignored like a blank key; otherwise SaveData&lt;T&gt; stores the value
        /// under the key.
        /// </summary>
        public static async Task Add<T>(string key, T value) where T : class {
            if (String.IsNullOrWhiteSpace(key) || value == null)
                return;
            SaveData<T> save = new SaveData<T>();
            await save.Save(value, key);
        }

        public static async Task<T> Get<T>(string key) where T : class {
            if (String.IsNullOrWhiteSpace(key))
                return null;

            // ret stays null if Load throws, because the empty catch below discards the exception,
            // so a failed load reads like a missing entry.
            T ret = null;
            try
            {
                SaveData<T> load = new SaveData<T>();
                ret = await load.Load(key);
            }
            catch{}
           
            return ret;
        }

        public static async Task AddStream(string key, Stream value)
        {
            if (string.IsNullOrWhiteSpace(key) || value == null)
                return;

            // An existing file for the key is deleted before StreamSaveData writes the new stream
            // under the same key.
            if (IsolatedStorageCacheProvider.FileExist(key))
            {
                IsolatedStorageCacheProvider.Delete(key);
            }
            StreamSaveData streamSave = new StreamSaveData();
            await streamSave.SaveStream(value, key);
        }

        public static void AddStreamSync(string key, Stream value)
        {
            if (!string.IsNullOrWhiteSpace(key) && value != null)
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    Stream stream = null;
                    // An existing file is opened with Truncate to drop its old bytes; if that
                    // fails, it is deleted and created again empty.
                    if (IsolatedStorageCacheProvider.FileExist(key))
                    {
                        try
                        {
                            stream = isoStore.OpenFile(key, System.IO.FileMode.Truncate, FileAccess.ReadWrite);
                        }
                        catch (Exception e)
                        {
                            isoStore.DeleteFile(key);
                            stream = isoStore.CreateFile(key);
                        }
                    }
                    else
                    {
                        stream = isoStore.CreateFile(key);
                    }

                    // If value cannot be read, the file is left created or truncated but empty.
                    if (value.CanRead)
                    {
                        byte[] buffer = new byte[1024];
                        int bytesRead = -1;
                        // The copy works in 1024-byte chunks until Read returns 0; a 2500-byte
                        // stream is read as 1024, 1024 and 452 bytes, then a final 0-byte write.
                        do
                        {
                            bytesRead = value.Read(buffer, 0, buffer.Length);
                            //Write the chunk into the underlying file   
                            stream.Write(buffer, 0, bytesRead);
                        }
                        while (bytesRead > 0);
                    }
                    // The file stream is flushed and closed before the using block disposes the
                    // store.
                    stream.Flush();
                    stream.Close();
                }
            }
        }


        /// <summary>
        /// Unlike Get, this has no try/catch, so any exception from LoadStream reaches the caller.
        /// </summary>
        public static async Task<Stream> GetStream(string key)
        {
            if (String.IsNullOrWhiteSpace(key))
                return null;

            Stream stream = null;
            StreamSaveData streamSave = new StreamSaveData();
            stream = await streamSave.LoadStream(key);

            return stream;
        }

        /// <summary>
        /// Returns null for a blank key or when no file exists for it.
        /// </summary>
        public static Stream GetStreamSync(string key)
        {
            Stream stream = null;
            if (!string.IsNullOrWhiteSpace(key))
            {
                if (IsolatedStorageCacheProvider.FileExist(key))
                {
                   
                        IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
                        using (IsolatedStorageFileStream fileStream = isoStore.OpenFile(key,
                System.IO.FileMode.Open, FileAccess.Read))
                        {
                            // The result is what Clone returns for the open file stream, taken
                            // before the using block disposes that stream.
                            stream = fileStream.Clone();
                        }
               
                }
            }

            return stream;
        }

        public static bool FileExist(string key)
        {
            bool fileExist = false;
            if (!string.IsNullOrWhiteSpace(key))
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    fileExist = isoStore.FileExists(key);
                }
            }
            return fileExist;
        }
        
        /// <summary>
        /// Existence is not checked here; AddStream calls FileExist before calling this.
        /// </summary>
        public static void Delete(string key)
        {
            if (!string.IsNullOrWhiteSpace(key))
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    isoStore.DeleteFile(key);
                }
            }
        }

        /// <summary>
        /// The key is passed to StreamSaveData without the blank-key check the other members make.
        /// </summary>
        public static async Task<DateTimeOffset> GetFileModification(string key)
        {
            return await new StreamSaveData().GetFileModification(key);
        }
    }
}
