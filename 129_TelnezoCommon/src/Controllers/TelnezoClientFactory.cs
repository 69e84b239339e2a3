/*
 * Wraps the shared TelnezoClient instance and keeps the current UserCard in a static field.
 * InitializeAsync awaits the client's own initialization. Resume resumes the client, then reloads
 * the user card and the configuration service's UserCapabilities from transient state, using keys
 * it looks up through the resources service. Resume resolves its services from VMBaseLocator, so
 * that locator's container must already be built.
 */
using Telnezo.Api;
using Telnezo.Api.Model;
using System;
using System.Threading.Tasks;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.Constants;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.Model;
using Telnezo.Common.ServicesDefinition.Configuration;

namespace Telnezo.Common.Controllers
{
    public static class TelnezoClientFactory
    {
        /// <summary>
        /// Cached card shared by CurrentUserCard, Resume and Reset; it is null until it is set or
        /// loaded.
        /// </summary>
        private static UserCard userCard; // Reference to avoid isolated storage every time

        public static TelnezoClient Client
        {
            get
            {
                return TelnezoClient.Instance;
            }
        }


        public static async Task InitializeAsync()
        {
            await TelnezoClientFactory.Client.Initialize();
        }

        public static void Resume()
        {
            TelnezoClientFactory.Client.Resume();

            ITransientStateService isolatedStorageProxy = VMBaseLocator.Instance.Resolve<ITransientStateService>();
            IResourcesService resourcesService = VMBaseLocator.Instance.Resolve<IResourcesService>();

            // Try to load saved UserCard
            CurrentUserCard = isolatedStorageProxy.Load<UserCard>(resourcesService.GetResourceKeyContent("UserCardKey"));

            // Try to load saved UserCapabilities
            IConfigurationService configurationService = VMBaseLocator.Instance.Resolve<IConfigurationService>();
            // Overwrites whatever capabilities the configuration service held with the saved
            // value.
            configurationService.UserCapabilities = isolatedStorageProxy.Load<UserCapabilitiesModel>(resourcesService.GetResourceKeyContent("ConfigurationUserCapabilitiesKey"));
        }

        public static UserCard CurrentUserCard
        {
            get
            {
                return TelnezoClientFactory.userCard;
            }
            set
            {
                TelnezoClientFactory.userCard = value;
            }
        }

        /// <summary>
        /// Clears only the cached card; the client and the configuration's capabilities stay as
        /// they are.
        /// </summary>
        public static void Reset()
        {
            userCard = null;
        }

    }
}
