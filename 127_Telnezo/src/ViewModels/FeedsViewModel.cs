/*
 * Loads the feed for the current user card and exposes it as a list of VideoInfoViewModel items
 * for binding. The constructor starts InitializeAsync without awaiting it, so FeedCollection
 * begins empty. When the request finishes, FeedCollection is replaced with a new list, and IsBusy
 * is true while the load runs. Choosing an item through SelectedItem opens that movie's detail
 * page, and MoreMoviesCommand opens the movies page with the Feed criterion.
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
using Telnezo.Common.ViewModels.Base;
using Telnezo.Services.MixPanel;
using TelnezoClient = Telnezo.Api.TelnezoClient;

namespace Telnezo.ViewModels
{
    public class FeedsViewModel : VMBase
    {
        private INavigationService navService;
        private ITransientStateService transientService;
        private DelegateCommand moreMoviesCommand;
        /// <summary>
        /// Starts as an empty list, so bindings see no items rather than null before the load
        /// completes.
        /// </summary>
        private List<VideoInfoViewModel> feedCollection = new List<VideoInfoViewModel>();
        private IResourcesService resourceService;
        private IMixpanelService mixService;
        private VideoInfoViewModel selectedItem;
        private int maxVideos;

        #region Properties

        public ICommand MoreMoviesCommand
        {
            get { return moreMoviesCommand; }
        }

        public List<VideoInfoViewModel> FeedCollection
        {
            get { return feedCollection; }
            // The whole list is replaced instead of being added to, because a List raises no
            // change events of its own and only this property change refreshes bindings.
            set
            {
                feedCollection = value;
                RaisePropertyChanged("FeedCollection");
            }
        }
        public VideoInfoViewModel SelectedItem
        {
            get
            { return selectedItem; }
            set
            {
                selectedItem = value;
                RaisePropertyChanged("SelectedItem");
                // Navigation happens only for an item that has a video model; setting null, for
                // example to clear the selection, only raises the change.
                if (selectedItem != null && selectedItem.CurrentVideoModel != null && navService != null)
                    navService.NavigateToMovieDetailPage(selectedItem.MovieID);
            }
        }
        #endregion

        public FeedsViewModel(INavigationService navService, ITransientStateService transientService, IResourcesService resourceService, IMixpanelService mixService)
        {
            this.navService = navService;
            this.transientService = transientService;
            this.resourceService = resourceService;
            this.mixService = mixService;
            moreMoviesCommand = new DelegateCommand(MoreMoviesCommandExcute);
            InitializeAsync();
        }

        #region Initialize
        public async Task InitializeAsync()
        {
            IsBusy = true;

            TelnezoClient client = TelnezoClientFactory.Client;

            FeedsResponse feedsResponse = null;
            // Any exception from the request is swallowed and treated like a failed response, so
            // the page ends with an empty feed instead of an error.
            try
            {
                feedsResponse = await client.GetFeedMovies(TelnezoClientFactory.CurrentUserCard);
            }
            catch (Exception)
            {
                feedsResponse = null;
            }

            List<VideoInfoViewModel> tempFeeds = new List<VideoInfoViewModel>();
            if (feedsResponse != null && feedsResponse.IsSuccess && feedsResponse.Feeds.Any())
            {
                foreach (Api.Model.Feed feed in feedsResponse.Feeds)
                {
                    // Feeds without a detail or without a feed cut are skipped, so five feeds with
                    // two missing cuts give three items.
                    if (feed.Detail != null && feed.Detail.FeedCut != null)
                    {
                        tempFeeds.Add(new VideoInfoViewModel(navService, transientService, resourceService, feed.Detail.FeedCut, mixService));
                    }

                }
            }
            // Assigned even when the response failed, so a reload clears old items; IsBusy is
            // reset only after the new list is in place.
            FeedCollection = tempFeeds;
            IsBusy = false;
        }



        #endregion

        #region Commands Handlers

        private void MoreMoviesCommandExcute()
        {
            if (navService != null)
            {
                navService.NavigateToMoviesPage(MoviesCriteria.Feed, "");
            }
        }

        #endregion

       
    }
}
