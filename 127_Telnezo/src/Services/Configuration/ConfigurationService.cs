/*
 * Holds the app's settings and the current user's capabilities. Settings live in isolated storage
 * under one key. Reading them reloads from storage each time. Assigning them registers or
 * unregisters push notifications and then saves them. Initialize fetches capabilities from the
 * server, keeps them in transient state and marks the service ready. On a forbidden response it
 * instead clears local session data, logs out and returns to the init page.
 */
using System.Threading.Tasks;
using System.Windows;
using Telnezo.Api;
using Telnezo.Api.Cache;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.ServicesDefinition.Configuration;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ServicesDefinition.Notifications;
using Telnezo.Resources;
using Telnezo.ViewModels.Base;

namespace Telnezo.Services.Configuration
{
    public class ConfigurationService : IConfigurationService
    {
        private IIsolatedStorageService storageService;
        
        private ITransientStateService transientService;

        private INotificationsService notificationsService;

        private INavigationService navService;

        /// <summary>
        /// Set only when Initialize gets capabilities successfully; every failure path returns with
        /// it still false.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Holds the last value read or assigned through CurrentConfiguration; the getter
        /// overwrites it on each read.
        /// </summary>
        private ConfigurationModel configurationModel;

        private UserCapabilitiesModel userCapabilitiesModel;
        
        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        public ConfigurationModel CurrentConfiguration
        {
            get
            {
                // Storage is read again on every get. With nothing stored, a new model takes its
                // push flag from the current connection state but is not saved.
                if (this.storageService.ContainsKey(AppResources.ConfigurationStorageKey))
                {
                    this.configurationModel = this.storageService.Load<ConfigurationModel>(
                        AppResources.ConfigurationStorageKey);
                }
                else
                {
                    this.configurationModel = new ConfigurationModel()
                    {
                        IsPushNotificationsEnabled = this.notificationsService.IsConnected()
                    };
                }

                return this.configurationModel;
            }
            set
            {
                this.configurationModel = value;
                // A null value is kept in the field, but it neither changes notifications nor gets
                // saved.
                if (this.configurationModel != null)
                {
                    // Registration follows the flag on every assignment, even when the flag is
                    // unchanged.
                    if (this.configurationModel.IsPushNotificationsEnabled)
                    {
                        this.notificationsService.RegisterForNotifications(TelnezoClientFactory.CurrentUserCard);
                    }
                    else
                    {
                        this.notificationsService.UnregisterNotifications();
                    }

                    this.storageService.Save(AppResources.ConfigurationStorageKey, this.configurationModel);
                }
            }
        }

        public UserCapabilitiesModel UserCapabilities
        {
            get { return this.userCapabilitiesModel; }
            set { this.userCapabilitiesModel = value; }
        }

        public ConfigurationService(
            IIsolatedStorageService storageService,
            ITransientStateService transientService,
            INotificationsService notificationsService,
            INavigationService navService)
        {
            this.storageService = storageService;
            this.transientService = transientService;
            this.notificationsService = notificationsService;
            this.navService = navService;
        }

        public async Task Initialize()
        {
            var client = TelnezoClientFactory.Client;
            // Capabilities are requested for the user card currently held by TelnezoClientFactory.
            var capabilitiesResponse = await client.GetUserCapabilitiesAsync(TelnezoClientFactory.CurrentUserCard, null, null);
            
            if (!capabilitiesResponse.IsSuccess)
            {
                // Only FORBIDDEN reaches the session cleanup below. Invalid parameters and unknown
                // reasons show a message and return, leaving the session as it is and the service
                // uninitialized.
                switch (capabilitiesResponse.Reason)
                {
                    case Api.Response.StatusCodes.UserCapabilitiesStatusCodes.FORBIDDEN:
                        ShowMessageBox(AppResources.ErrorSessionExpired);
                        break;
                    case Api.Response.StatusCodes.UserCapabilitiesStatusCodes.INVALID_PARAMS:
                        ShowMessageBox(AppResources.ErrorInvalidOrOutRangeLocationData);
                        return;
                    default:
                        ShowMessageBox(string.Format(AppResources.UnknownServerError, capabilitiesResponse.Reason));
                        return;
                }

                // Any cleanup exception is swallowed so that navigation still happens. Logout runs
                // on the client obtained before Reset.
                try
                {
                    VMLocator.Instance.Resolve<ITransientStateService>().ClearPhoneState();
                    IsolatedStorageCacheProvider.Delete("storedUserName");
                    TelnezoClientFactory.Reset();
                    await client.LogoutUser();
                }
                catch
                {
                    // Ignore
                }

                // Clearing history after navigating keeps Back from returning to the pages of the
                // ended session.
                this.navService.NavigateToInitPage(false);
                this.navService.RemoveHistory();

                return;
            }

            this.UserCapabilities = new UserCapabilitiesModel(capabilitiesResponse.Capabilities);

            // The capabilities are cached in transient state under their own key, apart from the
            // persisted configuration.
            this.transientService.Save(AppResources.ConfigurationUserCapabilitiesKey, this.UserCapabilities);

            this.isInitialized = true;
        }

        /// <summary>
        /// Shows a modal OK-only box titled with the service caption.
        /// </summary>
        private void ShowMessageBox(string message)
        {
            MessageBox.Show(
                message,
                AppResources.ConfigurationServiceCaptionText,
                MessageBoxButton.OK);
        }

    }
}
