/*
 * Code-behind for an add-friends page that takes its orders from MVVM Light messenger messages
 * rather than view model properties. While the page is shown, an AddFriendsVisualStates message
 * switches the visual state and the application bar, and a Uri message loads the embedded browser.
 * OnNavigatedTo registers both subscriptions and OnNavigatedFrom removes them, so they last only
 * while the page is on screen. Completed browser navigations go back through the view model's
 * BrowserNavigatedCommand. The application bar is built once in the constructor, and the two
 * invite menu items are kept in fields so they can be put on the menu or cleared as the state
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using GoogleAnalytics;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telnezo.Resources;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
    public partial class AddFriendsPage : PageBasedView
    {
        /// <summary>
        /// Last state received by VisualStateChanged. CheckInviteIcon and OnInviteClick read it to
        /// pick the invite menu item and command. It holds the enum's default value until a message
        /// arrives.
        /// </summary>
        private AddFriendsVisualStates visualState;

        private ApplicationBarIconButton cameraButton;

        /// <summary>
        /// Built in GenerateAppBar, but only placed on the menu in the Facebook-friends state.
        /// </summary>
        private ApplicationBarMenuItem inviteFacebookButton;

        private ApplicationBarMenuItem inviteContactsButton;

        private AddFriendsPageViewModel viewModel;

        #region Constructor

        public AddFriendsPage()
        {
            this.InitializeComponent();
            this.GenerateAppBar();
            this.web.IsScriptEnabled = true;
            this.web.Navigated += this.OnWebBrowserNavigated;
            // Read after the application bar is built; the browser and invite handlers use this
            // field directly.
            viewModel = DataContext as AddFriendsPageViewModel;
        }

        private void NavigateTo(Uri uri)
        {
            // Each Uri message records a page view and clears browser cookies before loading the
            // address.
            AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Add friend page");
            this.web.ClearCookiesAsync();
            this.web.Navigate(uri);
        }

        private void OnWebBrowserNavigated(object sender, NavigationEventArgs e)
        {
            this.ExecuteCommand(this.viewModel.BrowserNavigatedCommand, e.Uri);
        }

        #endregion

        #region Private Methods
        
        #region NavigationMethods

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Messages sent before this page is navigated to are not received, because the
            // handlers are only registered here.
            Messenger.Default.Register<AddFriendsVisualStates>(this, this.VisualStateChanged);
            Messenger.Default.Register<Uri>(this, this.NavigateTo);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // After leaving, messages sent while another page is shown no longer reach this one.
            Messenger.Default.Unregister<AddFriendsVisualStates>(this);
            Messenger.Default.Unregister<Uri>(this);
        }

        #endregion

        #region EventHandlers

        private void VisualStateChanged(AddFriendsVisualStates value)
        {
            this.visualState = value;
            // The enum member's name is used as the visual state name, so each member needs a
            // matching XAML state for GoToState to switch. For example, ShowBrowser goes to the
            // "ShowBrowser" state.
            VisualStateManager.GoToState(this, visualState.ToString(), true);
            // The options and browser states hide the whole bar; every other state shows it, along
            // with the camera button.
            switch (this.visualState)
            {
                    case AddFriendsVisualStates.ShowOptions:
                    case AddFriendsVisualStates.ShowBrowser:
                    this.ApplicationBar.IsVisible = false;
                    break;
                
                default:
                    this.ApplicationBar.IsVisible = true;
                    break;
            }
            this.CheckInviteIcon();
        }

        private void CheckInviteIcon()
        {
            // Any state other than the two friend lists clears the menu; for example, ShowBrowser
            // removes whichever invite item was added.
            if (this.visualState == AddFriendsVisualStates.ShowFacebookFriends)
            {
                this.ApplicationBar.MenuItems.Add(inviteFacebookButton);
            }
            else if (this.visualState == AddFriendsVisualStates.ShowContactFriends)
            {
                this.ApplicationBar.MenuItems.Add(inviteContactsButton);
            }
            else 
            {
                this.ApplicationBar.MenuItems.Clear();
            }
        }

        #region ApplicationBar

        private void GenerateAppBar()
        {
            cameraButton = new ApplicationBarIconButton
            {
                IconUri = new Uri("/Assets/AppBar/barIcon-photoCamera.png", UriKind.Relative),
                Text = AppResources.NewVideoText
            };
            this.cameraButton.Click += OnCameraClick;
            this.ApplicationBar.Buttons.Add(cameraButton);

            inviteFacebookButton = new ApplicationBarMenuItem
            {
                Text = AppResources.InviteFacebookText
            };
            inviteFacebookButton.Click += OnInviteClick;

            inviteContactsButton = new ApplicationBarMenuItem
            {
                Text = AppResources.InviteContactsText
            };
            inviteContactsButton.Click += OnInviteClick;
        }

        private void OnInviteClick(object sender, EventArgs e)
        {
            // Both menu items share this handler, so the current state, not the sender, picks the
            // command.
            if (this.visualState == AddFriendsVisualStates.ShowFacebookFriends)
            {
                this.ExecuteCommand(this.viewModel.InviteFacebookCommand);
            }
            if (this.visualState == AddFriendsVisualStates.ShowContactFriends)
            {
                this.ExecuteCommand(this.viewModel.InviteContactsCommand);
            }
        }

        private void OnCameraClick(object sender, EventArgs e)
        {
            // Casts DataContext again instead of using the field; the cast throws if DataContext
            // is not an AddFriendsPageViewModel.
            var viewmodel = (AddFriendsPageViewModel)this.DataContext;
            this.ExecuteCommand(viewmodel.CameraCommand);
        }

        #endregion
        
        #endregion

        #endregion
    }
}
