/*
 * Builds the application's dependency container and hands out resolved objects for data binding.
 * The constructor creates a VMBaseLocator, stores it in a static field, registers services first
 * and view models next, then calls BuildContainer. The static Instance, Resolve<T> and every view
 * model property read that one static field, so they all see the container built by the most
 * recently constructed VMLocator. Each property calls Resolve on every read and keeps nothing of
 * its own, so what a reader gets back on each read is decided by how the type was registered with
 * the container.
 */
using Telnezo.Common.ViewModels;
using Telnezo.Common.ViewModels.Base;
using Telnezo.ViewModels;
using Telnezo.ViewModels.UserControlsViewModels;

namespace Telnezo.ViewModels.Base
{
    public class VMLocator
    {
        /// <summary>
        /// Shared by all VMLocator objects and static members. It stays null until the first
        /// constructor runs, and each later constructor replaces it.
        /// </summary>
        private static VMBaseLocator instance;

        /// <summary>
        /// Default Constructor (Should be used in Wp8)
        /// </summary>
        public VMLocator()
        {
            // A new container replaces any earlier one here, so single instances held by an
            // earlier container can no longer be reached through Instance or the properties.
            instance = new VMBaseLocator();

            #region Register ViewModels

            #region Services

            // In each two-argument registration the concrete class comes first and the interface
            // second, so consumers ask for the interface and receive the class named before it.
            instance.RegisterTypeSingleInstance<Telnezo.Services.ApplicationIdle.AppIdleService, Telnezo.Common.ServicesDefinition.AppIdle.IAppIdleService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Notifications.NotificationsService, Telnezo.Common.ServicesDefinition.Notifications.INotificationsService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Login.LoginService, Telnezo.Common.ServicesDefinition.Login.ILoginService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Dispatcher.DispatcherService, Telnezo.Common.ServicesDefinition.Dispatcher.IDispatcherService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Navigation.NavigationService, Telnezo.Common.ServicesDefinition.Navigation.INavigationService>();
            // IsolatedStorageService, which keeps data in isolated-storage files and application
            // settings, answers IIsolatedStorageService. TransientPhoneStateService, registered
            // next, answers ITransientStateService and keeps serialized values in the phone's
            // transient State.
            instance.RegisterTypeSingleInstance<Telnezo.Services.Storage.IsolatedStorageService, Telnezo.Common.ServicesDefinition.IsolatedStorage.IIsolatedStorageService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Storage.TransientPhoneStateService, Telnezo.Common.ServicesDefinition.IsolatedStorage.ITransientStateService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Configuration.ConfigurationService, Telnezo.Common.ServicesDefinition.Configuration.IConfigurationService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Designer.DesignerService, Telnezo.Common.ServicesDefinition.Designer.IDesignerService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.UIMessages.UIMessagesService, Telnezo.Common.ServicesDefinition.UIMessages.IUIMessagesService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Resources.ResourcesService, Telnezo.Common.ServicesDefinition.Resources.IResourcesService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.DeviceNetwork.DeviceNetworkService, Telnezo.Common.ServicesDefinition.DeviceNetwork.IDeviceNetworkService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.SystemInteraction.SystemInteractionService, Telnezo.Common.ServicesDefinition.SystemInteraction.ISystemInteractionService>();
            instance.RegisterTypeSingleInstance<Telnezo.Services.Tile.TileService, Telnezo.Common.ServicesDefinition.Tile.ITileService>();
            // The interface here lives in Telnezo.Services rather than Telnezo.Common. The
            // relative name Services.MixPanel resolves through the enclosing Telnezo namespace.
            instance.RegisterTypeSingleInstance<Telnezo.Services.MixPanel.MixpanelService, Services.MixPanel.IMixpanelService>();

            // The timer service and the storage wrapper use RegisterType rather than
            // RegisterTypeSingleInstance, unlike the services above.
            instance.RegisterType<Telnezo.Services.Timer.TimerService, Telnezo.Services.Timer.ITimerService>();
            instance.RegisterType<Telnezo.Services.Recording.IsolateStorageWrapper,
                Telnezo.Services.Recording.IIsolateStorageWrapper>();

            instance.RegisterTypeSingleInstance<Services.Contacts.ContactsService, Services.Contacts.IContactsService>();

            instance.RegisterTypeSingleInstance<Services.Invitations.InvitationService, Services.Invitations.IInvitationService>();

            instance.RegisterTypeSingleInstance<Services.Capture.CameraCaptureService, Services.Capture.ICameraCaptureService>();

            instance.RegisterTypeSingleInstance<Services.Location.LocationService, Services.Location.ILocationService>();

            instance.RegisterTypeSingleInstance<Services.Videos.VideosService, Services.Videos.IVideosService>();

            instance.RegisterTypeSingleInstance<Services.Sound.SoundService, Services.Sound.ISoundService>();

            instance.RegisterTypeSingleInstance<Services.FacebookService.FacebookService, Services.FacebookService.IFacebookService>();

            instance.RegisterTypeSingleInstance<Services.Gallery.GalleryService, Services.Gallery.IGalleryService>();

            instance.RegisterTypeSingleInstance<Services.Twitter.TwitterAPIService, Services.Twitter.ITwitterAPIService>();

            // Registered with a single type argument, so TelnezoClient is requested by its class,
            // not by an interface.
            instance.RegisterTypeSingleInstance<Api.TelnezoClient>();

            // These three view models are registered in the services region but are still resolved
            // by their own class names, like the view models below.
            instance.RegisterType<UploadsPageViewModel>();
            instance.RegisterType<VMRecorderPage>();

            instance.RegisterType<VideoPlayerViewModel>();



            #endregion

            #region View Models

            instance.RegisterType<MoviesPageViewModel>();
            instance.RegisterType<FacebookPageViewModel>();
            instance.RegisterType<MovieDetailPageViewModel>();
            instance.RegisterType<NearbyPageViewModel>();
            instance.RegisterType<NotificationsPageViewModel>();
            // One of three view models registered with RegisterTypeSingleInstance; the other two
            // are ConfigurationViewModel and ApplicationHeaderViewModel, and all the rest use
            // RegisterType.
            instance.RegisterTypeSingleInstance<UploadVideoPageViewModel>();
            instance.RegisterType<ProfileSummaryViewModel>();
            instance.RegisterType<AddFriendsPageViewModel>();
            instance.RegisterType<AddFriendsOptionsPageViewModel>();
            instance.RegisterType<AddFriendsContactsPageViewModel>();
            instance.RegisterType<AddFriendsInvitePageViewModel>();
            instance.RegisterType<MovieDetailAddCommentPageViewModel>();
            instance.RegisterType<RemixerPageViewModel>();
            instance.RegisterType<ContributorsPageViewModel>();
            instance.RegisterType<SearchPageViewModel>();

            instance.RegisterType<TipsViewModel>();
            instance.RegisterType<TweetsViewModel>();

            instance.RegisterType<CreateOptionViewModel>();

            instance.RegisterType<CameraRollSelectionViewModel>();

            instance.RegisterType<TelnezoPicksViewModel>();

            instance.RegisterType<FeedsViewModel>();

            instance.RegisterTypeSingleInstance<ConfigurationViewModel>();

            instance.RegisterTypeSingleInstance<ApplicationHeaderViewModel>();

            instance.RegisterType<UserProfileViewModel>();

            #endregion

            #region Build Container

            // Runs after every registration above. The properties below and Resolve<T> all resolve
            // from the container built here.
            instance.BuildContainer();

            #endregion

            #endregion
        }

