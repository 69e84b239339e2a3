/*
 * Writes, copies and deletes image files, keeping a sidecar master copy whose path is the image
 * path plus ".orig". Path-based work goes through the native FileHelper, whose integer status
 * codes are turned into IOException or a boolean, while folder-based work uses the asynchronous
 * StorageFile and StorageFolder calls. Callers pass an Action<Stream> that writes the encoded
 * image; the methods create, flush and dispose the stream around it. The class keeps no instance
 * state, and the static helpers derive related paths from the constants.
 */
using Nokia.CreativeStudio.Model.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nokia_CreativeStudio_Utils_Native;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Nokia.CreativeStudio.Model
{
    public class FileManager : IFileManager
    {
        #region Constants
        public const string JPEG_EXTENSION = ".jpg";
        public const string PNG_EXTENSION = ".png";
        /// <summary>
        /// Appended to the full file name, extension included, so "photo.jpg" has its master copy
        /// at "photo.jpg.orig".
        /// </summary>
        public const string MASTER_FILE_ID = ".orig";
        public const string NAR_EXTENSION = ".nar";
        /// <summary>
        /// The concatenation gives ".mp4.thm"; the thumbnail constant below gives ".mp4.tnl".
        /// </summary>
        public const string LIVING_IMAGES_EXTENSION = ".mp4" + ".thm";
        public const string LIVING_IMAGES_THUMB_EXTENSION = ".mp4" + ".tnl";
        public const string MASTER_FILE_ALT_ID = "__highres";
        public const string CINEMAGRAPH_IDENTIFIER = "Cinemagraph";
        public const string SMARTSHOOT_IDENTIFIER = "_Smart";
        /// <summary>
        /// Resolves to "__highres.jpg", the suffix FormHighressPath appends.
        /// </summary>
        public const string HIGRESS_EXTENSION = MASTER_FILE_ALT_ID + JPEG_EXTENSION;
        private const string TEMP_FILE = "CSTemp.dat";
        #endregion

        public static string FormHighressPath(string path)
        {
            // Drops only the last extension: "C:\pics\photo.png" gives
            // "C:\pics\photo__highres.jpg", and a name with no extension just gets the suffix
            // appended.
            var name = path.Remove(path.Length - Path.GetExtension(path).Length);
            return name + HIGRESS_EXTENSION;
        }

        public static string FormDotOrigPath(string path)
        {
            return path + MASTER_FILE_ID;
        }

        /// <summary>
        /// Async twin of CopyFileAsHidden; the native copy runs on the thread pool, and a failure
        /// status surfaces as an IOException when the task is awaited.
        /// </summary>
        public Task<string> CopyFileAsHiddenAsync(string sourcePath, string destinationPath = null)
        {
            if (destinationPath == null)
            {
                // With no destination, the master copy goes beside the source, at the source path
                // plus ".orig".
                destinationPath = sourcePath;
            }
            return Task.Run(() =>
            {
                var result = FileHelper.CopyFile(sourcePath, destinationPath + MASTER_FILE_ID);
                if (result != 0)
                {
                    // The native status code becomes the exception's HResult; zero is success for
                    // this helper.
                    throw new IOException("Copying HiddenFile failed", result);
                }
                return destinationPath + MASTER_FILE_ID;
            });
        }

        public string CopyFileAsHidden(string sourcePath, string destinationPath = null)
        {
            if (destinationPath == null)
            {
                destinationPath = sourcePath;
            }

            var result = FileHelper.CopyFile(sourcePath, destinationPath + MASTER_FILE_ID);
            if (result != 0)
            {
                throw new IOException("Copying HiddenFile failed", result);
            }
            return destinationPath + MASTER_FILE_ID;

        }

        public async Task<StorageFile> CreateTempFileAsync(StorageFolder folder)
        {
            // A fixed name with ReplaceExisting means each folder holds one temp file, and a
            // second call overwrites the file from the first.
            return await folder.CreateFileAsync(TEMP_FILE, CreationCollisionOption.ReplaceExisting);
        }

        public async Task SaveNewFileAsync(string path, Action<Stream> func)
        {
            var folder = await GetFolderAsync(path);
            var fileName = System.IO.Path.GetFileName(path);
            // The new file may not get the requested name, since CreateFileAsync picks a unique
            // one when that name already exists.
            await CreateFileAsync(fileName, folder, func);
        }

        public Task SaveNewFileAsync(string fileName, StorageFolder folder, Action<Stream> func, CreationCollisionOption option)
        {
            return CreateFileAsync(fileName, folder, func);
        }

        public void SaveMasterFile(string fileName, Action<Stream> func)
        {
            using (var ms = new MemoryStream())
            {
                // The whole image is buffered in memory, so func must write all content before
                // returning; the native writer then gets the buffer in one call.
                func(ms);
                var bytes = ms.ToArray();
                var result = FileHelper.WriteFile(bytes, 0, bytes.Length, fileName + MASTER_FILE_ID);
                if (result != 0)
                {
                    throw new IOException("Saving MasterFile failed", result);
                }
            }
        }

        /// <summary>
        /// OpenStreamForWriteAsync does not truncate, so the stream is emptied before func writes.
        /// </summary>
        public async Task ReplaceFileContentAsync(StorageFile file, Action<Stream> func)
        {
            using (var stream = await file.OpenStreamForWriteAsync())
            {
                stream.SetLength(0);
                func(stream);
                stream.Flush();
            }
        }

        /// <summary>
        /// Encodes into memory first so the file is opened only after func succeeds. The file is
        /// truncated on open, so no old bytes remain after a shorter image.
        /// </summary>
        public void ReplaceFileContent(string imagePath, Action<Stream> func)
        {
            using (var ms = new MemoryStream())
            {
                func(ms);
                // CopyTo starts at the current position, which func leaves at the end; without
                // rewinding nothing would be copied and the file would be left empty.
                ms.Position = 0;
                using (var fs = File.Create(imagePath))
                {
                    ms.CopyTo(fs);
                    fs.Flush();
                }
            }
        }

        public Task<StorageFolder> GetFolderAsync(string path)
        {
            // Takes the directory part of a file path; the file name part is not used here.
            return StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(path)).AsTask();
        }

        public Task MoveAndReplaceAsync(StorageFile sourceFile, StorageFolder destinationFolder, string fileName, NameCollisionOption option)
        {
            return sourceFile.MoveAsync(destinationFolder, fileName, option).AsTask();
        }

        public bool DeleteFile(string imagePath)
        {
            // Unlike CopyFile and WriteFile, which signal success with zero, DeleteImage signals
            // success with 1; any other status gives false and no exception.
            if (FileHelper.DeleteImage(imagePath) == 1)
                return true;
            return false;
        }

        private async Task CreateFileAsync(string fileName, StorageFolder folder, Action<Stream> func)
        {
            // GenerateUniqueName never overwrites: if "a.jpg" already exists, the new file gets a
            // different, system-chosen name.
            var fil = await folder.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName);
            // The using block disposes the stream even if func throws, which closes the file but
            // leaves whatever was written so far.
            using (var stream = await fil.OpenStreamForWriteAsync())
            {
                func(stream);
                stream.Flush();
            }
        }

        public async Task DeleteFileAsync(string filePath)
        {
            // The existence check turns a missing path into a no-op instead of a lookup failure
            // from GetFileFromPathAsync.
            if (File.Exists(filePath) == true)
            {
                var file = await StorageFile.GetFileFromPathAsync(filePath);
                if (file != null)
                    await file.DeleteAsync();
            }
        }
    }
}
