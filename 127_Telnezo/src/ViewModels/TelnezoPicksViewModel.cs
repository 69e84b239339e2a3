/*
 * Backs a page of trending movie picks. Construction starts an asynchronous fetch of trending
 * movies, wraps each returned cut in a VideoInfoViewModel and publishes the list through
 * VideoInfoCollection, with IsBusy set for the duration of the load. When the list is not empty,
 * its first item also updates the tile. Selecting an item opens that movie's detail page, and the
 * more-movies command opens the popular movies list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Response;
using Telnezo.Common.Controllers;
using Telnezo.Common.Enums;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.Tile;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Services.MixPanel;

namespace Telnezo.ViewModels
{
    public class TelnezoPicksViewModel : VMBase
    {
        INavigationService navService;
        ITransientStateService transientService;
        IResourcesService resourceService;
        ITileService tileService;
        IMixpanelService mixService;
        /// <summary>
        /// Starts as an empty list so the view can bind before loading finishes; Initialize
        /// replaces it through the property setter rather than adding to it.
        /// </summary>
        List<VideoInfoViewModel> videoInfoCollection = new List<VideoInfoViewModel>();
        List<VideoInfoViewModel> videoInfoExtendCollection = new List<VideoInfoViewModel>();

        readonly DelegateCommand moreMoviesCommand;
        public ICommand MoreMoviesCommand
        {
            get { return moreMoviesCommand; }
        }

        public List<VideoInfoViewModel> VideoInfoCollection
        {
            get { return videoInfoCollection; }
            set
            {
                videoInfoCollection = value;
                RaisePropertyChanged("VideoInfoCollection");
            }
        }

        VideoInfoViewModel selectedItem;
        public VideoInfoViewModel SelectedItem
        {
            get { return selectedItem; }
            // Setting any non-null item that has a current video model navigates right away, so
            // setting null clears the selection without leaving the page.
            set
            {
                selectedItem = value;
                RaisePropertyChanged("SelectedItem");
                if (selectedItem != null && selectedItem.CurrentVideoModel != null && this.navService != null)
                {
                    this.navService.NavigateToMovieDetailPage(selectedItem.MovieID);
                }
            }
        }

        int maxVideos;

        public TelnezoPicksViewModel(INavigationService navService, ITransientStateService transientService, IResourcesService resourceService, ITileService tileService, IMixpanelService mixService)
        {
            this.navService = navService;
            this.transientService = transientService;
            this.resourceService = resourceService;
            this.tileService = tileService;
            this.mixService = mixService;

            this.moreMoviesCommand = new DelegateCommand(MoreMoviesCommandExcute);

            // Not awaited, so the constructor returns while the fetch is still running and
            // VideoInfoCollection stays empty until it completes.
            Initialize();
        }

        public async Task Initialize()
        {
            IsBusy = true;
            var client = TelnezoClientFactory.Client;
            var v_response = await client.GetTrendingMoviesAsync();

            // This local list shadows the field, so a null, failed or cut-less response still
            // publishes an empty list instead of leaving stale items.
            var videoInfoCollection = new List<VideoInfoViewModel>();
            if (v_response != null && v_response.IsSuccess)
            {
                var cuts = v_response.Cuts;
                if (cuts != null)
                {
                    foreach (var c in cuts)
                    {
                        videoInfoCollection.Add(new VideoInfoViewModel(this.navService, this.transientService, this.resourceService, c, mixService));
                    }
                    // Only the first cut feeds the tile; its text is the uploader name and the
                    // directors text joined by one space.
                    if (videoInfoCollection.Count > 0)
                    {
                        var vim = videoInfoCollection.First();
                        tileService.UpdateTile(vim.ThumbnailImage, string.Format("{0} {1}", vim.UploaderName, vim.MultipleDirectorsShortText), vim.VideoLocation);
                    }
                }
            }

            VideoInfoCollection = videoInfoCollection;
            IsBusy = false;
        }

        void MoreMoviesCommandExcute()
        {
            if (navService != null)
            {
                navService.NavigateToMoviesPage(MoviesCriteria.Popular, "");
            }
        }
    }
}
