/*
 * Contract for a disposable file store addressed by string paths. It covers opening streams in
 * several modes, checking and deleting files and directories, cleaning up cache files by key or by
 * age in minutes, building unique temp paths from a Uri, and checking free space.
 */
using System;
using System.IO;

namespace Ixnotia.Locker.Interfaces
{
    public interface IStorageProvider : IDisposable
    {
        bool FileExists(string path);
        Stream OpenFile(string path);
        Stream OpenFileReadWrite(string path);
        Stream OpenFileAppendWrite(string path);
        Stream CreateFile(string path);
        Stream OpenOrCreateFile(string path);
        bool DirectoryExists(string path);
        void CreateDirectory(string dir);
        void DeleteDirectory(string dir);
        void DeleteFile(string path);
        DateTime GetCreationTime(string path);
        void DeleteCommonListFiles(string dir, string cacheKey);
        string GetUniqueTempPathFromUri(string dir, string cacheKey, Uri uri, string fileType);
        void DeleteDeadFiles(string dir, int timeToLiveMinutes);
        bool HasRoomFor(double length);
        /// <summary>
        /// The padding defaults to 0x20000, that is 131072.
        /// </summary>
        bool RequestRoomFor(double length, double padding = 0x20000);
        Stream OpenFileAppendWriteShared(string path);
    }
}
