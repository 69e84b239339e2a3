/*
 * Declares one asynchronous call that returns the gallery's videos as VideoModel items.
 */
using System.Collections.Generic;
using Windows.Storage;
using Telnezo.Common.Model;
using System.Threading.Tasks;

namespace Telnezo.Services.Gallery
{
    public interface IGalleryService
    {
        Task<IList<VideoModel>> GetVideosFromGallery();
    }
}
