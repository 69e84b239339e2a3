/*
 * Keeps an in-memory list of LocalVideoViewModel objects and builds new ones on demand, keyed by
 * file path. Both CreateVideoAsync overloads look up the path first and return any existing entry
 * instead of adding it again. Otherwise they resolve the navigation, location, dispatcher and
 * Mixpanel services from VMLocator, initialize a new view model with the given coordinates and
 * append it. The lookup methods return null for blank input or no match.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Threading.Tasks;
using Telnezo.Common.Exceptions;
using Telnezo.Common.Model;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using Telnezo.Common.ServicesDefinition.FileCache;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.Time;
using Telnezo.Services.Location;
using Telnezo.Services.MixPanel;
using Telnezo.ViewModels;
using Telnezo.ViewModels.Base;
using Windows.Storage;

namespace Telnezo.Services.Videos
{
    public class VideosService : IVideosService
    {
        public VideosService()
        {
            Videos = new List<LocalVideoViewModel>();
        }

        /// <summary>
        /// The private setter lets callers add to the list but not replace it, and the constructor
        /// sets it before any lookup.
        /// </summary>
        public List<LocalVideoViewModel> Videos
        { get; private set; }

        public LocalVideoViewModel GetVideoByPath(string path)
        {
            LocalVideoViewModel found = null;

            if (!string.IsNullOrWhiteSpace(path))
            {
                // If several entries share a path, the first one wins.
                found = Videos.Where(p => p.Model.Path == path).FirstOrDefault();
            }

            return found;
        }

        public LocalVideoViewModel GetVideoByName(string name)
        {
            LocalVideoViewModel found = null;

            if (!string.IsNullOrWhiteSpace(name))
            {
                // Compares against the view model's Name, which both create methods set from the
                // model or file name.
                found = Videos.Where(p => p.Name == name).FirstOrDefault();
            }

            return found;
        }

        public async Task<LocalVideoViewModel> CreateVideoAsync(VideoModel model, double latitude, double longitude)
        {
            var video = GetVideoByPath(model.Path);

            if (video ==  null) 
            {
                INavigationService navService = VMLocator.Instance.Resolve<INavigationService>();
                ILocationService locationService = VMLocator.Instance.Resolve<ILocationService>();
                IDispatcherService dispatcher = VMLocator.Instance.Resolve<IDispatcherService>();
                IMixpanelService mixpanel = VMLocator.Instance.Resolve<IMixpanelService>();

                video = new LocalVideoViewModel(model, navService, locationService, dispatcher, mixpanel);

                await video.InitializeAsync( latitude, longitude);
                // Only this overload resolves a civic address; the StorageFile overload stops
                // after InitializeAsync.
                await video.ResolveCivicAddress();

                video.Name = model.Name;

                // The video is added only after both awaits complete, so a failure in either one
                // leaves the list unchanged.
                Videos.Add(video);
            }

            return video;
        }

        public async Task<LocalVideoViewModel> CreateVideoAsync(StorageFile file, double latitude, double longitude)
        {
            LocalVideoViewModel video = null;

            try
            {
                video = GetVideoByPath(file.Path);

                if (video == null)
                {
                    VideoModel videoModel = new VideoModel();
                    videoModel.Name = file.Name;
                    videoModel.Path = file.Path;

                    INavigationService navService = VMLocator.Instance.Resolve<INavigationService>();
                    ILocationService locationService = VMLocator.Instance.Resolve<ILocationService>();
                    IDispatcherService dispatcher = VMLocator.Instance.Resolve<IDispatcherService>();
                    IMixpanelService mixpanel = VMLocator.Instance.Resolve<IMixpanelService>();

                    video = new LocalVideoViewModel(videoModel, navService, locationService, dispatcher, mixpanel);

                    await video.InitializeAsync(latitude, longitude);

                    video.Name = file.Name;
                    Videos.Add(video);
                }
            }
            catch (Exception)
            {
                // Any failure, including one thrown by InitializeAsync, becomes a null result,
                // whereas the VideoModel overload lets exceptions propagate.
                video = null;
            }

            return video;
        }
    }
}
