/*
 * Browses the application's isolated storage as a directory tree, keeping the current location as
 * a stack of directory names that OpenDirectory pushes and Back pops. CurrentPath rebuilds a
 * relative path from that stack, and GetContentsInDirectory lists the directories and then the
 * files at that path. HandleItem takes an index into a fresh listing, and either descends into a
 * directory or reads a file and passes its text to BaseRadioApplication.DisplayTextPage. Update
 * raises change notifications for "Contents" and "CurrentPath" plus UpdateEvent, so bound views
 * refresh after navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Log = Logger.Log;
using Mirovia.Radio;

namespace BaseRadioControllers.Controller
{
    public class FileSystemBrowserController : INotifyPropertyChanged
    {
        /// <summary>
        /// The application's user store; every existence check, listing and file open is resolved
        /// relative to it.
        /// </summary>
        private IsolatedStorageFile mRootFile;


        /// <summary>
        /// Holds single directory names, not full paths; the top is the innermost directory and an
        /// empty stack means the store root.
        /// </summary>
        private Stack<string> mPathHistory;


        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler UpdateEvent;

        public void Update()
        {

            OnPropertyChanged("Contents");

            OnPropertyChanged("CurrentPath");

            if(UpdateEvent!=null)
            {
                UpdateEvent(this, new EventArgs());
            }

        }


        #endregion
        public string CurrentPath
        {
            get
            {
                // Stack.ToArray yields the most recent push first, so the root-most name is last;
                // pushing "a" then "b" gives ["b","a"], which starts from "a" and combines "b" to
                // give "a\b".
                if(mPathHistory.Count > 0)
                {
                    string[] paths = mPathHistory.ToArray();
                    string str = paths[paths.Length - 1];

                    for (int i = paths.Length - 2; i >= 0; i--)
                    {
                        str = Path.Combine(str, paths[i]);

                        Log.Logger.Log("CurrPath:" + str);
                    }

                    return str;
                }
                else
                {
                    // Null stands for the root, and callers branch on it instead of combining with
                    // an empty string.
                    return null;
                }
            }
        }
        /// <summary>
        /// The ctor, gets the system root file.
        /// </summary>
        public FileSystemBrowserController()
        {
            mRootFile = IsolatedStorageFile.GetUserStoreForApplication();

            mPathHistory = new Stack<string>();

        }

        public bool OpenDirectory(string directory)
        {

            Log.Logger.Log("[File]DirectoryToOpen:" + directory);

            string currPath = CurrentPath;

            Log.Logger.Log("[File]CurrentPath:" + currPath);

            // The name is taken relative to the current location, while only the bare name is
            // pushed below, so CurrentPath can rebuild the full path later.
            string pathToOpen = currPath != null ? Path.Combine(currPath, directory) : directory;

            Log.Logger.Log("[File]PathToOpen:" + pathToOpen);

            bool retVal = mRootFile.DirectoryExists(pathToOpen);
         
            // On failure the stack is left unchanged; this method raises no notifications, so
            // callers must call Update themselves, as HandleItem does.
            if (retVal)
            {
                mPathHistory.Push(directory);

                return true;
            }
            else
            {
                Log.Logger.Log("[File]Directory Doesn't Exist");

                return false;
            }
        }


        public bool HandleItem(int index)
        {

            Log.Logger.Log("[FileBrowser]Handling Item");


            // The index is resolved against a listing taken now, so it must come from the same
            // directories-first ordering that GetContentsInDirectory returns.
            string[] contents = GetContentsInDirectory();
            if (contents != null && index >= 0 && index < contents.Length)
            {
                string item = contents[index];

                string path = CurrentPath;

                if (path != null)
                {
                    path = Path.Combine(path, item);
                }
                else
                {
                    path = item;
                }

                Log.Logger.Log("[FileBrowser]Handling Item " + path);

                // Directories are tested before files, so a name that is a directory is always
                // navigated into rather than read.
                if (mRootFile.DirectoryExists(path))
                {
                    bool retVal = OpenDirectory(item);

                    if (retVal)
                    {
                        Log.Logger.Log("[FileBrowser]Opened Directory");

                        Update();
                        return true;
                    }
                    else
                    {
                        Log.Logger.Log("[FileBrowser]Failed to Open Directory");

                        return false;
                    }
                }

                else if (mRootFile.FileExists(path))
                {
                    try
                    {
                        // The whole file is read as text into memory before it is displayed.
                        using (StreamReader reader = new StreamReader(mRootFile.OpenFile(path, FileMode.Open, FileAccess.Read)))
                        {
                            string fileContents = reader.ReadToEnd();

                            Log.Logger.Log(fileContents);

                            BaseRadioApplication.DisplayTextPage(path, fileContents);

                            return true;

                        }
                    }
                    catch (IsolatedStorageException e)
                    {
                        // An isolated-storage failure is only logged, and control falls through to
                        // the final return false; other exception types propagate to the caller.
                        Log.Logger.LogException(e);
                    }
                }

                else
                {
                    Log.Logger.Log("[FileBrowser]Item doesn't exist or isn't a directory");
                    return false;
                }

            }
            else
            {
                Log.Logger.Log("[FileBrowser]Index out of Bounds");
                return false;
            }

            return false;
        }

        public bool Back()
        {
            // At the root there is nothing to pop, so it returns false and raises no update.
            if (mPathHistory.Count > 0)
            {
                mPathHistory.Pop();

                Update();
                return true;
            }
            else
            {
                return false;
            }
        }


        public string[] GetContentsInDirectory()
        {
            string currPath = CurrentPath;

            string searchString = "*.*";
            int numFiles = 0;
            int numDirs = 0;

            if (currPath != null)
            {
                // At the root the bare "*.*" pattern lists the store root; otherwise the pattern
                // is scoped under the current path.
                searchString = Path.Combine(currPath, "*.*");
            }

            string[] dirContents = mRootFile.GetDirectoryNames(searchString);

            if (dirContents != null)
            {
                numDirs = dirContents.Length;

                Log.Logger.Log("[File]Found " + numDirs + " directories");
            }

            string[] fileContents = mRootFile.GetFileNames(searchString);

            if (fileContents != null)
            {
                numFiles = fileContents.Length;

                Log.Logger.Log("[File]Found " + numFiles + " files");
            }

            // Null is returned only when both listings are null; two empty arrays give an empty
            // array instead.
            if (fileContents == null && dirContents == null)
            {
                Log.Logger.Log("[File]Empty or Missing Directory");

                return null;
            }

            if (fileContents == null)
            {
                return dirContents;
            }

            if (dirContents == null)
            {
                return fileContents;
            }

            // Directories come first and files follow them; for example, 2 directories and 3 files
            // give 5 slots, with directories at 0–1 and files at 2–4.
            string[] result = new string[numFiles + numDirs];

            dirContents.CopyTo(result, 0);

            fileContents.CopyTo(result, numDirs);

            Log.Logger.Log("[File]Total " + result.Length + " Items in directory");

            return result;

        }
        protected void OnPropertyChanged(String name)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave a null handler to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }



    }
}
