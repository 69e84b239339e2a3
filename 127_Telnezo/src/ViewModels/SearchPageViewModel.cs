/*
 * Searches movies through the client and pages through the results. SearchCommand starts a fresh
 * search for non-blank text, and NextCommand appends the following page using the continuation
 * operation saved from the last response. Each returned cut is wrapped in a VideoInfoViewModel.
 * After every call, both nextOperation and HasNext are set from response.Next, and together they
 * gate NextCommand. Setting SelectedItem opens the movie detail page, and IsEmpty reports a
 * finished search that produced no results.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common.Controllers;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Resources;
using Telnezo.Services.MixPanel;

namespace Telnezo.ViewModels
{
    public class SearchPageViewModel : VMBasePage
    {
        private INavigationService navService;
        private ITransientStateService transientService;
        private IUIMessagesService uiService;
        private IResourcesService resourcesService;
        private IMixpanelService mixService;

        private VideoInfoViewModel selectedItem;
        private bool hasNext;

        private DelegateCommand nextCommand;
        private DelegateCommand<string> searchCommand;

        /// <summary>
        /// Continuation handle from the last response's Next. It is null when there are no more
        /// pages, and it is overwritten after every search or page call, failed ones included.
        /// </summary>
        private Operation nextOperation;
        private bool isEmpty;

        private ObservableCollection<VideoInfoViewModel> searchResults;

        /// <summary>
        /// Only forwards to the base property.
        /// </summary>
        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }

            set
            {
                base.IsBusy = value;
            }
        }

        public ObservableCollection<VideoInfoViewModel> SearchResults
        {
            get
            {
                return this.searchResults;
            }
            set
            {
                this.searchResults = value;
                this.RaisePropertyChanged("SearchResults");
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return this.nextCommand;
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return this.searchCommand;
            }
        }

        public bool HasNext
        {
            get
            {
                return this.hasNext;
            }
            set
            {
                this.hasNext = value;
                this.RaisePropertyChanged("HasNext");
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.isEmpty;
            }

            set
            {
                this.isEmpty = value;
                this.RaisePropertyChanged("IsEmpty");
            }
        }

        public VideoInfoViewModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                this.selectedItem = value;
                this.RaisePropertyChanged("SelectedItem");

                // Navigation happens only when the item, its CurrentVideoModel and the navigation
                // service are all present. Setting null, for example to clear the selection, only
                // raises the notification.
                if (this.selectedItem != null && this.selectedItem.CurrentVideoModel != null && this.navService != null)
                {
                    this.navService.NavigateToMovieDetailPage(this.selectedItem.MovieID);
                }
            }
        }

        public SearchPageViewModel(INavigationService navService, ITransientStateService transientService, IResourcesService resourcesService, IUIMessagesService uiService, IMixpanelService mixService)
        {
            this.navService = navService;
            this.transientService = transientService;
            this.uiService = uiService;
            this.resourcesService = resourcesService;
            this.mixService = mixService;

            this.nextCommand = new DelegateCommand(this.NextCommandExecute);
            this.searchCommand = new DelegateCommand<string>(this.SearchCommandExecute);

            this.SearchResults = new ObservableCollection<VideoInfoViewModel>();
            // Assigned to the field directly, so no notification is raised during construction.
            this.isEmpty = false;
        }

        /// <summary>
        /// Every status code falls to the default branch and shows the same generic movies error.
        /// </summary>
        private void HandleError(MoviesStatusCodes moviesStatusCodes)
        {
            switch (moviesStatusCodes)
            { 
                default:
                this.uiService.ShowMessage(AppResources.ErrorMovies, string.Empty);
                    break;
            }
        }

        private async void SearchCommandExecute(string searchTerms)
        {
            // Blank or whitespace-only input is ignored entirely, and the previous results stay on
            // screen.
            if (!string.IsNullOrWhiteSpace(searchTerms))
            {
                this.IsBusy = true;
                // The empty state and the old results are cleared before the await, so neither
                // shows while the request is pending.
                this.IsEmpty = false;
                this.SearchResults.Clear();

                var response = await TelnezoClientFactory.Client.SearchMovies(null, searchTerms);
                if(response.IsSuccess)
                {
                    // This second clear drops anything added to SearchResults while the request
                    // was in flight, for example a page appended by NextCommand.
                    this.SearchResults.Clear();

                    foreach (var cut in response.Cuts)
                    {
                        this.SearchResults.Add(new VideoInfoViewModel(this.navService, this.transientService, this.resourcesService, cut, this.mixService));
                    }

                    this.RaisePropertyChanged("SearchResults");
                }
                else
                {
                    this.HandleError(response.Reason);
                }

                // Next is taken even from a failed response, so paging stops whenever that
                // response carries no continuation.
                this.nextOperation = response.Next;
                this.HasNext = response.Next != null;

                this.IsBusy = false;

                // Computed last, so a failed search with no results shows the empty state as well
                // as the error message.
                this.IsEmpty = this.SearchResults.Count == 0;
            }
        }

        private async void NextCommandExecute()
        {
            // Both checks must pass, so paging is blocked before any search has run and after the
            // last page.
            if(this.HasNext && this.nextOperation != null)
            {
                this.IsBusy = true;

                // Only the saved operation is passed, and it carries the request for the next
                // page.
                var response = await TelnezoClientFactory.Client.SearchMovies(this.nextOperation);
                if(response.IsSuccess)
                {
                    // Results are appended to the existing list rather than replacing it, which
                    // grows the list page by page.
                    foreach (var cut in response.Cuts)
                    {
                        this.SearchResults.Add(new VideoInfoViewModel(this.navService, this.transientService, this.resourcesService, cut, this.mixService));
                    }
                }
                else
                {
                    this.HandleError(response.Reason);
                }

                this.nextOperation = response.Next;
                this.HasNext = response.Next != null;

                this.IsBusy = false;
            }
        }
    }
}
