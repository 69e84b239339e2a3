/*
 * Backs the main hub page. The constructor stores eight services and builds one DelegateCommand
 * per hub action, and each command is exposed through a read-only ICommand property for the view
 * to bind. Most handlers only ask the navigation service for a page. The movie handlers pass a
 * MoviesCriteria value, and the feedback and support handlers give resource strings to the system
 * service. Logout asks for confirmation, signs out, then moves to the start page. A fresh
 * navigation to the page may register the current user card for push notifications, and leaving
 * the page clears IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Telnezo.Common.Controllers;
using Telnezo.Common.Enums;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.Configuration;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Notifications;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.SystemInteraction;
using Telnezo.Common.ServicesDefinition.UIMessages;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Api.Model;

namespace Telnezo.Common.ViewModels
{
    /// <summary>
    /// IsBusy and the navigation hooks overridden below are not declared in this class, so they
    /// come from VMBasePage or one of its bases.
    /// </summary>
    public class MainHubPageViewModel : VMBasePage
    {
        /// <summary>
        /// Each service field is set once in the constructor and never reassigned here. None is
        /// null-checked, so a missing service only fails when the handler or hook that uses it
        /// runs.
        /// </summary>
        private INavigationService navService;
        private INotificationsService notificationsService;
        private ITransientStateService transientStateService;
        private IResourcesService resourcesService;
        private IConfigurationService configurationService;
        private ILoginService loginService;
        private IUIMessagesService msgService;
        private ISystemInteractionService systemService;

        //Main page Commands
        private DelegateCommand profileCommand;
        private DelegateCommand myVideosCommand;
        private DelegateCommand activityCommand;
        private DelegateCommand settingsCommand;
        private DelegateCommand searchCommand;
        private DelegateCommand aboutCommand;
        private DelegateCommand nearbyCommand;
        private DelegateCommand cameraCommand;
        private DelegateCommand logoutCommand;
        private DelegateCommand addFriendCommand;
        private DelegateCommand sendFeedbackMailCommand;
        private DelegateCommand openSupportWebCommand;
        private DelegateCommand navigateToPicks;
        private DelegateCommand navigateToLikes;
        private DelegateCommand uploadVideosCommand;
        private DelegateCommand navigateToTwitter;
        private DelegateCommand navigateToTips;
        private DelegateCommand navigateToNotificationsCommand;
        /// <summary>
        /// The services are stored before InitializeCommands runs, but the commands only read them
        /// when a handler executes.
        /// </summary>
        public MainHubPageViewModel(INavigationService navService,
                                    INotificationsService notificationsService,
                                    ITransientStateService transientStateService,
                                    IResourcesService resourcesService,
                                    IConfigurationService configurationService,
                                    ILoginService loginService,
                                    IUIMessagesService msgService,
                                    ISystemInteractionService systemService)
        {
            this.navService = navService;
            this.notificationsService = notificationsService;
            this.transientStateService = transientStateService;
            this.resourcesService = resourcesService;
            this.configurationService = configurationService;
            this.loginService = loginService;
            this.msgService = msgService;
            this.systemService = systemService;

            // Builds the commands in the constructor so every ICommand property below returns a
            // command, not null, by the time the view binds.
            InitializeCommands();
        }

        /// <summary>
        /// Each field gets one command wrapping a parameterless handler. ActivityCommandExecute and
        /// NavigateToNotificationsExecute both open the activity page, so ActivityCommand and
        /// NavigateToNotificationsCommand lead to the same place.
        /// </summary>
        private void InitializeCommands()
        {
            profileCommand = new DelegateCommand(ProfileCommandExecute);
            nearbyCommand = new DelegateCommand(NearbyCommandExecute);
            myVideosCommand = new DelegateCommand(MyVideosCommandExecute);
            activityCommand = new DelegateCommand(ActivityCommandExecute);
            settingsCommand = new DelegateCommand(SettingsCommandExecute);
            aboutCommand = new DelegateCommand(AboutCommandExecute);
            cameraCommand = new DelegateCommand(CameraCommandExecute);
            searchCommand = new DelegateCommand(SearchCommandExecute);
            logoutCommand = new DelegateCommand(LogoutCommandExecute);
            addFriendCommand = new DelegateCommand(AddFriendCommandExecute);
            sendFeedbackMailCommand = new DelegateCommand(SendFeedbackMailExecute);
            openSupportWebCommand = new DelegateCommand(OpenSupportWebExecute);
            navigateToLikes = new DelegateCommand(NavigateToLikesExecute);
            navigateToPicks = new DelegateCommand(NavigateToPicksExecute);
            uploadVideosCommand = new DelegateCommand(UploadVideosExecute);
            navigateToTwitter = new DelegateCommand(NavigateToTwitterExecute);
            navigateToTips = new DelegateCommand(NavigateToTipsExecute);
            navigateToNotificationsCommand = new DelegateCommand(NavigateToNotificationsExecute);
        }

        /// <summary>
        /// Unlike OnNavigatedTo, this reads the card from TelnezoClientFactory rather than from
        /// transient state.
        /// </summary>
        public string CurrentUserImage
        {
            // Read on every access from TelnezoClientFactory, so it reflects whichever user card
            // is current when the view binds.
            get { return TelnezoClientFactory.CurrentUserCard.LargeAvatarUrl; }
        }

		public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            // Only a New navigation registers. Coming back to the hub through other navigation
            // modes skips registration, though the base hook still runs below in every mode.
            if ((e.NavigationMode==NavigationMode.New))
            {
                // The user card is read from transient state under the key named by the
                // "UserCardKey" resource, not from TelnezoClientFactory, and is handed to the
                // notification service as it was loaded.
                UserCard currentUser = transientStateService.Load<UserCard>(resourcesService.GetResourceKeyContent("UserCardKey"));
                // When push notifications are disabled, the loaded card is unused and nothing is
                // unregistered here.
                if(configurationService.CurrentConfiguration.IsPushNotificationsEnabled)
                    notificationsService.RegisterForNotifications(currentUser);
            }
            base.OnNavigatedTo(e, dictionary);
        }

		public override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Clears the busy flag on every departure, so a busy state raised while this page was
            // active does not stay set after leaving it.
            IsBusy = false;
            base.OnNavigatedFrom(e);
        }
        /// <summary>
        /// Each property returns the same command instance created in InitializeCommands, so
        /// repeated bindings share one command object.
        /// </summary>
        public System.Windows.Input.ICommand ProfileCommand
        {
            get { return profileCommand; }
        }

        public System.Windows.Input.ICommand SearchCommand
        {
            get { return searchCommand; }
        }

        /// <summary>
        /// The property name differs from its field. UploadsCommand is backed by
        /// uploadVideosCommand, whose handler calls NavigateToVideos.
        /// </summary>
        public System.Windows.Input.ICommand UploadsCommand
        {
            get { return uploadVideosCommand; }
        }

        public System.Windows.Input.ICommand MyVideosCommand
        {
            get { return myVideosCommand; }
        }

        public System.Windows.Input.ICommand NearByCommand
        {
            get { return nearbyCommand; }
        }

		public System.Windows.Input.ICommand ActivityCommand
        {
            get { return activityCommand; }
        }

		public System.Windows.Input.ICommand SettingsCommand
        {
            get { return settingsCommand; }
        }

		public System.Windows.Input.ICommand AboutCommand
        {
            get { return aboutCommand; }
        }

		public System.Windows.Input.ICommand CameraCommand
        {
            get { return cameraCommand; }
        }

        public System.Windows.Input.ICommand LogoutCommand
        {
            get { return logoutCommand; }
        }

        public System.Windows.Input.ICommand AddFriendCommand
        {
            get { return addFriendCommand; }
        }

        public System.Windows.Input.ICommand SendFeedbackMailCommand
        {
            get { return sendFeedbackMailCommand; }
        }

        public System.Windows.Input.ICommand OpenSupportWebCommand
        {
            get { return openSupportWebCommand; }
        }

        /// <summary>
        /// Although named like an action, this property returns a command. Its handler opens the
        /// movies page with the trending criteria.
        /// </summary>
        public System.Windows.Input.ICommand NavigateToPicks
        {
            get { return navigateToPicks; }
        }

        public System.Windows.Input.ICommand NavigateToLikes
        {
            get { return navigateToLikes; }
        }

        public System.Windows.Input.ICommand NavigateToTwitter
        {
            get { return navigateToTwitter; }
        }

        public System.Windows.Input.ICommand NavigateToTips
        {
            get { return navigateToTips; }
        }

        public System.Windows.Input.ICommand NavigateToNotificationsCommand
        {
            get { return navigateToNotificationsCommand; }
        }
        
        private void ProfileCommandExecute()
        {
            // Uses the Id of TelnezoClientFactory.CurrentUserCard, not the card loaded from
            // transient state in OnNavigatedTo.
            navService.NavigateToProfileSummary(TelnezoClientFactory.CurrentUserCard.Id);
        }

        private void MyVideosCommandExecute()
        {
            // The feeds, trending and likes handlers differ only in their MoviesCriteria value,
            // and all three pass an empty string as the second argument.
            navService.NavigateToMoviesPage(MoviesCriteria.feeds, "");
        }

        private void NavigateToPicksExecute()
        {
            navService.NavigateToMoviesPage(MoviesCriteria.trending, "");
        }

        private void NavigateToLikesExecute()
        {
            navService.NavigateToMoviesPage(MoviesCriteria.likes, "");
        }

        private void NavigateToTwitterExecute()
        {
            navService.NavigateToTwitter();
        }

        private void NavigateToTipsExecute()
        {
            navService.NavigateToTips();
        }

        private void ActivityCommandExecute()
        {
            navService.NavigateToActivity();
        }

        private void SettingsCommandExecute()
        {
            navService.NavigateToSettings();
        }

        private void AboutCommandExecute()
        {
            navService.NavigateToAbout();
        }
        /// <summary>
        /// Same call as ActivityCommandExecute. The notifications command has no page of its own
        /// here.
        /// </summary>
        private void NavigateToNotificationsExecute()
        {
            navService.NavigateToActivity();
        }

        private void NearbyCommandExecute()
        {
            navService.NavigateToNearby();
        }

        private void CameraCommandExecute()
        {
            navService.NavigateToCreateOptions();
        }

        private void SearchCommandExecute()
        {
            navService.NavigateToSearch();
        }

        /// <summary>
        /// Because this handler is async void, control returns to the command's caller at the
        /// await. Any exception from Logout is not handed back to that caller.
        /// </summary>
        private async void LogoutCommandExecute()
        {
                // The dialog's boolean result gates everything below. When it is false, the
                // handler ends without logging out or navigating.
                bool result = msgService.ShowMessage(resourcesService.GetResourceKeyContent("LogoutWarning"), string.Empty, true);
                if (result)
                {
                    // The start page is requested only after Logout completes, and history removal
                    // follows that navigation request. Reordering these steps would navigate while
                    // the session may still be signed in.
                    await loginService.Logout();
                    navService.NavigateToInitPage(false);
                    navService.RemoveHistory();
                }
        }

        private void AddFriendCommandExecute()
        {
            navService.NavigateToAddFriendsPage();
        }

        private void SendFeedbackMailExecute()
        {
            // The mail target comes from the "FeedbackEmailLink" resource, so changing the
            // feedback address means changing the resource, not this code.
            systemService.LaunchMail(resourcesService.GetResourceKeyContent("FeedbackEmailLink"));
        }

        private void OpenSupportWebExecute()
        {
            // Like the feedback handler, this reads its target from a resource key
            // ("SupportWebPageLink") and passes it straight to the system service, which opens it
            // as a URI.
            systemService.LaunchUri(resourcesService.GetResourceKeyContent("SupportWebPageLink"));
        }

        private void UploadVideosExecute()
        {
            // The upload action reaches its page through NavigateToVideos rather than through the
            // movies page used by the feeds, trending and likes commands.
            navService.NavigateToVideos();
        }

    }
}
