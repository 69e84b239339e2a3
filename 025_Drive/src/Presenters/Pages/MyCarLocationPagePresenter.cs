using System;
using System.Windows;
using System.Windows.Navigation;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Presenters.CommonActions;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Shows where the car is parked: the place the car-location auto-saver kept when the page was
    /// opened, else the phone's position now; its address (found once and saved with it) and how far
    /// it is. Get directions plans the route to it; the pin item pins or unpins its tile.
    /// </summary>
    public class MyCarLocationPagePresenter : ApplicationPagePresenter
    {
        private readonly IMyCarLocationStore store = new MyCarLocationStore();
        private readonly MyCarLocationPinner pinner = new MyCarLocationPinner();
        private IMyCarLocationPage carPage;
        private MyCarLocationModel model;

        public override void Setup(IPage page)
        {
            carPage = (IMyCarLocationPage)page;
            carPage.NavigatedTo += OnNavigatedTo;
            carPage.GetDirectionsItemClick += OnGetDirections;
            carPage.PinToStartItemClick += OnPinToStart;
        }

        private async void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            model = store.GetCarLocationModel();
            var position = ApplicationContext.Services.Positioning.Position;
            carPage.IsPinnedToStart = pinner.IsPinned();
            if (model.CarLocation == null)
            {
                if (position == null || position.IsUnknown)
                {
                    carPage.ShowDisabledUI();
                    return;
                }
                model.CarLocation = position;
                model.LastUpdate = DateTime.Now;
                store.SaveCarDetails(model);
            }
            if (position != null && !position.IsUnknown)
                carPage.SetDistanceToMyCarLocation(position.GetDistanceTo(model.CarLocation));
            carPage.Map.Center = GeoHelper.ToNMAACoordinates(model.CarLocation);
            if (model.Address == null)
            {
                carPage.ShowSavingCarLocationUI();
                var found = await ApplicationContext.Services.CreateReverseGeoCoder().ReverseGeoCode(model.CarLocation, ReverseGeocodingMode.OfflineOnline);
                model.Address = found.Destination != null ? found.Destination.AddressTitle : "";
                store.SaveCarDetails(model);
            }
            carPage.Address = model.Address;
            carPage.ShowNormalUI();
        }

        private void OnGetDirections(object sender, RoutedEventArgs e)
        {
            var car = new Destination { Position = model.CarLocation, Address = new Address(), CustomTitle = model.Address };
            OpenDestinationAction.OpenDestination(car, true, new[] { car });
        }

        private void OnPinToStart(object sender, RoutedEventArgs e)
        {
            if (pinner.IsPinned())
                pinner.Unpin();
            else
                pinner.Pin();
            carPage.IsPinnedToStart = pinner.IsPinned();
        }
    }
}
