using System;
using System.Linq;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// One commute (the model's CurrentCommuteId) on the map: its tracks in the track browser, each with
    /// its time to arrive and length, after their traffic is updated.
    /// </summary>
    public class CommuteOverviewPagePresenter : ApplicationPagePresenter
    {
        private ICommuteOverviewPage commuteOverviewPage;
        private IMyRouteService myRoute;
        private ICommute commute;

        public override void Setup(IPage page)
        {
            myRoute = ApplicationContext.Services.MyRoute;
            commuteOverviewPage = (ICommuteOverviewPage)page;
            commuteOverviewPage.NavigatedTo += OnNavigatedTo;
            commuteOverviewPage.NavigatedFrom += OnNavigatedFrom;
            commuteOverviewPage.OrientationChanged += (sender, e) => commuteOverviewPage.TrackBrowserControl.ReorientateItems(e.Orientation);
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            var commuteId = ApplicationModel.Instance.CurrentCommuteId;
            commute = commuteId.HasValue ? ApplicationContext.Services.MyRouteStorage.GetCommuteById(commuteId.Value) : null;
            if (commute == null)
            {
                NavigationHelper.PopBack();
                return;
            }
            commuteOverviewPage.MapControl.Center = commute.Start.Coordinates;
            ShowTracks();
            myRoute.UpdateTraffic(commute, OnTrafficUpdated,
                error => commuteOverviewPage.TrafficUpdateInfo = StringResources.WP_Drive_MyCommute_LiveTile_offline);
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            if (commute != null)
                myRoute.CancelTrafficUpdate(commute);
        }

        private void OnTrafficUpdated(DateTime updated)
        {
            // The commute is read again: its tracks now carry the traffic's times.
            commute = ApplicationContext.Services.MyRouteStorage.GetCommuteById(commute.Id) ?? commute;
            ShowTracks();
            commuteOverviewPage.TrafficUpdateInfo = string.Format("{0} {1:t}", StringResources.WP_Drive_MyCommute_LiveTile_timestamp, updated);
        }

        /// <summary>
        /// A track item for each of the commute's tracks, the fastest one that is not blocked first.
        /// </summary>
        private void ShowTracks()
        {
            var trackBrowser = commuteOverviewPage.TrackBrowserControl;
            trackBrowser.Children.Clear();
            var tracks = commute.Tracks.OrderBy(t => t.IsBlocking).ThenBy(t => t.EstimatedTime).ToList();
            foreach (var track in tracks)
            {
                var time = MeasureHelper.GetReadableTimeToDestination(track.EstimatedTime.TotalSeconds);
                var length = MeasureHelper.GetReadableDistanceToDestination((int)track.Length, ApplicationContext.Services.AppSettings.Unit);
                var item = new TrackBrowserItem
                {
                    TrackId = track.Id,
                    DestinationName = commute.DestinationName,
                    EstimationValue = time.Value,
                    EstimationUnit = time.Unit,
                    DistanceValue = length.Value,
                    DistanceUnit = length.Unit,
                    IsPrimary = track == tracks[0],
                    LastEstimatedTime = track.EstimatedTime
                };
                trackBrowser.AddElement(item, "Track" + track.Id);
            }
            trackBrowser.ReorientateItems(commuteOverviewPage.Orientation);
            commuteOverviewPage.SlideInTrackBrowser();
        }
    }
}
