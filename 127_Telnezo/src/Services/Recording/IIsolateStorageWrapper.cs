/*
 * Declares storage helpers that track the last file's name, path and full path, check free space
 * and create the directory.
 */
namespace Telnezo.Services.Recording
{
    public interface IIsolateStorageWrapper
    {
        string LastFileName { get; set; }

        string LastFilePath { get; set; }

        string LastCompletePath { get; set; }

        bool EnoughFreeSpace();

        string GetLastFileName();

        void CreateDirectoryIfNotExist();
    }
}