        /// <summary>
        /// Gives code without a VMLocator object access to the shared container. It returns null
        /// until a VMLocator has been constructed.
        /// </summary>
        public static VMBaseLocator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Covers types that have no dedicated property below. It goes through the same static
        /// container, so it needs a VMLocator to have been constructed first.
        /// </summary>
        public T Resolve<T>()
        {
            return instance.Resolve<T>();
        }

        /// <summary>
        /// Like every property below, this calls Resolve on each read instead of caching the
        /// result.
        /// </summary>
        public VMInitPage InitPageViewModel
        {
            get
            {
                return instance.Resolve<VMInitPage>();
            }
        }

        public VMLoginPage LoginPageViewModel
        {
            get
            {
                return instance.Resolve<VMLoginPage>();
            }
        }

        public ContributorsPageViewModel ContributorsPageViewModel
        {
            get
            {
                return instance.Resolve<ContributorsPageViewModel>();
            }
        }


        public VMRegisterPage RegisterPageViewModel
        {
            get
            {
                return instance.Resolve<VMRegisterPage>();
            }
        }

        /// <summary>
        /// VMRecorderPage is registered in the constructor with RegisterType, in the services
        /// region.
        /// </summary>
        public VMRecorderPage RecorderPageViewModel
        {
            get
            {
                return instance.Resolve<VMRecorderPage>();
            }
        }

        public SearchPageViewModel SearchPageViewModel
        {
            get
            {
                return instance.Resolve<SearchPageViewModel>();
            }
        }

        /// <summary>
        /// ProfileSummaryViewModel and the UserProfileViewModel behind ProfileViewModel are
        /// separate types with separate registrations, so the two properties never return the same
        /// object.
        /// </summary>
        public ProfileSummaryViewModel ProfileSummaryViewModel
        {
            get
            {
                return instance.Resolve<ProfileSummaryViewModel>();
            }
        }
        public ResetPageViewModel ResetPageViewModel
        {
            get
            {
                return instance.Resolve<ResetPageViewModel>();
            }
        }
        /// <summary>
        /// The property name drops "Page" from the type name AddFriendsPageViewModel, so callers
        /// use AddFriendsViewModel. The three AddFriends properties that follow use the same
        /// naming.
        /// </summary>
        public AddFriendsPageViewModel AddFriendsViewModel
        {
            get
            {
                return instance.Resolve<AddFriendsPageViewModel>();
            }
        }
        public AddFriendsOptionsPageViewModel AddFriendsOptionsViewModel
        {
            get
            {
                return instance.Resolve<AddFriendsOptionsPageViewModel>();
            }
        }
        public AddFriendsContactsPageViewModel AddFriendsContactsViewModel
        {
            get
            {
                return instance.Resolve<AddFriendsContactsPageViewModel>();
            }
        }

