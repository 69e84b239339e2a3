using System;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Common.Controls;
using Drive.Common.Utils;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Sets up a commute (its start, end and times) or edits a saved one (the query's commuteId), and
    /// saves it in the commute store, where the commute tile's agent reads it. The start, end and times
    /// are picked on the pages this one opens, into the model's CommuteEditInfo.
    /// </summary>
    public class CommuteEditPagePresenter : ApplicationPagePresenter
    {
        private ICommuteEditPage commuteEditPage;
        private IMyRouteStorageService myRouteStorage;
        private IAnalyticsService analytics;
        private CommuteEditInfo commuteEditInfo;

        /// <summary>
        /// The saved commute being edited and its way back (both null for a new commute).
        /// </summary>
        private ICommute editedCommute;
        private ICommute editedReturnCommute;
        private bool creationCancelled;

        public override void Setup(IPage page)
        {
            myRouteStorage = ApplicationContext.Services.MyRouteStorage;
            analytics = ApplicationContext.Services.Analytics;
            commuteEditPage = (ICommuteEditPage)page;
            commuteEditPage.NavigatedTo += OnNavigatedTo;
            commuteEditPage.FromButtonClick += OnFromButtonClicked;
            commuteEditPage.ToButtonClick += OnToButtonClicked;
            commuteEditPage.WhenButtonClick += OnWhenButtonClicked;
            commuteEditPage.SaveButtonClick += OnSaveButtonClicked;
            commuteEditPage.DeleteButtonClick += OnDeleteButtonClicked;
            commuteEditPage.CancelButtonClick += OnCancelButtonClicked;
            commuteEditPage.PinToStartButtonClick += OnPinToStartButtonClicked;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            string commuteId;
            if (e.NavigationMode == NavigationMode.New && commuteEditPage.QueryString.TryGetValue("commuteId", out commuteId))
            {
                editedCommute = myRouteStorage.GetCommuteById(uint.Parse(commuteId));
                if (editedCommute != null)
                    ApplicationModel.Instance.CommuteEditInfo = CreateEditInfo(editedCommute);
            }

            // Back from a picking page: nothing is being picked any more.
            commuteEditInfo = ApplicationModel.Instance.CommuteEditInfo;
            commuteEditInfo.SetCurrentEditState(CommuteEditInfo.EditState.None);

            if (editedCommute != null)
                commuteEditPage.ApplyEditState(string.Format("{0} {1}", StringResources.WP_Drive_MyCommute_to, editedCommute.DestinationName));
            else
                commuteEditPage.PageTitleText = StringResources.WP_Drive_MyCommute_button_1;

            // A new commute starts from where the phone is, until another start is picked.
            if (!commuteEditInfo.HasStartPoint && !commuteEditInfo.HasEndPoint)
                commuteEditInfo.IsStartPointCurrentPosition = true;
            commuteEditPage.UpdateItems(commuteEditInfo);
            if (commuteEditInfo.IsStartPointCurrentPosition && !commuteEditInfo.HasStartPoint)
                LocateStartPoint();
        }

        /// <summary>
        /// The phone's place, named by its address, becomes the start.
        /// </summary>
        private async void LocateStartPoint()
        {
            var position = ApplicationContext.Services.Positioning.Position;
            if (position == null || position.IsUnknown)
                return;
            var destination = await ApplicationContext.Services.FavoritesService.GetLocationAtAsync(position);
            if (commuteEditInfo.IsStartPointCurrentPosition && !commuteEditInfo.HasStartPoint)
            {
                commuteEditInfo.StartPoint = destination;
                commuteEditPage.UpdateItems(commuteEditInfo);
            }
        }

        private void OnFromButtonClicked(object sender, RoutedEventArgs e)
        {
            commuteEditInfo.SetCurrentEditState(CommuteEditInfo.EditState.StartPoint);
            NavigationHelper.Navigate("/Pages/CommuteEditLocationPickerPage.xaml");
        }

        private void OnToButtonClicked(object sender, RoutedEventArgs e)
        {
            commuteEditInfo.SetCurrentEditState(CommuteEditInfo.EditState.EndPoint);
            NavigationHelper.Navigate("/Pages/CommuteEditLocationPickerPage.xaml");
        }

        private void OnWhenButtonClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/CommuteEditTimePage.xaml");
        }

        /// <summary>
        /// The commute (and its way back, when it has a back time) is created first; an edited one
        /// replaces the saved one only once the new one is there.
        /// </summary>
        private async void OnSaveButtonClicked(object sender, RoutedEventArgs e)
        {
            creationCancelled = false;
            commuteEditPage.ShowCommuteCreationProgress = true;
            var result = await myRouteStorage.CreateCommuteAsync(commuteEditInfo.StartPoint, commuteEditInfo.EndPoint, commuteEditInfo.ToTime, commuteEditInfo.BackTime);
            commuteEditPage.ShowCommuteCreationProgress = false;
            if (creationCancelled)
                return;
            if (result.Error != MyRouteError.None)
            {
                ShowErrorDialog();
                return;
            }

            DeleteEditedCommute();
            ApplicationModel.Instance.CommuteEditInfo = new CommuteEditInfo();
            LiveTileHelper.UpdateLiveTile();

            if (commuteEditPage.NavigationService.BackStack.Any(entry => entry.Source.OriginalString.StartsWith("/Pages/FTU/MyRouteSetupPage.xaml")))
            {
                // The first commute of the commute introduction: its last step offers the tile.
                NavigationHelper.Navigate("/Pages/FTU/MyRoutePinToStartPage.xaml");
            }
            else if (MyRouteTileHelper.FindCommuteTile() == null)
            {
                commuteEditPage.ApplyPinToStartState(CreateTileInfo(result.Commute));
            }
            else
            {
                GoToCommuteList();
            }
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            creationCancelled = true;
            myRouteStorage.CancelCommuteCreation();
            commuteEditPage.ShowCommuteCreationProgress = false;
        }

        private void OnDeleteButtonClicked(object sender, RoutedEventArgs e)
        {
            DeleteEditedCommute();
            ApplicationModel.Instance.CommuteEditInfo = new CommuteEditInfo();
            LiveTileHelper.UpdateLiveTile();
            NavigationHelper.PopBack();
        }

        private void OnPinToStartButtonClicked(object sender, RoutedEventArgs e)
        {
            analytics.LogEvent("MC_PIN_TO_START");
            LiveTileHelper.CreateEmptyTile();
            LiveTileHelper.UpdateLiveTile();
            GoToCommuteList();
        }

        private void DeleteEditedCommute()
        {
            if (editedCommute != null)
                myRouteStorage.DeleteCommute(editedCommute);
            if (editedReturnCommute != null)
                myRouteStorage.DeleteCommute(editedReturnCommute);
            editedCommute = editedReturnCommute = null;
        }

        /// <summary>
        /// Back to the commutes' list when it opened this page, else to a new list in this page's place.
        /// </summary>
        private void GoToCommuteList()
        {
            if (commuteEditPage.NavigationService.BackStack.Any(entry => entry.Source.OriginalString.StartsWith("/Pages/CommuteListPage.xaml")))
            {
                NavigationHelper.PopToPage("/Pages/CommuteListPage.xaml");
                return;
            }
            NavigationHelper.Navigate("/Pages/CommuteListPage.xaml");
            NavigationHelper.RemoveBackEntry();
        }

        /// <summary>
        /// A saved commute as the page edits it: its places as the favourites they are linked to, its
        /// time today, and the back time of the commute that returns from its end to its start.
        /// </summary>
        private CommuteEditInfo CreateEditInfo(ICommute commute)
        {
            editedReturnCommute = myRouteStorage.GetAllCommutes()
                .FirstOrDefault(c => c.Id != commute.Id && c.Start.Id == commute.End.Id && c.End.Id == commute.Start.Id);
            return new CommuteEditInfo
            {
                IsManualCreation = true,
                StartPoint = myRouteStorage.GetDestinationForPlace(commute.Start) ?? commute.Start.ToDriveDestination(),
                EndPoint = myRouteStorage.GetDestinationForPlace(commute.End) ?? commute.End.ToDriveDestination(),
                ToTime = DateTime.Today.AddSeconds(commute.StartTime),
                BackTime = editedReturnCommute != null ? DateTime.Today.AddSeconds(editedReturnCommute.StartTime) : (DateTime?)null
            };
        }

        private static MyRouteMenuTileInfo CreateTileInfo(ICommute commute)
        {
            var track = commute.Tracks.FirstOrDefault();
            return new MyRouteMenuTileInfo
            {
                HasCommute = true,
                DestinationName = commute.DestinationName,
                TravelTime = track != null ? track.TravelTime : TimeSpan.Zero,
                EstimatedTime = track != null ? track.EstimatedTime : TimeSpan.Zero,
                Warning = track != null && track.IsBlocking ? WarningLevel.Blocked : WarningLevel.Normal,
                IsOnline = true,
                GPSEnabled = true,
                IsUserEnabled = true
            };
        }

        private void ShowErrorDialog()
        {
            new Dialog
            {
                Message = StringResources.WP_Drive_SomethingWrong,
                FirstButtonText = StringResources.wp7_drive_ok_btn_short
            }.Show(commuteEditPage);
        }
    }
}
