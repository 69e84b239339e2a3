/*
 * Declares one async query returning device media items for upload, given a DateTimeOffset and a
 * take count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace Ixnotia.Locker.WP8.Common.EasyUpload
{
    public interface IDeviceMediaItemRepository
    {
        Task<IEnumerable<IDeviceMediaItem>> GetDeviceMediaItemsForUpload(DateTimeOffset latestEasyUploadDateTimeOffset, int take);
    }
}
