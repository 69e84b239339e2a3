/*
 * Main hub page. On a fresh navigation it initializes the feeds and picks controls' view models in
 * turn and clears the busy flag. It then starts watching the picks collection to show or hide an
 * empty-list message, and builds the application bar. The bar is rebuilt from scratch: buttons and
 * menu items are cleared, created anew with click handlers, and added in a fixed order. Each click
 * handler forwards to one command on the hub view model, with a null parameter, through
 * ExecuteCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Windows.System;
using Microsoft.Phone.Shell;
using GoogleAnalytics;
using Telnezo.Common.ViewModels;
using Telnezo.Resources;
using Windows.Phone.System.UserProfile;
using System.ComponentModel;

namespace Telnezo.Pages
{
    public partial class MainHubPage : PageBasedView
    {
        #region Private properties.

        /// <summary>
        /// Set by a direct cast in the constructor, so a DataContext of another type throws there
        /// rather than leaving this null.
        /// </summary>
        private MainHubPageViewModel viewModel;

        #region local variables for managing applicationBar

        /// <summary>
        /// These fields hold the app bar controls built by GenerateAppBar and are replaced with new
        /// instances each time it runs.
        /// </summary>
        private ApplicationBarIconButton searchButton;
        private ApplicationBarIconButton addFriendsButton;
        private ApplicationBarMenuItem settingsMenu;
        private ApplicationBarMenuItem feedbackMenu;
        private ApplicationBarMenuItem supportMenu;
        private ApplicationBarMenuItem logoutMenu;
        private ApplicationBarMenuItem aboutMenu;
        private ApplicationBarMenuItem twitterMenu;
        private ApplicationBarMenuItem tipsMenu;
        private ApplicationBarMenuItem notificationsMenu;

        #endregion

        #endregion

        #region Constructor.

        public MainHubPage()
        {
            this.InitializeComponent();
            this.viewModel = (MainHubPageViewModel)this.DataContext;
        }

        #endregion

        #region Navigation Magic

        /// <summary>
        /// Because this is async void, an exception from either awaited initialization is not seen
        /// by the navigation caller. If one throws, IsBusy is not cleared, the handler is not
        /// attached and the app bar is not built.
        /// </summary>
        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Main hub");

            // Back navigations and other non-New modes return here, right after the analytics view
            // is sent. The controls are not reloaded, the PropertyChanged handler is not attached
            // a second time, and the app bar built on the first visit stays as it is.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.New)
                return;

            // get both viewmodels in the user control
            var feedsControlViewModel = (Telnezo.ViewModels.FeedsViewModel)FeedControl.DataContext;
            // Both casts are direct, so either control having a DataContext of another type throws
            // InvalidCastException before anything loads.
            var picksControlViewModel = (Telnezo.ViewModels.TelnezoPicksViewModel)TelnezoPicksControl.DataContext;

            // gel all friends, friends of friends, and telnezo picks asynchronously
            await feedsControlViewModel.InitializeAsync();
            // Picks initialization starts only after the feeds task has completed, because each
            // await finishes before the next call begins.
            await picksControlViewModel.Initialize();

            this.viewModel.IsBusy = false;

            // Attached after both initializations finish, so a VideoInfoCollection change raised
            // during Initialize is not handled here. Until the next change, emptyListMessage keeps
            // the visibility set in XAML.
            picksControlViewModel.PropertyChanged += new PropertyChangedEventHandler(MainHubPage_PropertyChanged);

            // this will manage the app bar buttons appropriately
            this.GenerateAppBar();
        }

        private void MainHubPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property is matched by its string name, so renaming it on the view model stops
            // this toggle without any compile error.
            if (e.PropertyName == "VideoInfoCollection")
            {
                // Example: a collection with 3 items collapses the message and returns; with 0
                // items, execution falls through and makes the message visible.
                if (((Telnezo.ViewModels.TelnezoPicksViewModel)sender).VideoInfoCollection.Count > 0)
                {
                    emptyListMessage.Visibility = Visibility.Collapsed;
                    return;
                }

                emptyListMessage.Visibility = Visibility.Visible;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        #endregion

        #region app bar stuffs

        /// <summary>
        /// Clearing first removes whatever the XAML or an earlier call placed on the bar, so the
        /// buttons are not added twice. Buttons appear in the order they are added: add friends,
        /// then search.
        /// </summary>
        private void GenerateAppBar()
        {
            // default appbar stuffs
            this.ApplicationBar.Buttons.Clear();
            this.ApplicationBar.MenuItems.Clear();

            // add friends button
            this.addFriendsButton = new ApplicationBarIconButton
                                    {
                                        Text = AppResources.AddFriendsText,
                                        IconUri = new Uri("/Assets/AppBar/addFriend.png", UriKind.Relative)
                                    };
            this.addFriendsButton.Click += this.addFriendsButton_Click;
            this.ApplicationBar.Buttons.Add(this.addFriendsButton);

            // search button
            this.searchButton = new ApplicationBarIconButton
                                    {
                                        Text = AppResources.SearchText,
                                        IconUri = new Uri("/Assets/AppBar/search.png", UriKind.Relative)
                                    };
            this.searchButton.Click += this.searchButton_Click;
            this.ApplicationBar.Buttons.Add(this.searchButton);

            this.AddMenuItemsForFirstPanorama();
        }

        /// <summary>
        /// Menu items appear in the order they are added: settings, about, feedback, support,
        /// Twitter, tips, logout, notifications. Reordering the Add calls reorders the menu.
        /// </summary>
        private void AddMenuItemsForFirstPanorama()
        {
            // settings menu
            this.settingsMenu = new ApplicationBarMenuItem { Text = AppResources.SettingsPageTitleText };
            this.settingsMenu.Click += this.settingsMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.settingsMenu);

            // about menu
            this.aboutMenu = new ApplicationBarMenuItem
            {
                Text = AppResources.SettingsPageAboutTitleText
            };
            this.aboutMenu.Click += this.aboutMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.aboutMenu);

            // Feedback menu
            this.feedbackMenu = new ApplicationBarMenuItem { Text = AppResources.Feedback };
            this.feedbackMenu.Click += this.feedbackMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.feedbackMenu);

            // Support menu
            this.supportMenu = new ApplicationBarMenuItem
            {
                Text = AppResources.SettingsPageSupportTitleText
            };
            this.supportMenu.Click += this.supportMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.supportMenu);

            // twitter menu
            this.twitterMenu = new ApplicationBarMenuItem
            {
                Text = AppResources.MainHubTwitter
            };
            this.twitterMenu.Click += this.twitterMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.twitterMenu);

            // video tips
            this.tipsMenu = new ApplicationBarMenuItem
            {
                Text = AppResources.MainHubTips
            };
            this.tipsMenu.Click += this.tipsMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.tipsMenu);

            // logout menu
            this.logoutMenu = new ApplicationBarMenuItem { Text = AppResources.Logout };
            this.logoutMenu.Click += this.logoutMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.logoutMenu);

            // notifications
            this.notificationsMenu = new ApplicationBarMenuItem
            {
                Text = AppResources.NotificationsText
            };
            this.notificationsMenu.Click += this.notificationsMenu_Click;
            this.ApplicationBar.MenuItems.Add(this.notificationsMenu);
        }

        #endregion

        #region Click event handlers.

        /// <summary>
        /// Each handler in this region passes a null parameter, so the commands it targets receive
        /// no argument from the app bar.
        /// </summary>
        private void notificationsMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.NavigateToNotificationsCommand, null);
        }

        private void tipsMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.NavigateToTips, null);
        }

        private void twitterMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.NavigateToTwitter, null);
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.SearchCommand, null);
        }

        private void addFriendsButton_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.AddFriendCommand, null);
        }

        private void supportMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.OpenSupportWebCommand, null);
        }

        private void feedbackMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.SendFeedbackMailCommand, null);
        }

        private void logoutMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.LogoutCommand, null);
        }

        private void aboutMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.AboutCommand, null);
        }

        private void settingsMenu_Click(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.SettingsCommand, null);
        }

        #endregion
    }
}
