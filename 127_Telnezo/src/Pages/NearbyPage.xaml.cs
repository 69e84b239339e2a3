/*
 * Shows nearby movies as pushpins on a map and keeps the view model's map range in step with the
 * visible area. The constructor takes the view model from DataContext, listens for its property
 * changes and for map zoom changes, and finds the map's item collection. Each NearMovies change
 * merges movies that are not yet shown into that collection in latitude order. Each zoom change
 * turns the viewport height into MapRange. The search button and the page view event go through
 * the view model and the analytics tracker.
 */
using System;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Maps.Toolkit;
using Telnezo.Common.Controls;
using Telnezo.Common.Model;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Model;
using Telnezo.Resources;
using Telnezo.ViewModels;
using System.ComponentModel;
using Microsoft.Phone.Shell;

namespace Telnezo.Pages
{
    public partial class NearbyPage : PageBasedView
    {
        #region Members

        private NearbyPageViewModel vm;
        private MapItemsControl mapItems; 

        #endregion

        #region Public methods

        public NearbyPage()
        {
            this.InitializeComponent();
            this.nearbyMap.ZoomLevelChanged += nearbyMap_ZoomLevelChanged;
            vm = (NearbyPageViewModel)DataContext;
            vm.PropertyChanged += vm_PropertyChanged;
            // First() throws if the map has no MapItemsControl child; this collection receives the
            // pushpins added in vm_PropertyChanged.
            mapItems = this.nearbyMap.GetChildren().OfType<MapItemsControl>().First();

            var searchIcon = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            searchIcon.Text = AppResources.SearchText;

         }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Nearby page");
            base.OnNavigatedTo(e);
        }
        #endregion

        #region Event handlers
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //update the list of things to show on the map when the list of movies changes
            if (e.PropertyName == "NearMovies")
            {
                // While the view model is busy the list is skipped, so the map only picks up
                // movies from a NearMovies change raised when it is not busy.
                if (vm.IsBusy) return;

                //update map overlay

                var orderedListOfPushpins = vm.NearMovies.OrderBy(m => m.Coordinates.Latitude).ToList();

                // Keeps the collection sorted by descending latitude: each new movie goes just
                // before the first item with a lower latitude. For example, with items at 30 and
                // 10, a movie at 20 is inserted at index 1, giving 30, 20, 10.
                orderedListOfPushpins.ForEach(movie =>
                {

                    // Movies whose CutId is already on the map are skipped, and nothing is removed
                    // here, so pushpins build up across updates.
                    if (!mapItems.Items
                        .ToList()
                        .Where(item => (item as MoviePushpin).CutId == movie.CutId)
                        .Any())
                    {
                        var itemFirstOrDefault = mapItems.Items
                            .Where(i => (i as MoviePushpin).Coordinates.Latitude < movie.Coordinates.Latitude)
                            .FirstOrDefault();

                        //if no item with a lower latitude exists, add at the end
                        if (itemFirstOrDefault == null)
                        {
                        
                            mapItems.Items.Add(movie);
                        }

                        else
                        {
                        var index = mapItems.Items.IndexOf(itemFirstOrDefault);

                        //if item exists, insert at the right position
                        mapItems.Items.Insert(index, movie);
                        }



                    }
                
                });

            }

        }

        private void nearbyMap_ZoomLevelChanged(object sender, MapZoomLevelChangedEventArgs e)
        {
            var topLeft = nearbyMap.ConvertViewportPointToGeoCoordinate(new Point(0, 0));
            var bottomRight = nearbyMap.ConvertViewportPointToGeoCoordinate(
                    new Point(nearbyMap.ActualWidth, nearbyMap.ActualHeight));

            // A corner can fail to convert to a coordinate, and then a fixed wide range is used
            // instead.
            if (topLeft == null || bottomRight == null)
            {
                vm.MapRange = 3000000;
                return;
            }

            var bounds = LocationRectangle.CreateBoundingRectangle(new[] { topLeft, bottomRight });
            // The visible latitude span is scaled by 125000; a span of 0.2 degrees gives a
            // MapRange of 25000.
            vm.MapRange = bounds.HeightInDegrees * 125000;

           

        }

        private void SearchButtonClick(object sender, EventArgs e)
        {
            if (vm != null)
                ExecuteCommand(vm.SearchCommand);
        }
        #endregion
    }

}
