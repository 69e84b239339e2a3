/*
 * Pairs a creation timestamp with a 64-bit file size as public fields.
 */
using System;

namespace Nokia.SpamFilter.DataAccess
{
    public struct FileAttribute
    {
        public DateTime CreateTime;
        public Int64 Filesize;
    }
}
