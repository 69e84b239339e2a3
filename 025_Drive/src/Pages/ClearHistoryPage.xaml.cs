using System;
using System.Threading.Tasks;
using System.Windows;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Presenters.Pages;
using Drive.Presenters.Pages.Interfaces;

namespace Drive.Pages
{
    public partial class ClearHistoryPage : ApplicationPage, IClearHistoryPage
    {
        private IClearHistoryPagePresenter presenter;

        public ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        /// <summary>
        /// The presenter is created after InitializeComponent so the page's named controls exist
        /// when it receives the page.
        /// </summary>
        public ClearHistoryPage()
        {
            InitializeComponent();
            presenter = new ClearHistoryPagePresenter(this);
            UpdateItems();
        }

        public void ShowNoConnectionDialog(Func<Task> retryAction)
        {
            ShowRetryDialog(StringResources.wp7_drive_search_no_connection_err, retryAction);
        }

        public void ShowCleanCommuteErrorDialog(Func<Task> retryAction)
        {
            ShowRetryDialog(StringResources.WP_Drive_SomethingWrong, retryAction);
        }

        /// <summary>
        /// Yes runs the clearing again; any other close leaves the data as it is.
        /// </summary>
        private void ShowRetryDialog(string message, Func<Task> retryAction)
        {
            Dialog dialog = new Dialog()
            {
                Message = message,
                FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                SecondButtonText = StringResources.wp7_drive_no_btn_short,
                CloseCallback = async (closeReason) =>
                {
                    if (closeReason == CloseReason.FirstButton)
                    {
                        await retryAction();
                        UpdateItems();
                    }
                }
            };

            dialog.Show(this);
        }

        /// <summary>
        /// An item can be tapped only while there is something to clear.
        /// </summary>
        private void UpdateItems()
        {
            SearchHistoryItem.IsEnabled = !presenter.IsSearchHistoryEmpty;
            RecentDestinationsItem.IsEnabled = !presenter.IsRecentDestinationsEmpty;
            FavoritesItem.IsEnabled = !presenter.IsFavoriteEmpty;
            CommutesItem.IsEnabled = !presenter.IsCommutesDataEmpty;
        }

        private void OnSearchHistoryClick(object sender, RoutedEventArgs e)
        {
            presenter.ClearSearchHistory();
            UpdateItems();
        }

        private void OnRecentDestinationsClick(object sender, RoutedEventArgs e)
        {
            presenter.ClearRecentDestinations();
            UpdateItems();
        }

        private void OnFavoritesClick(object sender, RoutedEventArgs e)
        {
            presenter.ClearFavorites();
            UpdateItems();
        }

        private async void OnCommutesClick(object sender, RoutedEventArgs e)
        {
            await presenter.ClearCommutesAsync();
            UpdateItems();
        }
    }
}
