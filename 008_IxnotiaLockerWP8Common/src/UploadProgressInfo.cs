/*
 * Progress snapshot for one upload batch, identified by BatchGuid, with its completed item count.
 */
using System;

namespace Ixnotia.Locker.WP8.Common
{
    public class UploadProgressInfo
    {
        public double PercentageProgress; //From 0 to 1
        public int BatchSize;
        public Guid BatchGuid;
        public int CompletedBatchItems;
    }
}
