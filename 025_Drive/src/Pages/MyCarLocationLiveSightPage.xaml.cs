/*
 * Shows the saved car location in LiveSight. The constructor builds a map control in code, loads
 * the car location from MyCarLocationStore, places a bubble marker for it on its own layer, and
 * opens LiveSight with CarLsTextureProvider, which draws the distance card for that bubble marker.
 * Leaving goes through back navigation: both the back key and a user request to close LiveSight
 * end in NavigationService.GoBack. The map is disposed once the page is removed from the journal.
 */
using Nokia.Maps.OneWorld;
using System.ComponentModel;
using System;
using System.Device.Location;
using System.Windows;
using Drive.Entities;
using Drive.Services;
using Microsoft.Phone;
using Drive.Pages.Interfaces;
using Drive.FrameworkExtensions;

namespace Drive.Pages
{
    public partial class MyCarLocationLiveSightPage : ApplicationPage, IMyCarLocationLiveSightPage
    {
        private readonly MapControl _map;
        private readonly Layer _layer;
        private readonly MyCarLocationModel _model;

        public MapControl Map
        {
            get { return _map; }
        }

        public MyCarLocationLiveSightPage()
        {
            InitializeComponent();

            _map = new MapControl(new OneWorldLocationSource());
            LayoutRoot.Children.Add(_map);

            _model = GetCarLocationModel();

            _layer = new Layer();
            Map.Layers.Add(_layer);
            // Centres the map on the user's current position, not on the car; the car appears only
            // as a marker.
            Map.Center = ApplicationContext.Services.Positioning.Position;
            AddCarMarker();

            Map.LiveSight.IsVisibleChanging += OnLiveSightVisibleChanging;
            Map.LiveSight.ActivationAnimation = ActivationAnimation.Jump;
            Map.LiveSight.TextureProvider = new CarLsTextureProvider();
            Map.LiveSight.IsPauseSceneEnabled = false;
            Map.LiveSight.IsVisible = true;
        }

        private MyCarLocationModel GetCarLocationModel()
        {
            var carLocationStore = new MyCarLocationStore();
            return carLocationStore.GetCarLocationModel();
        }

        private void AddCarMarker()
        {
            // With no stored model or no car location, LiveSight opens with an empty layer.
            if (_model == null || _model.CarLocation == null)
            {
                return;
            }

            GeoCoordinate location = _model.CarLocation;
            AddCarMarker(location);
        }

        private void OnLiveSightVisibleChanging(object sender, LiveSightIsVisibleEventArgs e)
        {
            if (e.Reason.HasValue)
            {
                var reason = e.Reason;
                if (reason.Value == LiveSightChangeReason.UserRequest && reason.HasValue)
                {
                    // The user's close request is cancelled and turned into back navigation, so
                    // LiveSight is never hidden while the page stays open.
                    e.Cancel = true;
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            StopLiveSight();
            // The default back handling is cancelled after LiveSight is stopped, and the page
            // navigates back itself only when a back entry exists.
            e.Cancel = true;
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            StopLiveSight();
            // The map created in the constructor is disposed here, after LiveSight has been
            // hidden.
            Map.Dispose();
        }

        private void StopLiveSight()
        {
            // Clears the jump animation set in the constructor before hiding the view.
            Map.LiveSight.ActivationAnimation = ActivationAnimation.None;
            Map.LiveSight.IsVisible = false;
        }

        private void AddCarMarker(GeoCoordinate location)
        {
            //icon:
            var iconBitmap = new RasterImageData(new Size(48, 48));
            iconBitmap.SetDataAsync(new AppResourceImageDataProvider(new Uri("/Drive;component/Assets/Images/MyCarLocation/livesight_carlocation.png", UriKind.Relative)));

            //marker:
            var marker = new BubbleMarker
            {
                Location = location,
                Title = Common.Assets.i18n.StringResources.wp_drive_myCarLocation_yourCar_e1c,
                MarkerImage = new MarkerImage {ImageData = iconBitmap},
            };
            
            //liveSightImage:
            var size = new Size(Texture.IconWidth, Texture.IconHeight);
            var liveImageBitmap = new RasterImageData(size) {Size = size};
            liveImageBitmap.SetDataAsync(new AppResourceImageDataProvider(new Uri("/Drive;component/Assets/Images/MyCarLocation/livesight_carlocation.png", UriKind.Relative)));

            //marker overwritten
            marker.LiveSightImages.TiltedUpImage = new MarkerImage { ImageData = liveImageBitmap };
            // When tilted down, the marker shows its 48x48 map icon; when tilted up, it shows the
            // same image at LiveSight icon size.
            marker.LiveSightImages.TiltedDownImage = marker.MarkerImage;

            //add to layer for livesight
            _layer.MapObjects.Add(marker);
        }

    }
}
