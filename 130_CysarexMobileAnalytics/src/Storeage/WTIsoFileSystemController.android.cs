/*
 * Provides the isolated-storage versions of the file-system and key-value controllers through
 * static factory methods. The file-system controller wraps the per-user application store and uses
 * a serializer to turn objects into file contents and back. Each public operation runs under one
 * per-instance lock and catches its own storage errors, logging them and returning null or nothing
 * instead of throwing; only the argument checks throw. Listing goes through static helpers that
 * walk directories recursively and return paths relative to the requested root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using Cysarex.Mobile.Analytics.Storage.Serialization;

namespace Cysarex.Mobile.Analytics.Storeage
{
    public class WTFileSystemControllerFactory
    {
        /// <summary>
        /// The serializer passed in sets the on-disk format for every file this controller reads or
        /// writes.
        /// </summary>
        public static IWTFileSystemController createFSController(IWTSerializer WTSerializer)
        {
            return new WTIsoFileSystemController(WTSerializer);
        }

        public static Storage.FileSystem.IWTKVPController createKVPController(string UID)
        {
            return new Storage.FileSystem.WTIsoKVPController(UID);
        }
    }

    public class WTIsoFileSystemController : IWTFileSystemController
    {
        /// <summary>
        /// Per-instance, so two controllers over the same store do not lock each other out.
        /// </summary>
        private readonly object padlock = new object();
        private IsolatedStorageFile store;
        private Storage.Serialization.IWTSerializer serializer;

        public WTIsoFileSystemController(Storage.Serialization.IWTSerializer WTSerializer)
        {
            this.store = IsolatedStorageFile.GetUserStoreForApplication();
            this.serializer = WTSerializer;
        }

        public void RmFile(String filename = "")
        {
            // A null or empty name returns without touching the store.
            if (String.IsNullOrEmpty(filename))
            {
                return;
            }
            lock (padlock)
            {
                try
                {
                    // The existence check first makes removing a missing file a silent no-op.
                    if (this.store.FileExists(filename))
                    {
                        this.store.DeleteFile(filename);
                    }
                }
                catch (ThreadAbortException ex)
                {
                    //this is a special exception which is caught if the user stops the app
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our RemoveFile() call.");
                }
                catch (Exception ex)
                {
                    WTLogger.e("RmFile(): Unknown IsolatedStoreage error", ex);
                }
            }
        }

        public void MkDir(String directoryName = "")
        {
            if (String.IsNullOrEmpty(directoryName))
            {
                return;
            }
            lock (padlock)
            {
                try
                {
                    // The trailing slash makes GetDirectoryName keep the last segment:
                    // "Cysarex/EvtQs" becomes "Cysarex/EvtQs/", whose directory name is
                    // "Cysarex/EvtQs". Without the slash the result would be the parent,
                    // "Cysarex".
                    if (!directoryName.EndsWith("/"))
                    {
                        directoryName += "/";
                    }
                    string dir = GetDirectoryName(directoryName);
                    if (!this.store.DirectoryExists(dir))
                    {
                        this.store.CreateDirectory(dir);
                    }
                }
                catch (ThreadAbortException ex)
                {
                    //this is a special exception which is caught if the user stops the app
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our MakeDir() call.");
                }
                catch (Exception ex)
                {
                    WTLogger.e("MkDir(): Unknown IsolatedStoreage error", ex);
                }
            }
        }

        public List<string> LsFiles(String rootdir = "", String pattern = "*", bool recursive = false)
        {
            // Stays null if listing fails, so callers must handle null as well as an empty list.
            List<string> rvalue = null;
            lock (padlock)
            {
                try
                {
                    rvalue = GetAllFiles(rootdir, pattern, recursive, this.store);
                }
                catch (ThreadAbortException ex)
                {
                    //this is a special exception which is caught if the user stops the app
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our GetAllFiles() call.");
                }
                catch (Exception ex)
                {
                    WTLogger.e("LsFiles(): Unknown IsolatedStoreage error", ex);
                }
            }
            return rvalue;
        }

        public List<string> LsDir(String rootdir = "", String pattern = "*", bool recursive = false)
        {
            // As with LsFiles, an error leaves the result null.
            List<string> rvalue = null;
            lock (padlock)
            {
                try
                {
                    rvalue = GetAllDirectories(rootdir, pattern, recursive, this.store);
                }
                catch (ThreadAbortException ex)
                {
                    //this is a special exception which is caught if the user stops the app
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our GetAllDirectories() call.");
                }
                catch (Exception ex)
                {
                    WTLogger.e("LsDir(): Unknown IsolatedStoreage error", ex);
                }
            }
            return rvalue;
        }

        public void SerializeClassToFile(Object toSave, String filename)
        {
            if (toSave == null)
            {
                throw new WTInvalidArgumentException("no object given to save.");
            }
            if (String.IsNullOrEmpty(filename))
            {
                throw new WTInvalidFilenameException("Filename is null or empty.");
            }
            lock (padlock)
            {
                try
                {
                    // FileMode.Create truncates an existing file, so each save replaces the
                    // previous contents entirely.
                    using (IsolatedStorageFileStream FileStream = new IsolatedStorageFileStream(filename, FileMode.Create, this.store))
                    {
                        this.serializer.WriteObject((Stream)FileStream, toSave);
                    }
                }
                catch (ThreadAbortException ex)
                {
                    //this is a special exception which is caught if the user stops the app
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our Save() call.");
                }
                catch (Exception ex)
                {
                    // A failed write is only logged, so the caller gets no signal that the save
                    // did not happen.
                    WTLogger.e("Save(): Unknown IsolatedStoreage error", ex);
                }
            }
        }

        public Object DeserializeClassFromFile(String filename, Action<Exception, String> exceptionHandler)
        {
            if (String.IsNullOrEmpty(filename))
            {
                throw new WTInvalidFilenameException("Filename is null or empty.");
            }
            // Stays null when the file is missing or reading fails, and also when the serializer
            // itself returns null.
            Object ObjOutput = null;
            lock (padlock)
            {
                try
                {
                    using (IsolatedStorageFileStream FileStream = new IsolatedStorageFileStream(filename, FileMode.Open, FileAccess.Read, this.store))
                    {
                        ObjOutput = this.serializer.ReadObject(FileStream);
                    }
                }
                catch (ThreadAbortException ex)
                {
                    //this is a special exception which is caught if the user stops the app
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our LoadFromStream() call.");
                }
                catch (FileNotFoundException ex)
                {
                    // This is OK, and can happen on the first time a file is let's say... saved.  Happens all the time.
                    WTLogger.e("DataStore.Load(): File not found exception, for filename (" + filename + ")");
                }
                catch (Exception ex)
                {
                    // Other errors go to the caller's handler, with the filename, when a handler
                    // is given; otherwise they are logged. In both cases the method returns null.
                    if (exceptionHandler != null)
                    {
                        exceptionHandler.Invoke(ex, filename);
                    }
                    else
                    {
                        WTLogger.e("DataStore.Load()", ex);
                    }
                }
            }
            return ObjOutput;
        }

        // Helper method returns complete directory name
        public static List<string> GetAllDirectories(String rootdir, String pattern, bool recursive, IsolatedStorageFile storeFile)
        {
            // Works out the prefix for recursive calls. Rootdir "Cysarex/" gives "Cysarex/", but
            // "Cysarex" without the slash gives "" because GetDirectoryName drops the last
            // segment, so roots should end in a slash.
            string currentDir = GetDirectoryName(rootdir);
            if (currentDir != "")
            {
                currentDir += "/";
            }
            // The top-level query uses rootdir and pattern as given, and the pattern applies only
            // at this level; deeper levels always use "*".
            List<string> dirs = new List<string>(storeFile.GetDirectoryNames(rootdir + pattern));
            if (recursive)
            {
                // count is cached and advanced by hand because children are inserted into dirs
                // while the loop walks it.
                for (int i = 0, count = dirs.Count; i < count; i++)
                {
                    string currRoot = dirs[i] + "/";
                    // The recursive call gets a path ending in "/", so GetDirectoryName at the
                    // next level keeps that path whole.
                    List<String> moreDirs = GetAllDirectories(currentDir + currRoot, "*", true, storeFile);
                    for (int j = 0; j < moreDirs.Count; j++)
                    {
                        moreDirs[j] = currRoot + moreDirs[j];
                    }
                    // Children go right after their parent, prefixed with the parent's relative
                    // name, and i skips past them because the recursive call already walked them.
                    // For root A containing B, the list becomes ["A", "A/B"].
                    dirs.InsertRange(i + 1, moreDirs);
                    i += moreDirs.Count;
                    count += moreDirs.Count;
                }
            }
            return dirs;
        }

        public static List<string> GetAllFiles(String rootdir, String pattern, bool recursive, IsolatedStorageFile storeFile)
        {
            // Only the file-name part of pattern is reused in subdirectories; any directory part
            // of it applies to the top level alone.
            string filename = GetFileName(pattern);
            string currentDir = GetDirectoryName(rootdir);
            if (currentDir != "")
            {
                currentDir += "/";
            }
            // Top-level entries are bare file names, and the recursive results below get their
            // relative directory prepended.
            List<string> files = new List<string>(storeFile.GetFileNames(currentDir + pattern));
            if (recursive)
            {
                foreach (string dir in GetAllDirectories(rootdir, "*", true, storeFile))
                {
                    // For example, with rootdir "Cysarex/" and pattern "*", file Q001 in
                    // subdirectory EvtQs is listed as "EvtQs/Q001".
                    foreach (string file in storeFile.GetFileNames(currentDir + dir + "/" + filename))
                    {
                        files.Add(dir + "/" + file);
                    }
                }
            }
            return files;
        }

        private static String GetDirectoryName(String dir)
        {
            // Null or empty maps to "", so callers can concatenate the result and compare it
            // against "" without a null check.
            if (String.IsNullOrEmpty(dir))
            {
                return "";
            }
            return System.IO.Path.GetDirectoryName(dir);
        }

        private static String GetFileName(String file)
        {
            if (String.IsNullOrEmpty(file))
            {
                return "";
            }
            return System.IO.Path.GetFileName(file);
        }

    }
}
