/*
 * Runs the profile summary page, which is built on a panorama whose sections load likes, following
 * and followers on demand. The constructor builds the application bar and takes the view model
 * from DataContext. Moving to section 1, 2 or 3 calls the matching load method on the view model.
 * Tapping a video runs its detail command, and tapping a user card opens that user's profile. Both
 * handlers clear the selection afterwards. Leaving the page removes its Messenger registrations.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Controls;
using Telnezo.Resources;
using Telnezo.ViewModels;
using Telnezo.ViewModels.Base;

namespace Telnezo.Pages
{
    public partial class ProfileSummaryPage
    {
        #region Members

        private ProfileSummaryViewModel viewModel;
        private ApplicationBarIconButton searchIcon;
        private ApplicationBarMenuItem notificationsMenu;
        #endregion

        #region Public methods

        /// <summary>
        /// Ctor.
        /// </summary>
        public ProfileSummaryPage()
        {
            this.InitializeComponent();
            this.CreateAppBarIcons();
         
            this.viewModel = DataContext as ProfileSummaryViewModel;

            //because the pano and the pivot control handle in different ways scrolling, we need to trigger load more commands when the index of the pivot changes
            this.PanoContainer.SelectionChanged += PanoContainer_SelectionChanged;

        }

        /// <summary>
        /// Section 0 starts nothing here; only sections 1 to 3 trigger their lists to load.
        /// </summary>
        void PanoContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PanoContainer.SelectedIndex == 1)
                this.viewModel.GoToLikes();
            else if (PanoContainer.SelectedIndex == 2)
                this.viewModel.GoToFollowing();
            else
                if (PanoContainer.SelectedIndex == 3)
                    this.viewModel.GoToFollowers();

        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
          
            base.OnNavigatedTo(e);
            GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Profile summary page");
        }

        /// <summary>
        /// Clears the selected item in the listbox.
        /// <param name="sender" />
        /// <param name="e" />
        /// </summary>
        private void VideoSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as InfiniteLongListSelector;

            if (list.SelectedItem != null)
            {
                var videoInfoViewModel = list.SelectedItem as VideoInfoViewModel;

                // The page itself is passed as the command parameter to both CanExecute and
                // Execute.
                if (videoInfoViewModel.MovieDetailCommand.CanExecute(this))
                    videoInfoViewModel.MovieDetailCommand.Execute(this);

                // Setting SelectedItem to null raises SelectionChanged again. The null check above
                // makes that second call do nothing, and clearing lets the same video be tapped
                // again.
                list.SelectedItem = null;
            }
        }

        private void UserListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as InfiniteLongListSelector;

            // The same early return absorbs the SelectionChanged raised when the selection is
            // cleared below.
            if (list.SelectedItem == null) return;

            var userInfo = list.SelectedItem as UserCardViewModel;

            if (userInfo != null)
            {
                // A selected item that is not a UserCardViewModel navigates nowhere but is still
                // deselected.
                VMLocator.Instance.Resolve<INavigationService>().NavigateToProfileSummary(userInfo.Id);
            }

            list.SelectedItem = null;
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Unregister(this) drops every Messenger registration held by this page instance, so
            // messages stop reaching it once it is no longer shown.
            Messenger.Default.Unregister(this);
        }


        #endregion
        #region Private methods
        private void CreateAppBarIcons()
        {
            searchIcon = new ApplicationBarIconButton
            {
                IconUri = new Uri("/Assets/AppBar/baricon-search.png", UriKind.Relative),
                    Text = AppResources.SearchText
            };
            searchIcon.Click += OnSearchClicked;

            
          notificationsMenu = new ApplicationBarMenuItem
            {
                    
                Text = AppResources.NotificationsText
            };
          notificationsMenu.Click += notificationsMenu_Click;
          // The notifications item is appended without clearing the existing menu items, unlike
          // the buttons below.
          ApplicationBar.MenuItems.Add(notificationsMenu);

            ApplicationBar.IsVisible = true;
            // The buttons are cleared first so that the search button is the only one on the bar.
            ApplicationBar.Buttons.Clear();
            ApplicationBar.Buttons.Add(searchIcon);
         }

        void notificationsMenu_Click(object sender, EventArgs e)
        {
            var navigationService = VMLocator.Instance.Resolve<INavigationService>();
            navigationService.NavigateToActivity();

        }
        private void OnSearchClicked(object sender, EventArgs e)
        {
            ExecuteCommand(this.viewModel.SearchCommand);
        }
        #endregion
    }
}
