/*
 * Prepares a locally recorded video for upload. It loads the server's video filters when
 * constructed and restores the video from transient state on each navigation to the page. The user
 * can then edit tags, comments, filter and location, and finally upload, defer, delete, play or
 * share the video. Location search is chained: the LocationSearchTerm setter calls LaunchSearch,
 * which waits briefly before calling SearchLocation. SearchLocation retries once when nothing is
 * found and starts a new search if the term changed meanwhile. The video field and the
 * IsSearchingLocation flag are shared by these steps. Edits are written straight into the video
 * view model and saved when the page is left or step 2 is opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Maps.Services;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Telnezo.Common.ColorsSchema.Model.Enum;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.Model.Style;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.Visuals.CustomControls;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Model;
using Telnezo.Resources;
using Telnezo.Services.Location;
using Telnezo.Services.Videos;
using Windows.Devices.Geolocation;

namespace Telnezo.ViewModels
{
    /// <summary>
    /// Every command except SearchCommand does nothing while no video has been restored by
    /// OnNavigatedTo.
    /// </summary>
    public class UploadVideoPageViewModel : VMBasePage
    {
        #region SERVICES

        private readonly INavigationService navService;
        private readonly ITransientStateService transientService;
        private readonly IVideosService videosService;
        private readonly ILocationService locationService;

        #endregion

        #region COMMANDS

        private readonly DelegateCommand playCommand;
        private readonly DelegateCommand uploadLaterCommand;
        private readonly DelegateCommand uploadCommand;
        private readonly DelegateCommand deleteCommand;
        private readonly DelegateCommand searchCommand;
        private readonly DelegateCommand navigateStep2Command;
        private readonly DelegateCommand tapAndSendCommand;
        
        #endregion

        #region VARIABLES

        /// <summary>
        /// Stays null until OnNavigatedTo finds the transient video key; while it is null, the tag,
        /// comment, filter and location setters write nothing to it.
        /// </summary>
        private LocalVideoViewModel video;
        private ObservableCollection<LocationItem> locationItems;
        private string locationSearchTerm;
        private LocationItem selectedLocationItem;
        private bool isSearchingLocation;
        /// <summary>
        /// Set to false while a search is running and to true once SearchLocation ends, whether or
        /// not anything was found.
        /// </summary>
        private bool isSearchingLocationCompleted;

        /// <summary>
        /// Allows one retry after an empty result. Any non-empty result sets it back to true, and
        /// it is set to false before the retry, so a second empty result ends the attempt.
        /// </summary>
        private bool _isFirstTry = true;

        private bool loadingFilters;
        private ObservableCollection<VideoFilterViewModel> videoFilters;
        private VideoFilterViewModel videoFilterSelected;

        /// <summary>
        /// Set to false at the start of every navigation to the page and to true once the video
        /// view model has been created.
        /// </summary>
        private bool videoLoaded;

        #endregion

        #region CONSTRUCTOR

        public UploadVideoPageViewModel(INavigationService navService, ITransientStateService transientService, IVideosService videosService, ILocationService locationService)
        {
            this.navService = navService;
            this.transientService = transientService;
            this.videosService = videosService;
            this.locationService = locationService;

            this.playCommand = new DelegateCommand(this.PlayCommandExecute);
            this.uploadLaterCommand = new DelegateCommand(this.UploadLaterCommandExecute);
            this.uploadCommand = new DelegateCommand(this.UploadCommandExecute);
            this.deleteCommand = new DelegateCommand(this.DeleteCommandExecute);
            this.searchCommand = new DelegateCommand(this.SearchCommandExecute);
            this.navigateStep2Command = new DelegateCommand(this.NavigateStep2CommandExecute);
            this.tapAndSendCommand = new DelegateCommand(this.TapAndSendCommandExecute);

            this.locationItems = new ObservableCollection<LocationItem>();
            this.videoFilters = new ObservableCollection<VideoFilterViewModel>();

            // LoadFilters is async void, so the constructor returns before the filters arrive and
            // VideoFilters can still be empty when OnNavigatedTo looks for the video's filter.
            LoadFilters();
        }

        /// <summary>
        /// Replaces VideoFilters only when the response is non-null and successful; otherwise the
        /// empty collection created in the constructor stays in place.
        /// </summary>
        private async void LoadFilters()
        {
            this.LoadingFilters = true;
            VideoFiltersResponse filtersResult = await TelnezoClientFactory.Client.GetVideoFiltersAsync();
            if (filtersResult != null && filtersResult.IsSuccess)
            {
                ObservableCollection<VideoFilterViewModel> filters = new ObservableCollection<VideoFilterViewModel>();
                foreach (VideoFilter f in filtersResult.VideoFilters)
                {
                    filters.Add(new VideoFilterViewModel(f));
                }
                // Builds the collection first and assigns it through the property, which sends one
                // change notification instead of one per item.
                this.VideoFilters = filters;
            }
            this.LoadingFilters = false;
        }

        /// <summary>
        /// Reverse-geocodes the device position to a city name and shows that city as the only
        /// location item.
        /// </summary>
        private async void LoadCurrentLocation()
        {
            this.IsBusy = true;
            Geoposition position = await this.locationService.GetCurrentPosition();
            // Only latitude and longitude are carried from the position into the GeoCoordinate.
            GeoCoordinate coordinate = new GeoCoordinate(position.Coordinate.Latitude, position.Coordinate.Longitude);
            string city = await this.locationService.GetCityByGeocoordinates(coordinate);
            // A blank city leaves the list, term and selection unchanged; IsBusy is still reset.
            if (!string.IsNullOrWhiteSpace(city))
            {
                this.LocationItems.Clear();
                LocationItem locationItem = new LocationItem
                {
                    Coordinate = coordinate,
                    Line1 = city,
                    Line2 = string.Empty
                };
                // Setting the term runs LaunchSearch, which clears the selection before its first
                // await. The selection is set on the next line, so it survives that. For names
                // longer than three characters, the delayed search that follows still replaces the
                // list with its own results.
                this.LocationSearchTerm = locationItem.Line1;
                this.SelectedLocationItem = locationItem;
                this.LocationItems.Add(locationItem);
            }
            this.IsBusy = false;
        }

        public ICommand PlayCommand
        {
            get { return this.playCommand; }
        }

        public ICommand DeleteCommand
        {
            get { return this.deleteCommand; }
        }

        public ICommand SearchCommand
        {
            get { return this.searchCommand; }
        }

        public ICommand UploadCommand
        {
            get { return this.uploadCommand; }
        }

        public ICommand UploadLaterCommand
        {
            get { return this.uploadLaterCommand; }
        }

        public ICommand NavigateStep2Command
        {
            get { return this.navigateStep2Command; }
        }

        public ICommand TapAndSendCommand
        {
            get { return this.tapAndSendCommand; }
        }

        #endregion

        #region PROPERTIES

        public bool LoadingFilters
        {
            get { return this.loadingFilters; }
            set
            {
                this.loadingFilters = value;
                this.RaisePropertyChanged(() => this.LoadingFilters);
            }
        }
        
        /// <summary>
        /// Also notifies Tags and Comments, because both read through to the video.
        /// </summary>
        public LocalVideoViewModel Video
        {
            get
            {
                return this.video;
            }
            set
            {
                this.video = value;
                this.RaisePropertyChanged(() => this.Video);
                this.RaisePropertyChanged(() => this.Tags);
                this.RaisePropertyChanged(() => this.Comments);
            }
        }

        /// <summary>
        /// Copies the chosen filter's Code onto the video; a null selection leaves the video's
        /// filter as it was.
        /// </summary>
        public VideoFilterViewModel VideoFilterSelected
        {
            get
            {
                return this.videoFilterSelected;
            }
            set
            {
                this.videoFilterSelected = value;
                if (this.videoFilterSelected != null && this.video != null)
                {
                    this.video.Filter = this.videoFilterSelected.Model.Code;
                }
                this.RaisePropertyChanged(() => this.VideoFilterSelected);
            }
        }

        public bool IsSearchingLocation
        {
            get
            {
                return this.isSearchingLocation;
            }
            set
            {
                this.isSearchingLocation = value;
                this.RaisePropertyChanged(() => this.IsSearchingLocation);
            }
        }

        /// <summary>
        /// Choosing a non-null item clears the video's Location text; the item's coordinate is not
        /// written to the video here.
        /// </summary>
        public LocationItem SelectedLocationItem
        {
            get
            {
                return this.selectedLocationItem;
            }
            set
            {
                this.selectedLocationItem = value;
                if (this.selectedLocationItem != null && this.video != null)
                {
                    this.video.Location = string.Empty;
                }
                this.RaisePropertyChanged(() => this.SelectedLocationItem);
            }
        }
        
        /// <summary>
        /// Read from the client factory on each access; no change notification is ever raised for
        /// it.
        /// </summary>
        public UserCard User
        {
            get
            {
                return TelnezoClientFactory.CurrentUserCard;
            }
        }

        public ObservableCollection<LocationItem> LocationItems
        {
            get
            {
                return this.locationItems;
            }
            set
            {
                this.locationItems = value;
                this.RaisePropertyChanged(() => this.LocationItems);
            }
        }

        public bool IsSearchingLocationCompleted
        {
            get
            {
                return this.isSearchingLocationCompleted;
            }
            set
            {
                this.isSearchingLocationCompleted = value;
                this.RaisePropertyChanged(() => this.IsSearchingLocationCompleted);
            }
        }

        /// <summary>
        /// Every assignment, including one from a binding on each keystroke, calls LaunchSearch.
        /// </summary>
        public string LocationSearchTerm
        {
            get
            {
                return this.locationSearchTerm;
            }
            set
            {
                this.locationSearchTerm = value;
                this.RaisePropertyChanged(() => this.LocationSearchTerm);
                this.LaunchSearch();
            }
        }

        public ObservableCollection<VideoFilterViewModel> VideoFilters
        {
            get
            {
                return this.videoFilters;
            }
            set
            {
                this.videoFilters = value;
                this.RaisePropertyChanged(() => this.VideoFilters);
            }
        }

        /// <summary>
        /// The getter joins the tags with ", ". The setter splits on commas, trims each part and
        /// drops blank parts. For example, " a, ,b ,c" stores a, b and c and reads back as "a, b,
        /// c". A null or blank value clears the tags, because the collection is always replaced.
        /// With no video, the setter does nothing and raises nothing.
        /// </summary>
        public string Tags
        {
            get
            {
                if (this.video == null)
                {
                    return string.Empty;
                }
                return string.Join(", ", this.video.Tags);
            }
            set
            {
                if (this.video != null)
                {
                    this.video.Tags = new ObservableCollection<string>();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        string[] tags = value.Split(',');
                        foreach (string t in tags)
                        {
                            string st = t.Trim();
                            if (!string.IsNullOrWhiteSpace(st))
                            {
                                this.video.Tags.Add(st);
                            }
                        }
                    }
                    this.RaisePropertyChanged(() => this.Tags);
                }
            }
        }

        /// <summary>
        /// Passes straight through to the video; with no video, it reads as empty and ignores
        /// writes.
        /// </summary>
        public string Comments
        {
            get
            {
                if (this.video == null)
                {
                    return string.Empty;
                }
                return this.video.Comments;
            }
            set
            {
                if (this.video != null)
                {
                    this.video.Comments = value;
                    this.RaisePropertyChanged(() => this.Comments);
                }
            }
        }

        /// <summary>
        /// The term must be non-blank and longer than three characters: "Rome" searches but "Bar"
        /// does not. A shorter term only clears the searching flag.
        /// </summary>
        private async void LaunchSearch()
        {
            if (!string.IsNullOrWhiteSpace(this.LocationSearchTerm) && this.LocationSearchTerm.Length > 3)
            {
                // While a search is pending, further keystrokes start no new search here; SearchLocation
                // launches another one when it finishes if the term has changed meanwhile.
                // The delayed SearchLocation reads the term current at that moment, so the last
                // text typed during the wait is what gets searched.
                if (!this.IsSearchingLocation)
                {
                    this.SelectedLocationItem = null;
                    this.IsSearchingLocationCompleted = false;
                    this.IsSearchingLocation = true;
                    // This delay groups fast typing into one search.
                    await Task.Delay(225);
                    this.SearchLocation();
                }
            }
            else
            {
                this.IsSearchingLocation = false;
            }
        }

        #endregion

        #region COMMAND EXECUTE METHODS
        
        /// <summary>
        /// Does its work only when the transient store holds the video key. Otherwise the previous
        /// video, if any, stays in place and VideoLoaded stays false.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            base.OnNavigatedTo(e, dictionary);
            this.VideoLoaded = false;
            if (this.transientService.ContainsKey(AppResources.VideoPlayerTransientVideoPathKey))
            {
                this.SelectedLocationItem = null;
                VideoModel videoModel = this.transientService.Load<VideoModel>(AppResources.VideoPlayerTransientVideoPathKey);
                // Both coordinates are passed as double.NaN.
                this.Video = await this.videosService.CreateVideoAsync(videoModel, double.NaN, double.NaN);

                this.VideoLoaded = true;

                // Preselecting a filter depends on LoadFilters having finished; if the list is
                // still empty, no filter is marked.
                if (this.VideoFilters != null && this.VideoFilters.Any() && !string.IsNullOrWhiteSpace(this.Video.Filter))
                {
                    VideoFilterViewModel filter = this.VideoFilters.FirstOrDefault(v => v.Model.Code == this.Video.Filter);
                    if (filter != null)
                    {
                        this.VideoFilterSelected = filter;
                        // Marks the matching filter view model itself as well, not just the
                        // selection property.
                        this.VideoFilterSelected.Selected = true;
                    }
                }

                // Written to the field, not the property, so restoring the saved location neither
                // starts a search nor raises a change notification.
                this.locationSearchTerm = this.video.Location;
            }
        }

        /// <summary>
        /// Async void, so the navigation does not wait for the save to finish.
        /// </summary>
        public override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (this.video != null)
            {
                await this.Video.SaveVideoState();
            }
        }

        private void PlayCommandExecute()
        {
            if (this.video != null)
            {
                this.navService.NavigateToVideoPlayer(this.video.Model, true);
            }
        }

        /// <summary>
        /// History is cleared and the videos list opened before the upload is awaited, so the
        /// upload goes on after this page is left.
        /// </summary>
        private async void UploadCommandExecute()
        {
            if (this.video != null)
            {
                this.navService.RemoveHistory();
                this.navService.NavigateToVideos();
                await this.Video.UploadAsync();
            }
        }

        /// <summary>
        /// As with upload, navigation to the main hub happens first and the delete runs afterwards.
        /// </summary>
        private async void DeleteCommandExecute()
        {
            if (this.video != null)
            {
                this.navService.RemoveHistory();
                this.navService.NavigateToMainHubPage();
                await this.Video.DeleteAsync();
            }
        }

        /// <summary>
        /// Navigates first and then clears history, the reverse of the order used by upload and
        /// delete; nothing is uploaded here.
        /// </summary>
        private void UploadLaterCommandExecute()
        {
            if (this.video != null)
            {
                this.navService.NavigateToVideos();
                this.navService.RemoveHistory();
            }
        }

        private async void NavigateStep2CommandExecute()
        {
            // Saves before moving to step 2 so that page sees the current edits.
            if (this.video != null)
            {
                await this.Video.SaveVideoState();
                this.navService.NavigateToUploadVideoStep2Page();
            }
        }

        /// <summary>
        /// Captures the term, clears the list, then asks the location service.
        /// </summary>
        public async void SearchLocation()
        {
            if (!string.IsNullOrWhiteSpace(this.locationSearchTerm) && this.locationSearchTerm.Length > 3)
            {
                string searchedTerm = this.locationSearchTerm;
                this.locationItems.Clear();
                this.IsBusy = true;
                this.IsSearchingLocationCompleted = false;
                IEnumerable<MapLocation> locations = await this.locationService.GetLocationBySearchTerm(searchedTerm);
                if (locations != null && locations.Any())
                {
                    this._isFirstTry = true;
                    // Each map result becomes an item with its city on the first line and its
                    // country on the second.
                    IEnumerable<LocationItem> locationItems = locations.Select(l => new LocationItem { Coordinate = l.GeoCoordinate, Line1 = l.Information.Address.City, Line2 = l.Information.Address.Country });
                    foreach (LocationItem li in locationItems)
                    {
                        this.LocationItems.Add(li);
                    }
                }
                else if(this._isFirstTry)
                {
                    await Task.Delay(200);
                    this._isFirstTry = false;
                    // The retry reads the current field rather than searchedTerm, and it is not
                    // awaited. It runs up to its own service call, then this call carries on and
                    // resets the busy and searching flags while the retry is still pending.
                    this.SearchLocation();
                }
                this.IsBusy = false;
                this.IsSearchingLocation = false;
                this.IsSearchingLocationCompleted = true;
                // If the user kept typing during the search, start again. IsSearchingLocation was
                // just set to false, so LaunchSearch will not skip it.
                if (searchedTerm != this.locationSearchTerm)
                {
                    this.LaunchSearch();
                }
            }
            else
            {
                this.IsSearchingLocation = false;
            }
        }

        /// <summary>
        /// Searches by the device's current position instead of the typed term.
        /// </summary>
        public void SearchCommandExecute()
        {
            this.LoadCurrentLocation();
        }

        private void TapAndSendCommandExecute()
        {
            // Hands the video file's path to the system share task; nothing happens without a
            // video model.
            if (this.Video != null && this.Video.Model != null)
            {
                ShareMediaTask shareMediaTask = new ShareMediaTask
                {
                    FilePath = this.Video.Model.Path
                };
                shareMediaTask.Show();
            }
        }
        
        /// <summary>
        /// True once OnNavigatedTo has created the video for the current visit.
        /// </summary>
        public bool VideoLoaded
        {
            get
            {
                return this.videoLoaded;
            }
            set
            {
                this.videoLoaded = value;
                this.RaisePropertyChanged(() => this.VideoLoaded);
            }
        }

        #endregion

        
    }
}
