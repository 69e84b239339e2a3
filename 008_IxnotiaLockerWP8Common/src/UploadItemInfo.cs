/*
 * Carries what is needed to queue one upload: path, creation time, and optionally size and
 * cellular permission; the two-argument constructor leaves Size null and IsAllowCellular false.
 */
using System;

namespace Ixnotia.Locker.WP8.Common
{
    public class UploadItemInfo
    {
        public string Path;
        public DateTimeOffset DateCreated;
        public bool IsAllowCellular;
        public ulong? Size;
        public UploadItemInfo(string path, DateTimeOffset dateCreated)
        {
            this.Path = path;
            this.DateCreated = dateCreated;
        }
        public UploadItemInfo(string path, DateTimeOffset dateCreated, ulong size, bool isAllowCellular = false)
        {
            this.Path = path;
            this.DateCreated = dateCreated;
            this.Size = size;
            this.IsAllowCellular = isAllowCellular;
        }
    }
}