        public AddFriendsInvitePageViewModel AddFriendsInviteViewModel
        {
            get
            {
                return instance.Resolve<AddFriendsInvitePageViewModel>();
            }
        }

        public UploadsPageViewModel UploadsPageViewModel
        {
            get
            {
                return instance.Resolve<UploadsPageViewModel>();
            }
        }

        /// <summary>
        /// UploadVideoPageViewModel is registered with RegisterTypeSingleInstance, unlike most view
        /// models.
        /// </summary>
        public UploadVideoPageViewModel UploadVideoPageViewModel
        {
            get
            {
                return instance.Resolve<UploadVideoPageViewModel>();
            }
        }

        /// <summary>
        /// Reached as ProfileViewModel, though the type it resolves is UserProfileViewModel.
        /// </summary>
        public UserProfileViewModel ProfileViewModel
        {
            get
            {
                return instance.Resolve<UserProfileViewModel>();
            }
        }

        public VideoPlayerViewModel VideoPlayerViewModel
        {
            get
            {
                return instance.Resolve<VideoPlayerViewModel>();
            }
        }

        public MainHubPageViewModel MainHubPageViewModel
        {
            get
            {
                return instance.Resolve<MainHubPageViewModel>();
            }
        }

        public TelnezoPicksViewModel TelnezoPicksViewModel
        {
            get
            {
                return instance.Resolve<TelnezoPicksViewModel>();
            }
        }

        public FeedsViewModel FeedsViewModel
        {
            get
            {
                return instance.Resolve<FeedsViewModel>();
            }
        }

        public MoviesPageViewModel MoviesPageViewModel
        {
            get
            {
                return instance.Resolve<MoviesPageViewModel>();
            }
        }

        public FacebookPageViewModel FacebookPageViewModel
        {
            get
            {
                return instance.Resolve<FacebookPageViewModel>();
            }
        }

        public MovieDetailPageViewModel MovieDetailPageViewModel
        {
            get
            {
                return instance.Resolve<MovieDetailPageViewModel>();
            }
        }

        public NearbyPageViewModel NearbyPageViewModel
        {
            get
            {
                return instance.Resolve<NearbyPageViewModel>();
            }
        }

        public NotificationsPageViewModel NotificationsPageViewModel
        {
            get
            {
                return instance.Resolve<NotificationsPageViewModel>();
            }
        }

        public AboutViewModel AboutViewModel
        {
            get
            {
                return instance.Resolve<AboutViewModel>();
            }
        }

        public SupportViewModel SupportViewModel
        {
            get
            {
                return instance.Resolve<SupportViewModel>();
            }
        }

        public InformationViewModel InformationViewModel
        {
            get
            {
                return instance.Resolve<InformationViewModel>();
            }
        }

        /// <summary>
        /// ConfigurationViewModel is registered with RegisterTypeSingleInstance, unlike most view
        /// models.
        /// </summary>
        public ConfigurationViewModel ConfigurationViewModel
        {
            get
            {
                return instance.Resolve<ConfigurationViewModel>();
            }
        }

        public TermsOfUsePageViewModel TermsOfUsePageViewModel
        {
            get
            {
                return instance.Resolve<TermsOfUsePageViewModel>();
            }
        }

        public MovieDetailAddCommentPageViewModel MovieDetailAddCommentPageViewModel
        {
            get
            {
                return instance.Resolve<MovieDetailAddCommentPageViewModel>();
            }
        }

        public RemixerPageViewModel RemixerPageViewModel
        {
            get
            {
                return instance.Resolve<RemixerPageViewModel>();
            }
        }

        public TipsViewModel TipsViewModel
        {
            get
            {
                return instance.Resolve<TipsViewModel>();
            }
        }
        public TweetsViewModel TweetsViewModel
        {
            get
            {
                return instance.Resolve<TweetsViewModel>();
            }
        }

        /// <summary>
        /// Reached as AppHeaderViewModel, a shorter name than the type ApplicationHeaderViewModel,
        /// which is registered with RegisterTypeSingleInstance.
        /// </summary>
        public ApplicationHeaderViewModel AppHeaderViewModel
        {
            get
            {
                return instance.Resolve<ApplicationHeaderViewModel>();
            }
        }

        /// <summary>
        /// Reached as CreateViewModel, while the type resolved is CreateOptionViewModel.
        /// </summary>
        public CreateOptionViewModel CreateViewModel
        {
            get
            {
                return instance.Resolve<CreateOptionViewModel>();
            }
        }

        /// <summary>
        /// The declared type is written with its namespace, while the Resolve call uses the short
        /// name from the using directive; both name the same class.
        /// </summary>
        public Telnezo.ViewModels.CameraRollSelectionViewModel CameraRollViewModel
        {
            get
            {
                return instance.Resolve<CameraRollSelectionViewModel>();
            }
        }
    }
}
