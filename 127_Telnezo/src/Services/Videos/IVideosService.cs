/*
 * Declares the local video list, lookups by path or name, and asynchronous creation of a video
 * view model from a StorageFile or a VideoModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telnezo.Common.Model;
using Telnezo.ViewModels;
using Windows.Storage;

namespace Telnezo.Services.Videos
{
    public interface IVideosService
    {
        List<LocalVideoViewModel> Videos { get; }

        LocalVideoViewModel GetVideoByPath(string path);

        LocalVideoViewModel GetVideoByName(string name);

        /// <summary>
        /// Coordinates default to double.NaN; NaN never equals itself, so checks for omitted
        /// coordinates must use double.IsNaN.
        /// </summary>
        Task<LocalVideoViewModel> CreateVideoAsync(StorageFile file, double latitude = double.NaN, double longitude = double.NaN);

        Task<LocalVideoViewModel> CreateVideoAsync(VideoModel model, double latitude = double.NaN, double longitude = double.NaN);

    }
}
