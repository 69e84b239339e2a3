/*
 * Stores the search history as a text file in the application's isolated storage, one line per
 * item. Lines are written from each item's ToString and read back through the item's string
 * constructor. Every public method holds a named system mutex for the duration of its file work,
 * so saves, reads, deletes and emptiness checks do not interleave. Storage exceptions during a
 * save or a read are reported with the disk-full dialog rather than thrown.
 */
using System;
using Drive.Entities;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Threading;
using Drive.FrameworkExtensions;
using Drive.Utils;

namespace Drive.Services 
{
    public class SearchHistoryDB
    {
        public const string SEARCH_HISTORY_FILENAME = "SearchHistory.txt";
        private static System.Action okHandler = null;
        private static System.Action cancelHandler = null;

        /// <summary>
        /// Named mutex, not owned at creation. IsEmpty calls Read while holding it; a mutex is
        /// re-entrant for its owning thread, so the nested wait succeeds and Read's release undoes
        /// only its own acquisition.
        /// </summary>
        private static Mutex mutex = new Mutex(false, "SearchHistoryMutex");

        public static void Save(IList<SearchHistoryItem> searchHistory)
        {
            try
            {
                mutex.WaitOne();

                using (var file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create truncates any existing file, so each save replaces the whole
                    // history with the given list.
                    using (var stream = new IsolatedStorageFileStream(SEARCH_HISTORY_FILENAME, FileMode.Create, FileAccess.Write, file))
                    {
                        using (var writer = new StreamWriter(stream))
                        {
                            foreach (var item in searchHistory)
                            {
                                writer.WriteLine(item.ToString());
                            }
                        }
                    }
                }
            }
            catch (IsolatedStorageException)
            {
                // The dialog is shown on the UI thread through a deferred call, and the exception
                // is not rethrown.
                FwUtils.RunInUiThread(
                   () =>
                   {
                       Deferred.Execute(
                           ()=>CommonDialogHelper.ShowDiskFullErrorDialog(okHandler, cancelHandler), 0);                        
                   });
            }
            finally
            {
                mutex.ReleaseMutex();
            }
              
        }

        /// <summary>
        /// Appends the stored items to the given list without clearing it first.
        /// </summary>
        public static void Read(IList<SearchHistoryItem> history)
        {
            try
            {
                mutex.WaitOne();
           
                using (var file =  IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // OpenOrCreate turns a missing file into an empty history instead of an error.
                    using (var stream = new IsolatedStorageFileStream(SEARCH_HISTORY_FILENAME, FileMode.OpenOrCreate, FileAccess.Read, file))
                    {                      
                        using (var reader = new StreamReader(stream))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                history.Add(new SearchHistoryItem(line));
                            }
                        }
                        
                    }
                }
            }
            catch (IsolatedStorageException)
            {
                // Unlike Save, the dialog is shown directly on the calling thread, and any items
                // already appended are discarded.
                CommonDialogHelper.ShowDiskFullErrorDialog(okHandler, cancelHandler);
                history.Clear();
            }

            finally
            {
                mutex.ReleaseMutex();
            }
            
        }
            
        public static void Delete()
        {
            try
            {
                mutex.WaitOne();

                using (var file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The file may be absent (nothing saved yet, or already deleted); then there
                    // is nothing to delete.
                    if (file.FileExists(SEARCH_HISTORY_FILENAME))
                    {
                        file.DeleteFile(SEARCH_HISTORY_FILENAME);
                    }
                }
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns true when the file is missing or contains no lines; it reads the whole history
        /// in order to count it.
        /// </summary>
        public static bool IsEmpty()
        {
            try
            {
                bool exist = false;
                mutex.WaitOne();

                using (var file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    exist = file.FileExists(SEARCH_HISTORY_FILENAME);
                    if (exist)
                    {
                        var searchList = new List<SearchHistoryItem>();
                        // If Read hits a storage error it clears the list, so the history is then
                        // reported as empty.
                        Read(searchList);
                        exist = searchList.Count > 0;
                    }                  
                }

                return !exist;
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
