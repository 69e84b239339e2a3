/*
 * Backs a map page that shows nearby movies as pushpins around a centre point. On first navigation
 * it checks that location is enabled, then takes the centre either from the "latitude"/"longitude"
 * navigation parameters or from the first position fix, and loads movies for it. Loading requests
 * one page of cuts, appends them to NearMovies and follows each Next link until none is left. The
 * shared isQuerying flag stops a new load from starting while a page chain is running, and
 * changing MapRange starts a reload. The commands navigate to the recorder or to search, or reload
 * the movies.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using System.Device.Location;
using Telnezo.Services.Location;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Telnezo.Api;
using Telnezo.Common.Controllers;
using Telnezo.Model;
using Telnezo.Services.MixPanel;
using Telnezo.Resources;
using Telnezo;

namespace Telnezo.ViewModels
{
    public class NearbyPageViewModel : VMBasePage
    {
        private INavigationService navService;
        private ILocationService locationService;
        private IMixpanelService mixService;

        private DelegateCommand cameraCommand;
        private DelegateCommand getNearMoviesCommand;
        private DelegateCommand searchCommand;
        /// <summary>
        /// Starting centre, used until navigation parameters or a position fix replace it.
        /// </summary>
        private GeoCoordinate mapCenter = new GeoCoordinate(33.28462d, -40.25391);
        private double mapRange = 100;


        private List<MoviePushpin> nearMovies;

        /// <summary>
        /// True from the first request of a load until its last page is handled or a request fails.
        /// </summary>
        private bool isQuerying = false;
        private string currentCity;
        private Api.TelnezoClient client;

        /// <summary>
        /// Setup runs only once per instance, so later visits skip position tracking and loading
        /// but still fetch the client, send the event and call the base.
        /// </summary>
        private bool isInitialized = false;

        public async override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            if (locationService.LocationEnabled && locationService.DeviceLocationEnabled)
            {
                if (!isInitialized)
                {
                    isInitialized = true;
                    IsBusy = true;
                    // Any parameter at all counts as a location: both keys must then be present
                    // and parse as numbers in the current culture, or an exception is thrown.
                    if (dictionary.Any())
                    {
                        MapCenter = new GeoCoordinate(double.Parse(dictionary["latitude"]), double.Parse(dictionary["longitude"]));
                        RaisePropertyChanged("MapCenter");
                        IsBusy = false;
                        // Runs without waiting for the result; the client is still null here, so
                        // GetNearMoviesAsync fetches it from the factory itself.
                        GetNearMovies();
                    }
                    else
                    {
                        // The handler is attached before tracking starts so the first fix is not
                        // missed; the handler detaches itself.
                        locationService.PositionChanged += locationService_PositionChanged;
                        locationService.StartPositionTracking();
                    }
                }
            }
            else
            {
                // With OK, the app's settings open if device location is on; otherwise the phone's
                // location settings open. Cancel goes back.
                MessageBoxResult result = MessageBox.Show(AppResources.LocationTurnedOff, AppResources.NearByTitleText, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    if (locationService.DeviceLocationEnabled)
                        navService.NavigateToSettings();
                    else
                        await navService.NavigateToPhoneLocationSettings();
                }
                else
                    navService.NavigateBack();

                // Returning here skips the client, the analytics event and the base navigation
                // handling.
                return;
            }

            client = TelnezoClientFactory.Client;

            await mixService.SendEvent("Opened Map");

            base.OnNavigatedTo(e, dictionary);
        }

        /// <summary>
        /// Marshals onto the UI thread and uses the first fix only: after looking up the city it
        /// unsubscribes, stops tracking and loads movies.
        /// </summary>
        void locationService_PositionChanged(Windows.Devices.Geolocation.Geoposition position)
        {
            InvokeUI(async () =>
            {
                if (IsBusy) IsBusy = false;

                MapCenter = new GeoCoordinate(position.Coordinate.Latitude, position.Coordinate.Longitude);
                RaisePropertyChanged("MapCenter");
                CurrentCity = await locationService.GetCityByGeocoordinates(MapCenter);
                locationService.PositionChanged -= locationService_PositionChanged;
                locationService.StopPositionTracking();
                await GetNearMoviesAsync();
            });
        }

        /// <summary>
        /// Each command is wired to one of the private handlers below.
        /// </summary>
        public NearbyPageViewModel(INavigationService navService, ILocationService locationService, IMixpanelService mixService)
        {
            this.navService = navService;
            this.locationService = locationService;
            this.mixService = mixService;

            cameraCommand = new DelegateCommand(CameraCommandExecute);
            getNearMoviesCommand = new DelegateCommand(NearMoviesExecute);
            searchCommand = new DelegateCommand(SearchCommandExecute);
        }

        private void SearchCommandExecute()
        {
            navService.NavigateToSearch();
        }

        #region Commands

        /// <summary>
        /// the camera command to recording a video.
        /// </summary>
        public ICommand CameraCommand { get { return cameraCommand; } }

        /// <summary>
        /// reload near movies command
        /// </summary>
        public ICommand GetNearMoviesCommand { get { return getNearMoviesCommand; } }

        /// <summary>
        /// search command /search location mechanism
        /// </summary>
        public ICommand SearchCommand { get { return searchCommand; } }

        #endregion
        #region Properties

        /// <summary>
        ///  the Map center getter and setter
        /// </summary>
        public GeoCoordinate MapCenter
        {
            get { return mapCenter; }
            set
            {
                mapCenter = value;
            }
        }

        /// <summary>
        /// Current city getter and setter
        /// </summary>
        public string CurrentCity
        {
            get { return currentCity; }
            set
            {
                currentCity = value;
                RaisePropertyChanged("CurrentCity");
            }
        }

        /// <summary>
        /// Map range getter and setter
        /// </summary>
        public double MapRange
        {
            get { return mapRange; }
            set
            {
                mapRange = value;
                // Changing the range reloads only when no load is running and location is enabled;
                // no property change is raised for MapRange.
                if (!isQuerying && locationService.LocationEnabled)
                {
                    GetNearMovies();
                }
            }
        }

        public List<MoviePushpin> NearMovies
        {
            get { return nearMovies; }
            set
            {
                nearMovies = value;
                RaisePropertyChanged("NearMovies");
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Handlers for the camera command (navigation to recorder)
        /// </summary>
        private void CameraCommandExecute()
        {
            if (navService != null)
                navService.NavigateToRecorder();
        }
        /// <summary>
        /// Handlers for the get location command
        /// </summary>
        private async void NearMoviesExecute()
        {
            if (isQuerying || !locationService.LocationEnabled)
                return;

            await GetNearMoviesAsync();
        }

        /// <summary>
        /// Lets property setters and navigation start a load without awaiting it.
        /// </summary>
        private async void GetNearMovies(string searchParams = "")
        {
            await GetNearMoviesAsync(searchParams);
        }

        private async Task GetNearMoviesAsync(string searchParams = "")
        {
            // && binds before ||, so the test reads (isQuerying && no params) || latitude is 0 ||
            // longitude is 0. A continuation page therefore passes while isQuerying is true, but a
            // fresh load does not.
            if (isQuerying && string.IsNullOrEmpty(searchParams) || mapCenter.Latitude == 0 || mapCenter.Longitude == 0)
                return;

            // isQuerying stays true across the whole chain of pages and is cleared only when the
            // last page has no Next link, or when a request fails or throws.
            isQuerying = true;
            string serchLocation = string.Empty;

            // Longitude is placed first. For a centre of (33.28462, -40.25391) and a range of 100,
            // this gives "longitude=-40.25391&latitude=33.28462&range=100". The invariant culture
            // keeps a dot as the decimal separator.
            if(string.IsNullOrEmpty(searchParams))
                serchLocation = string.Format("longitude={1}&latitude={0}&range={2}", mapCenter.Latitude.ToString(CultureInfo.InvariantCulture), mapCenter.Longitude.ToString(CultureInfo.InvariantCulture), mapRange.ToString(CultureInfo.InvariantCulture));
            else
                serchLocation = searchParams;

           

            try
            {
                if (client == null)
                    client = TelnezoClientFactory.Client;

                var response = await client.GetLocalCutsAsync(serchLocation);
                
                if (response != null && response.IsSuccess)
                {
                    // A first page starts a new list; continuation pages append to the current
                    // one.
                    if (nearMovies == null || string.IsNullOrEmpty(searchParams))
                        nearMovies = new List<MoviePushpin>();

                    response.Cuts.ToList().ForEach(cut => nearMovies.Add(new MoviePushpin(cut, navService)));
                    // The list is changed in place, so the change is announced on the UI thread
                    // after each page.
                    InvokeUI(() => { RaisePropertyChanged("NearMovies"); });

                    //while loads
                    if (response.Next != null)
                    {
                        // Keeps only the query part of the Next URL: for "…/cuts?page=2" this
                        // gives "page=2". If the URL has no '?', IndexOf returns -1, and the whole
                        // URL is used.
                        searchParams = response.Next.Url.Substring(response.Next.Url.IndexOf("?") + 1);
                        // Recurses, so pages are fetched one after another, and the first call
                        // completes only after the last page.
                        await GetNearMoviesAsync(searchParams);
                    }
                    else
                    {
                        //reset the search params
                        searchParams = string.Empty;
                        isQuerying = false;
                    }

                }
                else
                {
                    isQuerying = false;
                }
            }
            catch (Exception)
            {
                // On failure the client is fetched again from the factory and the error is shown;
                // the user loads again from the first page.
                isQuerying = false;
                client = TelnezoClientFactory.Client;
                // The error message appears only when CheckConnection returns true.
                if (CheckConnection(showMessage: true))
                    VMBaseLocator.Instance.Resolve<Telnezo.Common.ServicesDefinition.UIMessages.IUIMessagesService>().ShowMessage(AppResources.ErrorMovies, String.Empty);
            }
        }

        #endregion

    }
}
