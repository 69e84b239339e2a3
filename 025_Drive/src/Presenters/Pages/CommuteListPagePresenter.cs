using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Presenters.CommonActions;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Nokia.NMAA;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// The saved commutes: the first pivot item lists them all (to open, edit or delete one, or to set
    /// up a new one), then each commute has its own pivot item with its traffic, updated when shown.
    /// The commute that starts near the phone about now is shown first.
    /// </summary>
    public class CommuteListPagePresenter : ApplicationPagePresenter
    {
        private ICommuteListPage commuteListPage;
        private IMyRouteStorageService myRouteStorage;
        private IMyRouteService myRoute;
        private ICommute trafficCommute;

        public override void Setup(IPage page)
        {
            myRouteStorage = ApplicationContext.Services.MyRouteStorage;
            myRoute = ApplicationContext.Services.MyRoute;
            commuteListPage = (ICommuteListPage)page;
            commuteListPage.NavigatedTo += OnNavigatedTo;
            commuteListPage.NavigatedFrom += OnNavigatedFrom;
            commuteListPage.CreateCommuteButtonClick += OnCreateCommuteButtonClicked;
            commuteListPage.PivotSelectionChanged += OnPivotSelectionChanged;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            MyRoutePageNavigationAction.CheckAndRemoveBackEntries(e.Uri);
            LoadCommutes();
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            CancelTrafficUpdate();
        }

        /// <summary>
        /// The lists are made again on each visit, so a commute saved or deleted meanwhile shows.
        /// </summary>
        private void LoadCommutes()
        {
            CancelTrafficUpdate();
            var commutes = myRouteStorage.GetAllCommutes();
            var pivotItems = commutes.Select(CreatePivotItem).ToList();
            commuteListPage.PivotItems = pivotItems;
            commuteListPage.SetupAllCommuteItems(commutes.Select(CreateListItem).ToList<UIElement>());

            var position = ApplicationContext.Services.Positioning.Position;
            if (position == null || position.IsUnknown)
                return;
            var suggested = myRoute.SuggestCommutes(GeoHelper.ToNMAACoordinates(position), DateTime.Now.ToUnixTimestamp()).FirstOrDefault();
            // The page has put its edit item first in the list.
            var suggestedItem = suggested != null ? pivotItems.FirstOrDefault(item => item.DataContext is ICommute && ((ICommute)item.DataContext).Id == suggested.Id) : null;
            if (suggestedItem != null)
                commuteListPage.SelectPivot(suggestedItem);
        }

        private UIElement CreateListItem(ICommute commute)
        {
            var item = new CommuteListBoxItem
            {
                CommuteId = commute.Id,
                CommuteTitle = string.Format("{0} {1}", StringResources.WP_Drive_MyCommute_to, commute.DestinationName),
                CommuteSubtitle = GetCommuteDescription(commute)
            };
            item.Tap += (sender, e) => OpenOverview(commute);
            item.EditClick += (sender, e) => NavigationHelper.Navigate("/Pages/CommuteEditPage.xaml?commuteId=" + commute.Id);
            item.DeleteClick += (sender, e) => DeleteCommute(commute);
            return item;
        }

        private PivotItem CreatePivotItem(ICommute commute)
        {
            var content = new CommutePivotItemContent { CommuteAddress = GetCommuteDescription(commute) };
            content.Tap += (sender, e) => OpenOverview(commute);
            return new PivotItem
            {
                Header = string.Format("{0} {1}", StringResources.WP_Drive_MyCommute_to, commute.DestinationName),
                Content = content,
                DataContext = commute
            };
        }

        /// <summary>
        /// Where the commute starts and ends, and when: "Home - Work 08:00".
        /// </summary>
        private static string GetCommuteDescription(ICommute commute)
        {
            return string.Format("{0} - {1} {2:t}", commute.Start.Name, commute.End.Name, DateTime.Today.AddSeconds(commute.StartTime));
        }

        private void OnPivotSelectionChanged(object sender, PivotItem pivotItem)
        {
            CancelTrafficUpdate();
            var commute = pivotItem.DataContext as ICommute;
            var content = pivotItem.Content as CommutePivotItemContent;
            if (commute == null || content == null)
                return;
            trafficCommute = commute;
            myRoute.UpdateTraffic(commute,
                updated => content.TrafficUpdateInfo = string.Format("{0} {1:t}", StringResources.WP_Drive_MyCommute_LiveTile_timestamp, updated),
                error => content.TrafficUpdateInfo = StringResources.WP_Drive_MyCommute_LiveTile_offline);
        }

        private void CancelTrafficUpdate()
        {
            if (trafficCommute != null)
                myRoute.CancelTrafficUpdate(trafficCommute);
            trafficCommute = null;
        }

        private void OnCreateCommuteButtonClicked(object sender, RoutedEventArgs e)
        {
            ApplicationModel.Instance.CommuteEditInfo = new CommuteEditInfo { IsManualCreation = true };
            NavigationHelper.Navigate("/Pages/CommuteEditPage.xaml");
        }

        private void OpenOverview(ICommute commute)
        {
            ApplicationModel.Instance.CurrentCommuteId = commute.Id;
            NavigationHelper.Navigate("/Pages/CommuteOverviewPage.xaml");
        }

        private void DeleteCommute(ICommute commute)
        {
            myRouteStorage.DeleteCommute(commute);
            LiveTileHelper.UpdateLiveTile();
            LoadCommutes();
        }
    }
}
