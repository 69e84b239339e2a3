/*
 * Backs the application header. Two commands send the user to the recorder or back to the main
 * hub, and GetCurrentLocation fills CurrentCity from the device position. The location lookup runs
 * only when a caller invokes it; the constructor creates the commands but reads no position.
 */
using System;
using System.Device.Location;
using System.Threading.Tasks;
using System.Windows.Input;
using Telnezo.Common.Enums;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Services.Location;
using Windows.Devices.Geolocation;

namespace Telnezo.ViewModels.UserControlsViewModels
{
    public class ApplicationHeaderViewModel : VMBase
    {
        private INavigationService navService;
        private ILocationService locationService;
        private DelegateCommand navigateToRecordingCommand;
        private DelegateCommand navigateToHomeCommand;
        private string currentCity;

        public ApplicationHeaderViewModel(INavigationService navService, ILocationService locationService)
        {
            this.navService = navService;
            this.locationService = locationService;
            navigateToRecordingCommand = new DelegateCommand(NavigateToRecordingExecute);
            navigateToHomeCommand = new DelegateCommand(NavigateToHomeExecute);
           
        }

        #region Properties
        
        public ICommand NavigateToRecordingCommand
        {
            get { return navigateToRecordingCommand; }
        }
        public ICommand NavigateToHomeCommand
        {
            get { return navigateToHomeCommand; }
        }
        public string CurrentCity
        {
            get { return currentCity; }
            set
            {
                currentCity = value;
                RaisePropertyChanged("CurrentCity");
            }
        }
        #endregion

        private void NavigateToRecordingExecute()
        {
            navService.NavigateToRecorder(false);
        }

        private void NavigateToHomeExecute()
        {
           // Navigates to the hub first and then calls RemoveHistory, so going home also clears
           // the navigation history.
           navService.NavigateToMainHubPage();
           navService.RemoveHistory();
        }
      
        #region Public Methods

         /// <summary>
        /// Gets the current city.
        /// </summary>
        public async Task GetCurrentLocation()
        {
            // Runs two awaited lookups: first the position, then reverse geocoding of its latitude
            // and longitude into a city name.
            Geoposition geoposition = await  locationService.GetCurrentPosition();

            // A null position or a blank city leaves CurrentCity unchanged, so a failed lookup
            // keeps the last known city rather than clearing it.
            if (geoposition != null)
            {
                string city = await locationService.GetCityByGeocoordinates(new GeoCoordinate(geoposition.Coordinate.Latitude, geoposition.Coordinate.Longitude));
                if (!String.IsNullOrWhiteSpace(city))
                {
                    this.CurrentCity = city;

                }
            }
        }
    
        #endregion
    }
}
