/*
 * Wires the drawer-menu tiles of a navigation page to their actions and keeps the page's signed-in
 * display in step with the NoA account service. The constructor stores the page, map presenter and
 * service factory. It then subscribes one handler to each of seven tile-click events and to the
 * sign-in and sign-out events. Most tile handlers end by navigating to a page URI, while the
 * feedback and sign-in handlers wrap their work in an action that runs at once when online or is
 * handed to a go-online dialog when offline.
 */
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Drive.Presenters.Controls.Interfaces;
using Drive.Pages.Interfaces;
using System;
using Nokia.Noa.Sdk;
using Nokia.Noa.Sdk.Interface;
using Drive.NoA;
using Drive.Entities;
using Drive.Services;
using Drive.Presenters.CommonActions;

namespace Drive.Presenters.Controls
{
    public class NavigationDrawerMenuPresenter
    {
        /// <summary>
        /// Source of every service read through the private properties below; it is set once in the
        /// constructor.
        /// </summary>
        private IServiceFactory factory;

        /// <summary>
        /// Each of these properties resolves its service through the factory on every access
        /// instead of keeping a copy.
        /// </summary>
        private IAnalyticsService Analytics
        {
            get
            {
                return factory.Analytics;
            }
        }

        private IMyRouteAvailabilityService MyRouteAvailability
        {
            get
            {
                return factory.MyRouteAvailability;
            }
        }

        private INoAService Noa
        {
            get
            {
                return factory.NoAService;
            }
        }

        private ILicenseService License
        {
            get
            {
                return factory.LicenseService;
            }
        }

        private IPositioningService Positioning
        {
            get
            {
                return factory.Positioning;
            }
        }

        private IAppSettingsService AppSettings
        {
            get
            {
                return factory.AppSettings;
            }
        }

        private INavigationPage navigationPage;
        private IRichMapPresenter mapPresenter;

        public NavigationDrawerMenuPresenter(IServiceFactory factory, INavigationPage navigationPage, IRichMapPresenter mapPresenter)
        {
            this.navigationPage = navigationPage;
            this.mapPresenter = mapPresenter;
            this.factory = factory;

            navigationPage.MyRouteTileClick += OnMyRouteTileClick;
            navigationPage.SaveLocationTileClick += OnSaveLocationTileClick;
            navigationPage.FeedbackTileClick += OnFeedbackTileClick;
            navigationPage.SignInTileClick += OnSignInTileClick;
            navigationPage.UpgradeTileClick += OnUpgradeTileClick;
            navigationPage.MyCarLocationTileClick += OnMyCarLocationTileClick;
            navigationPage.OutdoorAdsTileClick += OnOutdoorAdsTileClick;
            // This needs factory to be assigned already, because the Noa property reads through
            // it.
            Noa.SignInSucceeded += OnSignInSucceeded;
            Noa.SignOutResponseEvent += OnSignOut;
        }


        /// <summary>
        /// Navigation is blocked only when no car location is stored and the sensor position is
        /// missing or unknown. With a stored location, a bad fix still leads to one of the two
        /// pages.
        /// </summary>
        private void OnMyCarLocationTileClick(object sender, EventArgs e)
        {
            var store= new MyCarLocationStore();
            var model = store.GetCarLocationModel();

            var positioning = factory.SensorsPositionService;

            // location has not previously been set
            if (model.CarLocation == null)
            {
                // current GPS position invalid
                if (positioning.Position == null || positioning.Position.IsUnknown)
                {
                    var msg = new Dialog()
                    {
                        FullScreen=true,
                        Message = Common.Assets.i18n.StringResources.wp_drive_myCarLocation_errorNoPositionFound_e0g
                    };

                    // The return after showing the dialog keeps the handler from navigating
                    // anyway.
                    msg.Show(navigationPage as IDialogPage, 3000);
                    return;
                }
            }

            // The info page is shown until the MyCarLocationInfoShown setting becomes true. This
            // setting is read through ApplicationContext rather than the injected factory.
            if (!ApplicationContext.Services.AppSettings.MyCarLocationInfoShown)
            {
                NavigationHelper.Navigate("/Pages/MyCarLocationInfoPage.xaml");
               
            }
            else
            {
                 NavigationHelper.Navigate("/Pages/MyCarLocationPage.xaml");
            }
        }

