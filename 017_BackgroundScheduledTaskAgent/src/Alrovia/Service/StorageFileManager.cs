/*
 * Reads and writes files under one folder prefix through the IsolatedStorageFileEx helper, and
 * picks the format from the type argument T. Stream and byte[] values are stored as raw bytes, and
 * any other type goes through XmlSerializerHelper. Every file access on an instance runs through
 * its single helper object in the same sequence: check existence, open, read or write, close. Each
 * successful write records the full path in a per-instance list, and that list is what
 * RemoveAllStoragedFiles deletes. A static CopyDirectory works on ordinary directories through
 * System.IO instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Resources;
using Alrovia.Foundation.IO;

namespace Alrovia.Service
{
    #region StorageFileManager
    public class StorageFileManager
    {
        private const string _storagedFilesFileName = "storagedFilesFileName.bin";

        /// <summary>
        /// Folder prefix that file names are appended to as plain strings, so it is expected to end
        /// in a separator, e.g. "service\" + "a.bin" gives "service\a.bin".
        /// </summary>
        private string _currentStorageFolder;

        /// <summary>
        /// Full paths written by this instance. Each save adds an entry even if the path is already
        /// listed, and the list is not shared with other instances for the same folder.
        /// </summary>
        List<string> _storagedFiles = new List<string>();

        /// <summary>
        /// One helper per instance, reused for every open, read or write, and close sequence below.
        /// </summary>
        IsolatedStorageFileEx _isolatedStorageFileEx = new IsolatedStorageFileEx();

        public StorageFileManager(string storageFolder)
        {
            _currentStorageFolder = storageFolder;
        }

        /// <summary>
        /// Throws ArgumentException when the name or the folder is null or empty. No separator is
        /// inserted between the folder and the file name.
        /// </summary>
        private string GetFileFullPath(string fileName)
        {
            if (fileName == null || fileName.Length == 0)
            {
                throw new ArgumentException("fileName is not valid.");
            }

            if (_currentStorageFolder == null || _currentStorageFolder.Length == 0)
            {
                throw new ArgumentException("currentStorageFolder is not valid");
            }

            string fileFullPath = _currentStorageFolder + fileName;
            return fileFullPath;
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when the file is missing or
        /// cannot be opened. The result is typed object, so callers cast it themselves.
        /// </summary>
        public object ReadFile<T>(string fileName)
        {
            object objRead = default(T);

            string fileFullPath = GetFileFullPath(fileName);

            // read file base on data type
            if(typeof(T) == typeof(Stream) || typeof(T).IsSubclassOf(typeof(Stream)))
            {
                // Any Stream type, including subclasses, gets back a MemoryStream from ReadStream,
                // whatever subtype was asked for.
                objRead = ReadStream(fileFullPath);
            }
            else if (typeof(T) == typeof(byte[]))
            {
                objRead = ReadByteArray(fileFullPath);
            }
            else
            {
                // open file
                if (_isolatedStorageFileEx.FileExists(fileFullPath))
                {
                    // If Open returns false, objRead keeps its default value.
                    if (_isolatedStorageFileEx.Open(fileFullPath, FileMode.Open))
                    {
                        // get file length
                        long fileSize = _isolatedStorageFileEx.Length();
                        // The whole file is buffered in one array, and Read takes an int count,
                        // hence the cast of the length.
                        byte[] fileData = new byte[fileSize];

                        //read file
                        _isolatedStorageFileEx.Read(fileData, 0, (int)fileSize);
                        //close file
                        _isolatedStorageFileEx.Close();

                        // Deserialization runs from memory after Close, so the file is no longer
                        // open while the XML is parsed.
                        MemoryStream memoryStream = new MemoryStream(fileData);

                        // deserial file object
                        objRead = XmlSerializerHelper.Deserialize<T>(memoryStream);
                    }
                }
            }

            return objRead;
        }

        /// <summary>
        /// Returns false only when saveData is null. Every other path returns true, including when
        /// the file could not be opened.
        /// </summary>
        public bool SaveFile<T>(T saveData, string fileName)
        {
            // The cast to object lets the null check compile for an unconstrained T; a value-type
            // T is never null here.
            if(null == (object)saveData)
            {
                return false;
            }

            string fileFullPath = GetFileFullPath(fileName);

            // read file base on data type
            if (typeof(T) == typeof(Stream) || typeof(T).IsSubclassOf(typeof(Stream)))
            {
                return SaveStream(saveData as Stream, fileFullPath);
            }            
            else if (typeof(T) == typeof(byte[]))
            {
                return SaveByteArray(saveData as byte[], fileFullPath);
            }
            else
            {
                // save file
                MemoryStream memoryStream = XmlSerializerHelper.Serialize<T>(saveData) as MemoryStream;

                // The serialized stream is rewound so the copy into data starts at its first byte.
                memoryStream.Position = 0;
                byte[] data = new byte[memoryStream.Length];
                memoryStream.Read(data, 0, data.Length);
                if (null != data)
                {
                    // delete file if existed
                    if (_isolatedStorageFileEx.FileExists(fileFullPath))
                    {
                        // Any existing file is deleted before it is recreated with
                        // FileMode.Create.
                        _isolatedStorageFileEx.DeleteFile(fileFullPath);
                    }

                    // open file
                    if (_isolatedStorageFileEx.Open(fileFullPath, FileMode.Create))
                    {
                        //write file
                        _isolatedStorageFileEx.Write(data, 0, data.Length);

                        //close file
                        _isolatedStorageFileEx.Close();

                        // The path is recorded only when Open succeeded, so RemoveAllStoragedFiles
                        // can later delete it.
                        _storagedFiles.Add(fileFullPath);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be opened; otherwise returns a new
        /// MemoryStream over the file's bytes, positioned at 0.
        /// </summary>
        private Stream ReadStream(string fileFullPath)
        {
            Stream memoryStream = null;

            // open file
            if (_isolatedStorageFileEx.FileExists(fileFullPath))
            {
                if (_isolatedStorageFileEx.Open(fileFullPath, FileMode.Open))
                {
                    // get file length
                    long fileSize = _isolatedStorageFileEx.Length();
                    byte[] fileData = new byte[fileSize];

                    //read file
                    _isolatedStorageFileEx.Read(fileData, 0, (int)fileSize);
                    //close file
                    _isolatedStorageFileEx.Close();

                    memoryStream = new MemoryStream(fileData);
                }
            }

            return memoryStream;
        }

        /// <summary>
        /// Sets Position on the caller's stream to 0 and reads it to the end, so the stream must be
        /// seekable and is left at its end.
        /// </summary>
        private bool SaveStream(Stream saveStream, string fileFullPath)
        {
            if (null == (object)saveStream)
            {
                return false;
            }

            saveStream.Position = 0;
            byte[] data = new byte[saveStream.Length];
            saveStream.Read(data, 0, data.Length);
            if (null != data)
            {
                // delete file if existed
                if (_isolatedStorageFileEx.FileExists(fileFullPath))
                {
                    _isolatedStorageFileEx.DeleteFile(fileFullPath);
                }

                // open file
                if (_isolatedStorageFileEx.Open(fileFullPath, FileMode.Create))
                {
                    //write file
                    _isolatedStorageFileEx.Write(data, 0, data.Length);

                    //close file
                    _isolatedStorageFileEx.Close();

                    _storagedFiles.Add(fileFullPath);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for a missing or unopenable file; an existing empty file yields a
        /// zero-length array.
        /// </summary>
        private byte[] ReadByteArray(string fileFullPath)
        {
            byte[] fileData = null;

            // open file
            if (_isolatedStorageFileEx.FileExists(fileFullPath))
            {
                if (_isolatedStorageFileEx.Open(fileFullPath, FileMode.Open))
                {
                    // get file length
                    long fileSize = _isolatedStorageFileEx.Length();
                    fileData = new byte[fileSize];

                    //read file
                    _isolatedStorageFileEx.Read(fileData, 0, (int)fileSize);
                    //close file
                    _isolatedStorageFileEx.Close();
                }
            }

            return fileData;
        }

        private bool SaveByteArray(byte[] saveBytes, string fileFullPath)
        {
            if (null == saveBytes)
            {
                return false;
            }

            // delete file if existed
            if (_isolatedStorageFileEx.FileExists(fileFullPath))
            {
                _isolatedStorageFileEx.DeleteFile(fileFullPath);
            }

            // open file
            if (_isolatedStorageFileEx.Open(fileFullPath, FileMode.Create))
            {
                //write file
                _isolatedStorageFileEx.Write(saveBytes, 0, saveBytes.Length);

                //close file
                _isolatedStorageFileEx.Close();

                _storagedFiles.Add(fileFullPath);
            }

            return true;
        }

        /// <summary>
        /// The list entry is removed only when the file still exists on disk.
        /// </summary>
        public void RemoveStoragedFile(string fileName)
        {
            string fileFullPath = GetFileFullPath(fileName);

            // delete file if existed
            if (_isolatedStorageFileEx.FileExists(fileFullPath))
            {
                _isolatedStorageFileEx.DeleteFile(fileFullPath);
                _storagedFiles.Remove(fileFullPath);   
            }
        }

        /// <summary>
        /// Loops over a copy because entries are removed inside the loop, and removing from the
        /// list being enumerated would make foreach throw.
        /// </summary>
        public void RemoveAllStoragedFiles()
        {
            // delete file if existed
            foreach (string fullPathFileName in new List<string>(_storagedFiles))
            {
                if (_isolatedStorageFileEx.FileExists(fullPathFileName))
                {
                    _isolatedStorageFileEx.DeleteFile(fullPathFileName);
                    _storagedFiles.Remove(fullPathFileName);
                }
            }
        }

        public async Task<object> ReadFileAsync<T>(string fileName)
        {
            object objRead = await Task.Run(() => { return default(T); });
            return objRead;
        }

        public async Task<bool> SaveFileAsync<T>(T saveData, string fileName)
        {
            await Task.Run(() => false);
            return true;
        }

        /// <summary>
        /// The source is an already complete path (no folder prefix), while the target name is
        /// placed in this folder. The result of SaveStream is not checked, so this returns true
        /// even when the source is missing and ReadStream returned null.
        /// </summary>
        public bool CopyFileFromStorage(string newFileName, string fromFileFullPath)
        {
            Stream memoryStream = this.ReadStream(fromFileFullPath);
            string toFileFullPath = this.GetFileFullPath(newFileName);
            this.SaveStream(memoryStream, toFileFullPath);

            return true;
        }

        /// <summary>
        /// Copies recursively on the regular file system, overwriting files of the same name.
        /// Returns false when the source directory does not exist.
        /// </summary>
        public static bool CopyDirectory(string srcDir, string destDir)
        {
            DirectoryInfo di1      = new DirectoryInfo(srcDir);
            DirectoryInfo destInfo =new  DirectoryInfo(destDir);

            // Both paths are trimmed and given one trailing separator before the prefix test, so
            // "C:\a\b\" starts with "C:\a\" and throws, while "C:\ab\" does not. A destination
            // equal to the source also throws. The comparison ignores case.
            if ((destInfo.FullName.TrimEnd('\\', '/') + Path.DirectorySeparatorChar).StartsWith(di1.FullName.TrimEnd('\\', '/') + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw (new Exception("forbid copying files from parent Directory to child Directory！"));
            }

            if(!di1.Exists)
            {
                return false; 
            }

            if (!destInfo.Exists)
            {
                // The destination is created before copying, including at each nested level
                // through the recursive call.
                destInfo.Create();
            }

            //Copy all the files & Replaces any files with the same name
            FileInfo[] files = di1.GetFiles();
            for (int j = 0; j < files.Length; j++)
            {
                // Only the files at this level are copied here; subfolders are handled by the
                // recursion below, which repeats the parent/child check for each pair.
                System.IO.File.Copy(files[j].FullName, destInfo.FullName + @"\" + files[j].Name, true);
            }

            //Copy the subdirectories.
            DirectoryInfo[] subDirs = di1.GetDirectories();
            for (int j = 0; j < subDirs.Length; j++)
            {
                CopyDirectory(subDirs[j].FullName, destInfo.FullName + @"\" + subDirs[j].Name);
            }

            return true; 
        }

        public bool IsFileExist(string fileName)
        {
            string fileFullPath = GetFileFullPath(fileName);
            return _isolatedStorageFileEx.FileExists(fileFullPath);
        }

        /// <summary>
        /// Returns the folder prefix, including its trailing separator when built by
        /// StorageFolders.
        /// </summary>
        public override string ToString()
        {
            return _currentStorageFolder;
        }
    }
    #endregion
}
