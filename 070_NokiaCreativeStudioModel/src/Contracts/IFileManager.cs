/*
 * Abstracts file work for the editor. Callers can copy files as hidden, synchronously or
 * asynchronously, with an optional destination. To create files, replace file content or save a
 * master file, they pass an Action<Stream> that writes the bytes into the supplied stream. It also
 * covers temporary files, folder lookup, moving with a collision option, and deletion.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;

namespace Nokia.CreativeStudio.Model.Contracts
{
    public interface IFileManager
    {
        Task<string> CopyFileAsHiddenAsync(string sourcePath, string DestinationPath = null);
        
        string CopyFileAsHidden(string sourcePath, string destinationPath = null);

        Task SaveNewFileAsync(string path, Action<Stream> func);

        Task SaveNewFileAsync(string fileName, StorageFolder folder, Action<Stream> func, CreationCollisionOption option = CreationCollisionOption.GenerateUniqueName);

        Task ReplaceFileContentAsync(StorageFile file, Action<Stream> func);

        void ReplaceFileContent(string imagePath, Action<Stream> func);

        Task<StorageFile> CreateTempFileAsync(StorageFolder folder);

        Task<StorageFolder> GetFolderAsync(string path);

        Task MoveAndReplaceAsync(StorageFile sourceFile, StorageFolder destinationFolder, string fileName, NameCollisionOption collisionOption);

        Task DeleteFileAsync(string filePath);

        bool DeleteFile(string imagePath);

        void SaveMasterFile(string fileName, Action<Stream> func);
    }
}