        private void OnMyRouteTileClick(object sender, EventArgs e)
        {
            // When commuting is unavailable, the tile opens an error page instead of the list.
            string commutePage = MyRouteAvailability.CanStartCommuting ? "/Pages/CommuteListPage.xaml" : "/Pages/CommuteErrorPage.xaml";
            NavigationHelper.Navigate(commutePage);
        }

        private void OnSaveLocationTileClick(object sender, EventArgs e)
        {
            ISaveLocationPresenter slPresenter = new SaveLocationPresenter();
            // The map's current centre is saved, not the GPS position. The as cast passes null
            // when the page is not an ApplicationPage.
            slPresenter.SaveCurrentLocationToFavorites(navigationPage as ApplicationPage, mapPresenter.Center);
        }

        private void OnFeedbackTileClick(object sender, EventArgs e)
        {
            // Building the survey inside a deferred action lets the same code run either right
            // away or after the go-online dialog. The project and source ids come from app
            // resources.
            Action action = () =>
            {
                var license = ApplicationContext.Services.LicenseService;
                var survey = new Drive.Feedback.NPSSurvey
                {
                    ProjectId = AppResources.Get<string>("NPS.ProjectId"),
                    SourceId = AppResources.Get<string>("NPS.SourceId"),
                    Release = Drive.Services.ApplicationService.GetCurrentVersionNumber(),
                    ApplicationName = Drive.Services.ApplicationService.ProductName,
                };

                survey.Launch(license.LicenseId);
            };

            // When offline, the action is passed to the dialog rather than run here.
            if (!AppSettings.Online)
            {
                navigationPage.ShowGoOnlineDialog(Common.Assets.i18n.StringResources.wp7_drive_nps_goonline_dlg,action);
            }
            else
            {
                action();
            }
        

           
        }

        private void OnSignInTileClick(object sender, EventArgs e)
        {
            // The tile toggles the account state: it signs in when signed out and signs out
            // otherwise, logging an analytics event before each call.
            if (!Noa.IsSignedIn)
            {
                // The sign-in is deferred so the go-online dialog can resume it once the user
                // confirms.
                Action resumeSignIn = () =>
                {
                    Analytics.LogEvent("SignIn");
                    Noa.SignIn(false, false);
                };

                if (!AppSettings.Online)
                {
                    navigationPage.ShowGoOnlineDialog(
                        Common.Assets.i18n.StringResources.wp8_drive_SignIn_go_online,
                        resumeSignIn);
                }
                else
                {
                    resumeSignIn();
                }
            }
            else
            {
                Analytics.LogEvent("SignOut");
                Noa.SignOut();
            }
        }

        private void OnUpgradeTileClick(object sender, EventArgs e)
        {
            Analytics.LogEvent("Upgrade");
            OpenInAppPurchasingAction.OpenInAppPurchasePage();
        }

        private void OnOutdoorAdsTileClick(object sender, EventArgs e)
        {
            string campaignsWalletPageUri =
                    "/Nokia.AdCollector;component/Pages/CampaignsWalletPage.xaml";

            NavigationHelper.Navigate(campaignsWalletPageUri);
        }


        /// <summary>
        /// The tile state is refreshed from Noa.IsSignedIn rather than set to false. It runs on
        /// whichever thread raised the event, unlike the sign-in handler.
        /// </summary>
        private void OnSignOut(ErrorStatus error)
        {
            navigationPage.IsSignedIn = Noa.IsSignedIn;
            navigationPage.DrawerMenu.UpdateMenuGridLayout();
        }

        private void OnSignInSucceeded(IAccount account)
        {
            // The page updates are marshalled through RunInUiThread, so they run on the UI thread
            // whatever thread raised the sign-in event.
            FwUtils.RunInUiThread(new Action(() =>
            {
                navigationPage.IsSignedIn = Noa.IsSignedIn;
                navigationPage.DrawerMenu.UpdateMenuGridLayout();
            }));
        }
    }
}
