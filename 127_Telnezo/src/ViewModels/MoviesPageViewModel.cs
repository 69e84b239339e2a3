/*
 * View model for a movies page that fills two observable lists with trending cuts and the user's
 * feed, and builds map pushpins for cuts near a coordinate. On navigation it checks the
 * connection, awaits the trending load and then the feed load, and then picks a map center. The
 * center comes from latitude and longitude navigation parameters when both are given; otherwise
 * position tracking starts, and the position handler sets the center, looks up the city, stops
 * tracking and queries nearby cuts. Nearby cuts are fetched page by page by following each
 * response's next link, and _isQuerying keeps a new query from starting while one is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Globalization;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using Telnezo.Api;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Api.Model;
using Telnezo.Api.Utils;
using Telnezo.Common.Controllers;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ViewModels.Models;
using Telnezo.Model;
using Telnezo.Resources;
using System.Windows;
using Telnezo.Common.Model.EventArgs;
using System.Threading.Tasks;
using Telnezo.Services.MixPanel;
using Telnezo.Services.Location;
using System.Linq;
using Windows.Devices.Geolocation;

namespace Telnezo.ViewModels
{
    public class MoviesPageViewModel : VMBasePage
    {
        private readonly INavigationService _navService;
        private readonly ITransientStateService _transientService;
        private readonly IUIMessagesService _uiService;
        private readonly IResourcesService _resourcesService;
        private readonly ILocationService _locationService;
        private readonly IMixpanelService mixService;
        private DelegateCommand _searchCommand;
        private DelegateCommand<VideoInfoViewModel> _movieDetailCommand;
        private ObservableCollection<VideoInfoViewModel> _featuredMovies;
        private ObservableCollection<VideoInfoViewModel> _myFeedMovies;
        private List<MoviePushpin> _nearMovies;
        /// <summary>
        /// Starting center, kept until navigation parameters or a position update replace it; both
        /// parts are non-zero, so it passes the zero check in GetNearMoviesAsync.
        /// </summary>
        private GeoCoordinate _mapCenter = new GeoCoordinate(33.28462, -40.25391);
        /// <summary>
        /// Sent unchanged as the range parameter of the nearby query.
        /// </summary>
        private double _mapRange = 100.0;
        /// <summary>
        /// True while a paged nearby query runs; cleared after the last page, on a failed or null
        /// response, and on an exception.
        /// </summary>
        private bool _isQuerying;
        private String _currentCity;

        public ObservableCollection<VideoInfoViewModel> FeaturedMovies
        {
            get { return _featuredMovies; }

            set
            {
                _featuredMovies = value;
                RaisePropertyChanged("FeaturedMovies");
            }
        }

        public ObservableCollection<VideoInfoViewModel> MyFeedMovies
        {
            get { return _myFeedMovies; }

            set
            {
                _myFeedMovies = value;
                RaisePropertyChanged("MyFeedMovies");
            }
        }

        public ICommand SearchCommand
        {
            get { return _searchCommand; }
        }

        public ICommand MovieDetailCommand
        {
            get { return _movieDetailCommand; }
        }

        public GeoCoordinate MapCenter
        {
            get { return _mapCenter; }
            // Raises no change notification, so callers that need the map to follow raise
            // "MapCenter" themselves, as the position handler does.
            set { _mapCenter = value; }

        }
        public double MapRange
        {
            get { return _mapRange; }
            set
            {
                _mapRange = value;
                // A new range starts a query only when none is running and location is enabled;
                // otherwise the value is just stored and used by the next query.
                if (!_isQuerying && _locationService.LocationEnabled)
                    GetNearMovies();

            }

        }

        public List<MoviePushpin> NearMovies
        {
            get { return _nearMovies; }

            set
            {
                _nearMovies = value;
                RaisePropertyChanged("NearMovies");
            }
        }

        public String CurrentCity
        {
            get { return _currentCity; }

            set
            {
                _currentCity = value;
                RaisePropertyChanged("CurrentCity");
            }
        }

        public MoviesPageViewModel(INavigationService navService, ITransientStateService transientService, 
            IResourcesService resourcesService, IUIMessagesService uiService, ILocationService locationService,
            IMixpanelService mixService)
        {
            this._navService = navService;
            this._transientService = transientService;
            this._uiService = uiService;
            this._resourcesService = resourcesService;
            this._locationService = locationService;
            this.mixService = mixService;

            _searchCommand = new DelegateCommand(SearchCommandExecute);
            _movieDetailCommand = new DelegateCommand<VideoInfoViewModel>(MovieDetailCommandExecute);
            // Created here so the load methods can Clear and Add without null checks.
            FeaturedMovies = new ObservableCollection<VideoInfoViewModel>();
            
            MyFeedMovies = new ObservableCollection<VideoInfoViewModel>();
        }

        private void MovieDetailCommandExecute(VideoInfoViewModel selectedMovie)
        {
            // A null selection or a missing navigation service does nothing.
            if (selectedMovie != null && _navService != null)
            {
                _navService.NavigateToMovieDetailPage(selectedMovie.MovieID);
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // When the connection check fails nothing is loaded and the base handler is not
            // called.
            if (CheckConnection(true, true))
            {
                
                // Awaited in turn, so trending cuts load before the feed and both finish before
                // the map part runs.
                await LoadTrendings();
                await LoadFeed();
                // Both keys must be present; then the given point is used directly and position
                // tracking is never started.
                if (dictionary != null && dictionary.Any() && dictionary.ContainsKey("latitude") && dictionary.ContainsKey("longitude"))
                {
                    MapCenter = new GeoCoordinate(double.Parse(dictionary["latitude"]), double.Parse(dictionary["longitude"]));
                    GetNearMovies();
                }
                else
                {
                    // The handler unsubscribes itself and stops tracking once it has handled a
                    // position.
                    _locationService.PositionChanged += new PostionChangedHandler(locationService_PositionChanged);
                    _locationService.StartPositionTracking();
                    
  
                }

                base.OnNavigatedTo(e, dictionary);
            }
            
            
        }

        private async Task LoadFeed()
        {
            IsBusy = true;
            var client = TelnezoClientFactory.Client;
            var response = await client
                .GetFeedMovies(TelnezoClientFactory.CurrentUserCard);
            // On failure the error message is shown only when the connection check passes.
            if (response.IsSuccess)
            {
                MyFeedMovies.Clear();
                foreach (var f in response.Feeds)
                {
                    // Feed entries without a detail or a cut are skipped.
                    if (f.Detail != null && f.Detail.FeedCut != null)
                        _myFeedMovies.Add(new VideoInfoViewModel(_navService, _transientService, _resourcesService, f.Detail.FeedCut,mixService));
                }
                RaisePropertyChanged("MyFeedMovies");
            }
            else if (CheckConnection(showMessage: true))
                _uiService.ShowMessage(AppResources.ErrorMovies, String.Empty);
            IsBusy = false;
        }


        /// <summary>
        /// Same pattern as LoadFeed, with IsBusy set around the call; every returned cut is added
        /// without filtering.
        /// </summary>
        private async Task LoadTrendings()
        {
            IsBusy = true;
            var client = TelnezoClientFactory.Client;
            var response = await client.GetTrendingMoviesAsync();
            if (response.IsSuccess)
            {
                FeaturedMovies.Clear();
                foreach (var cut in response.Cuts)
                {
                    _featuredMovies.Add(new VideoInfoViewModel(_navService,_transientService,_resourcesService, cut,mixService));
                }
                RaisePropertyChanged("FeaturedMovies");
            }
            else if (CheckConnection(showMessage: true))
                _uiService.ShowMessage(AppResources.ErrorMovies, String.Empty);
            IsBusy = false;
        }


        private void SearchCommandExecute()
        {
            _navService.NavigateToSearch();
        }


        /// <summary>
        /// Wrapper for callers that cannot await, the MapRange setter and OnNavigatedTo.
        /// </summary>
        private async void GetNearMovies(String searchParams = "")
        {
            await GetNearMoviesAsync(searchParams);

        }

        /// <summary>
        /// Empty searchParams starts a new query from the map center and range; a non-empty value
        /// is a next-page query string from a previous response. Each page is appended to
        /// _nearMovies and announced, and the method then recurses on the next link until none is
        /// left.
        /// </summary>
        private async Task GetNearMoviesAsync(String searchParams = "")
        {
            Action<Telnezo.Api.Model.Cut> PlaceCut = null;

            Action RaisePropertyChangedAction = null;
            
            // A call with searchParams passes even while _isQuerying is true, because the
            // recursive next-page call runs with the flag still set; a fresh call with empty
            // params is dropped while a query runs.
            if(!_isQuerying || !String.IsNullOrEmpty(searchParams)){

                // A zero latitude or longitude counts as no location, so nothing is queried and
                // the flag is left unchanged.
                if(_mapCenter.Latitude != 0 && _mapCenter.Longitude !=0){
                    _isQuerying = true;

                    String finalSearchParams = String.Empty;

                    if(String.IsNullOrEmpty(searchParams)){
                            // Indices put longitude first; InvariantCulture keeps '.' as the
                            // decimal separator. Example: latitude 10.5, longitude -3.25, range
                            // 100 gives "longitude=-3.25&latitude=10.5&range=100".
                            finalSearchParams = String.Format("longitude={1}&latitude={0}&range={2}", _mapCenter.Latitude.ToString(CultureInfo.InvariantCulture),
                                        _mapCenter.Longitude.ToString(CultureInfo.InvariantCulture),
                                        _mapRange.ToString(CultureInfo.InvariantCulture));
                    }else{
                        finalSearchParams = searchParams;
                    }

                    try{
                        
                        var client = TelnezoClientFactory.Client;
                        var response = await client.GetLocalCutsAsync(finalSearchParams);

                        if (response != null && response.IsSuccess)
                        {
                            
                            // The first page starts a fresh list; later pages append to the same
                            // list.
                            if (_nearMovies == null || String.IsNullOrEmpty(searchParams))
                                _nearMovies = new List<MoviePushpin>();

                            if (PlaceCut == null)
                                PlaceCut = (cut) => { _nearMovies.Add(new MoviePushpin(cut, _navService)); };

                            // Each cut becomes one pushpin in _nearMovies.
                            response.Cuts.ToList().ForEach(PlaceCut);

                            if (RaisePropertyChangedAction == null)
                                RaisePropertyChangedAction = () => { RaisePropertyChanged("NearMovies"); };

                            // The notification is raised on the UI thread after every page, so
                            // pushpins show up as pages arrive.
                            InvokeUI(RaisePropertyChangedAction);

                            if (response.Next != null)
                            {
                                // Keeps everything after the first '?' of the next URL, e.g.
                                // "x?page=2" gives "page=2"; with no '?', IndexOf returns -1 and
                                // the whole URL is passed.
                                var nextQueryString = response.Next.Url.Substring(response.Next.Url.IndexOf("?") + 1);
                                await GetNearMoviesAsync(nextQueryString);
                            }
                            else
                            {
                                // Only the last page clears the flag, which lets the next range
                                // change or position start a new query.
                                searchParams = String.Empty;
                                _isQuerying = false;
                            }
                              

                        }
                        else
                        {
                            // A null or failed response ends the query without a message.
                            _isQuerying = false;
                        }
                    }catch(Exception)
                    {
                        // The flag is cleared first so a later query can run; the message appears
                        // only when the connection check passes.
                        _isQuerying = false;
                        if (CheckConnection(showMessage: true))
                            _uiService.ShowMessage(AppResources.ErrorMovies, String.Empty);

                    }

                }
            }
        }

        /// <summary>
        /// Runs on the UI thread: clears IsBusy, moves the center and raises "MapCenter" because
        /// the setter does not, looks up the city, then unsubscribes and stops tracking before
        /// loading nearby cuts for the new center.
        /// </summary>
        private void locationService_PositionChanged(Geoposition position)
        {
            InvokeUI(async () =>
                {
                    if (IsBusy)
                        IsBusy = false;
                    MapCenter = new GeoCoordinate(position.Coordinate.Latitude, position.Coordinate.Longitude);
                    RaisePropertyChanged("MapCenter");
                    CurrentCity = await _locationService.GetCityByGeocoordinates(MapCenter);
                    _locationService.PositionChanged -= new PostionChangedHandler(locationService_PositionChanged);
                    _locationService.StopPositionTracking();
                    await GetNearMoviesAsync();
                });
        }
    }
}
