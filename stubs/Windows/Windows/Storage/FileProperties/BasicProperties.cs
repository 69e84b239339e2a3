// Stand-in for the phone's Windows.Storage.FileProperties.BasicProperties (Windows Runtime): a file's size and times as the file system gives them.
using System;
using System.IO;

namespace Windows.Storage.FileProperties
{
    public sealed class BasicProperties
    {
        internal BasicProperties(FileSystemInfo info)
        {
            FileInfo file = info as FileInfo;
            Size = file != null ? (ulong)file.Length : 0;
            DateModified = new DateTimeOffset(info.LastWriteTime);
            ItemDate = new DateTimeOffset(info.CreationTime);
        }

        public ulong Size { get; private set; }

        public DateTimeOffset DateModified { get; private set; }

        public DateTimeOffset ItemDate { get; private set; }
    }
}
